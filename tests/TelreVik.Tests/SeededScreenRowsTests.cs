using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.BondModel;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.TradingInfo;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// What the stand-in's seeds give the screens that list them: 019's algorithm mother orders
    /// (a strategy of way 91 of the signed-in operator), 009's external commands (a command whose
    /// external flag is 2, approved), the bond repo screens' open repos (004, 005) and 011's trade
    /// summary (a trade of way 11).
    /// </summary>
    [Collection("Site configuration")]
    public class SeededScreenRowsTests : SiteServerTest
    {
        private void SignInAndLoad()
        {
            SignIn();
            DcService.Ins.Init();
            TraderDataCenterManager.Instance.Init();
        }

        [Fact]
        public void AlgorithmMotherOrderScreen_TakesTheOperatorsWay91Strategy_OnItsRefresh()
        {
            SignInAndLoad();
            StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            List<MotherOrderModel> told = null;
            stock.OnMotherOrderInfoQuery += orders => told = orders;

            // The screen's F5 (T0AlgorithmMotherOrderInfoViewModel.DoRefurbish); the screen holds a
            // grid control and loads only with WPF.
            stock.QueryMotherOrderList();

            // Its UpdateInfo and GetMotherInfos take a running strategy of way "91", not derived
            // from another, whose comm_opor and opor_no are the signed-in operator.
            int operatorNo = OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no;
            MotherOrderModel mother = Assert.Single(told, m => m.strategy_oper_way == "91" && m.orig_strategy_id == 0 && m.strategy_status != "7" && m.strategy_status != "b");
            Assert.Equal(900002UL, mother.strategy_id);
            Assert.Equal((object)operatorNo, (object)mother.comm_opor);
            Assert.Equal(operatorNo, mother.opor_no);
        }

        [Fact]
        public void TradeSummary_ListsTheWay11Trade_SummedBySecurity()
        {
            SignIn();
            DcService.Ins.Init();
            new TelreVik.ProgramInitializer().Init();
            TraderDataCenterManager.Instance.Init();
            Assert.True(SpinWait.SpinUntil(() => StrikeDC.Secu.FastFindFirst("S900002") != null, 10000));

            // As the trade summary screen (StockTraderInfoView, LDTradeSumViewModel.GetInfo) lists
            // the trades of its ways by security ("证券代码"), a row each, with the account group
            // of the row's order batch (GetAccountGroupInfo); the view model holds a grid control
            // and loads only with WPF.
            var strike = Assert.Single(StrikeDC.Secu.GetSumStrike(TradeSumGroupTypeEnum.StockCodeNo, p => OrderOperKindConstType.SingleView.Contains(p.OperKind)));
            var row = new TraderInfo(strike);
            Assert.Null(SumOrderDC.Secu.FastFindFirst((int)(object)row.Order_batch_no));

            Assert.Equal("S900002", (object)row.Strike_ID);
            Assert.Equal("600036", (object)row.StockCode);
            Assert.Equal(1, row.Direction);
            Assert.Equal("11", (object)row.OperKind);
        }

        [Fact]
        public void ExternalCommandScreen_TakesTheApprovedExternalCommand_OnItsRefresh()
        {
            SignInAndLoad();
            StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            List<StockCommandInfoModel> told = null;
            stock.OnStockCommandInfoRecevied += commands => told = commands;

            // The screen's F5 (ExternalCommandInfoViewModel.RefreshCommandInfo); the screen holds
            // a grid control and loads only with WPF.
            stock.QueryStockExternalCommandInfo(0);

            // Its UpdateOldOrderInfo and FilterOrderInfo take an external command (flag 2),
            // approved ("2" or "4"), neither cancelled nor filled, that the operator executes.
            int operatorNo = int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount);
            StockCommandInfoModel command = Assert.Single(told, c => c.Exter_comm_flag == 2);
            Assert.Equal(900002UL, command.Command_id);
            Assert.Contains(command.Comm_appr_status, new[] { "2", "4" });
            Assert.DoesNotContain(command.Command_status, new[] { "5", "6" });
            Assert.NotEqual("3", command.Execution_status);
            Assert.Equal(operatorNo, command.Command_executor);
            var row = new StockCommandInfo(command);
            row.GetIsHideCommandByRemakInfo();
            Assert.False(row.HideCommand);
        }

        [Fact]
        public void BondRepoQueries_GiveTheScreensTheAccountsOpenRepos()
        {
            Operator op = SignIn();
            string error = "";
            LDFastMessageAdapter reply = null;
            // The queries of the repo screens (RepurchaseTradeViewModel.GetOnRepurchaseInfos) for
            // the account, read as their reply handlers read them.
            var desk = new ReqFunctdsecuL_2_43DTO(op.CommonDTO) { pd_no = 1, exch_group_no = 101, asset_acco_no = 11 };
            Assert.True(op.TradeLogic.SyncSend(desk, ref error, ref reply), error);
            List<FunctdsecuL_2_43Model> deskRows = TrdSecuAcco.GetFunctdsecuL_2_43Models(desk, reply);
            var product = new ReqFuncpdsecuL_3_39DTO(op.CommonDTO) { pd_no = 1, exch_group_no = 101, asset_acco_no = 11 };
            Assert.True(op.TradeLogic.SyncSend(product, ref error, ref reply), error);
            List<FuncpdsecuL_3_39Model> productRows = ProductSecuPosi.GetFuncpdsecuL_3_39Models(product, reply);

            var rows = deskRows.Select(r => new OnRepurhasingModelInfo(r, 1)).Concat(productRows.Select(r => new OnRepurhasingModelInfo(r, 1))).ToList();

            // UpdateOnRepurhasingInfo adds a row of the account's product, exchange group and
            // asset account, order_dir 3 and status "2".
            Assert.Equal(new object[] { 600001UL, 600002UL }, rows.Select(r => (object)r.bond_repo_id).OrderBy(i => i).ToArray());
            Assert.All(rows, r =>
            {
                Assert.Equal(3, r.order_dir);
                Assert.Equal("2", r.repo_status);
                Assert.Equal(new object[] { 1, 101, 11 }, new object[] { r.pd_no, r.exch_group_no, r.asset_acco_no });
            });
        }
    }
}
