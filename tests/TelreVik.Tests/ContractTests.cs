using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data.Basket;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The generated requests and reply rows as the screens use them: a request of a part goes
    /// through the operator's TradeLogic to the trading-server stand-in, and a later query brings
    /// its row back through the reply parser into the row model.
    /// </summary>
    [Collection("Site configuration")]
    public class ContractTests : SiteServerTest
    {
        public ContractTests()
        {
            WriteSite("[trade]\r\nIP=127.0.0.1\r\nport=" + server.Port + "\r\n");
            OperatorManager.Instance = new OperatorManager();
        }

        private static LDFastMessageAdapter Send(Operator op, ReqBaseDTO req)
        {
            LDFastMessageAdapter reply = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            Action<ReqBaseDTO, LDFastMessageAdapter> callback = null;
            callback = (r, unpacker) =>
            {
                r.OnReceviedCallBack -= callback;
                reply = unpacker;
                done.Set();
            };
            string err;
            Assert.True(op.TradeLogic.AsyncSend(req, out err, callback, 5000), err);
            Assert.True(done.Wait(5000));
            Assert.True(req.IsSuccess, req.ErrorMessage);
            return reply;
        }

        [Fact]
        public void BasketAddedByTheEditDialog_ComesBackInTheBasketList()
        {
            Operator op = SignIn();

            // As EditBasketDlgViewModel adds a basket.
            ReqFunctdsecuL_1_11DTO add = new ReqFunctdsecuL_1_11DTO(op.CommonDTO);
            add.co_no = op.CommonDTO.opor_co_no;
            add.basket_name = "Dividend 50";
            add.basket_status = "1";
            add.is_public = 2;
            add.weight_type = 1;
            add.cash_replace_amt = 1250.5;
            Send(op, add);
            Assert.Equal("tdsecuL.1.11", add.CommonDTO.func_code);
            Assert.NotEqual("tdsecuL.1.11", op.CommonDTO.func_code);

            // As ManagementOfBasketViewModel.Init lists the baskets.
            ReqFunctdsecuL_1_14DTO list = new ReqFunctdsecuL_1_14DTO(op.CommonDTO);
            list.row_count = -1;
            LDFastMessageAdapter reply = Send(op, list);
            List<FunctdsecuL_1_14Model> baskets = TrdSecuPublic.GetFunctdsecuL_1_14Models(list, reply);

            // Beside the seeded basket 900001.
            FunctdsecuL_1_14Model basket = Assert.Single(baskets, b => b.basket_id != 900001UL);
            Assert.Equal((object)"Dividend 50", (object)basket.basket_name);
            Assert.Equal("1", basket.basket_status);
            Assert.Equal(2, basket.is_public);
            Assert.Equal(1, basket.weight_type);
            Assert.True(basket.basket_id > 0);
        }
    }
}
