using System.Threading;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.TradingInfo;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// A command row's own actions against the trading-server stand-in, as the command grids call
    /// them: a row issues itself, a row made from the loaded command sends its remark, the batch's
    /// summary its remark on each of its commands, and a read mark for an unknown command keeps the
    /// server's refusal.
    /// </summary>
    [Collection("Site configuration")]
    public class CommandRowTests : SiteServerTest
    {

        [Fact]
        public void CommandRow_IssuesItself_ThenItsRemarkAndItsBatchsRemarkReachTheCommand()
        {
            SignIn();
            var issued = new StockCommandInfo
            {
                Product_No = 1, Exch_group_No = 101, AssetAccoNo = 11, Exchange_no = 1, StockCode = "600000",
                Command_dir = 1, Command_qty = 800, Limit_price = 10.5, Batch_no = 35, Command_executor = 8001, Command_oper_way = "13",
            };
            bool? taken = null;
            issued.DoCommand((ok, row) => taken = ok);
            Assert.True(SpinWait.SpinUntil(() => taken.HasValue, 10000));
            Assert.True(taken.Value, issued.CommandMsg);

            DcService.Ins.Init();
            new ProgramInitializer().Init();
            TraderDataCenterManager.Instance.Init();
            // The desk's store outlives a test's server: wait for this server's command.
            Assert.True(SpinWait.SpinUntil(() => CommandDC.Secu.FastFindFirst(issued.Command_id)?.BatchNo == 35, 10000));
            var row = new StockCommandInfo(CommandDC.Secu.FastFindFirst(issued.Command_id)) { Remark_Info = "8001 备注;" };
            Assert.Equal(issued.Command_id, row.Command_id);
            bool? remarked = null;
            row.DoModifyRemark((ok, o) => remarked = ok);
            Assert.True(SpinWait.SpinUntil(() => remarked.HasValue, 10000));
            Assert.True(remarked.Value, row.CommandMsg);

            var sum = new StockCommandSumInfo { Batch_no = 35, Command_executor = 8001, Remark_Info = "8001 备注;" };
            bool? sumModified = null;
            sum.DoModify((ok, o) => sumModified = ok);
            Assert.True(SpinWait.SpinUntil(() => sumModified.HasValue, 10000));
            Assert.True(sumModified.Value, sum.CommandMsg);

            var unknown = new StockCommandInfo { Command_id = 987654321UL };
            unknown.DoRead();
            Assert.True(SpinWait.SpinUntil(() => unknown.CommandMsg != null, 10000));
            Assert.Equal("记录不存在", unknown.CommandMsg);
        }
    }
}
