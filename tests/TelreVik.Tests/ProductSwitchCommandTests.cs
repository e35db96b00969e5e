using System;
using System.Linq;
using System.Threading;
using LDsdkDefineEx;
using TelreVik;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.TradingInfo;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The product switch commands after sign-in: the load fills ProductSwitchCommandDC from the
    /// stand-in (a kept one and one the switch command screen issued by tdsecuL.3.77), and the
    /// grid row made from a record carries its command numbers.
    /// </summary>
    [Collection("Site configuration")]
    public class ProductSwitchCommandTests : SiteServerTest
    {
        [Fact]
        public void SignInLoad_KeepsTheSwitchCommands_AndTheRowCarriesTheirCommandNumbers()
        {
            Operator op = SignIn();
            DcService.Ins.Init();
            new ProgramInitializer().Init();

            // A switch command batch issued as the switch command screen issues it.
            RequesttdsecuL_3_77 req = new RequesttdsecuL_3_77(op.CommonDTO)
            {
                pd_no_str = "1;", comm_batch_no = 7002, switch_comm_no_str = "9002;", disp_opor_str = "8001;", comm_oper_way = "87",
                exch_no_str = "1;", stock_code_str = "600036;", comm_dir_str = "2;", comm_qty_str = "500;",
            };
            LDFastMessageAdapter reply = null;
            string err = "";
            Assert.True(op.TradeLogic.SyncSend(req, ref err, ref reply), err);
            reply.FreeMsg();

            TraderDataCenterManager.Instance.Init();
            Assert.True(SpinWait.SpinUntil(() => ProductSwitchCommandDC.Secu.FastFindFirst(9001) != null && ProductSwitchCommandDC.Secu.FastFindFirst(9002) != null, 10000));
            Assert.Equal(7002, ProductSwitchCommandDC.Secu.FastFindFirst(9002).BatchNo);
            Assert.Equal("8001", Convert.ToString((object)ProductSwitchCommandDC.Secu.FastFindFirst(9002).DispOpor));
            ProductSwitchCommandInfo row = new ProductSwitchCommandInfo(ProductSwitchCommandDC.Secu.FastFindFirst(9001));
            Assert.Equal("5001;5002", Convert.ToString((object)row.Command_id_str));
        }
    }
}
