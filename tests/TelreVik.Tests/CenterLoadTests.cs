using System;
using System.Linq;
using System.Threading;
using TelreVik;
using WELVAVEX.Client.Bond.Model;
using TradingFeeDC = WELVAVEX.Client.Commom.Exceptions.TradingFeeDC;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The centers loaded beside the trading records after sign-in (the code table, the futures
    /// desk's orders, commands and trades, the stock positions by account and per product, the
    /// strategy summaries, the products' adjusted assets, the trading fees) answer the look-ups of
    /// their screens; the futures order sums add up a batch with an order sent since; the bond
    /// screen's account row shows the loaded adjusted asset, and the reverse repo screen's most
    /// units fit an amount with the loaded fee.
    /// </summary>
    [Collection("Site configuration")]
    public class CenterLoadTests : SiteServerTest
    {
        public CenterLoadTests()
        {
            OperatorManager.Instance = new OperatorManager();
        }

        private void SignInAndLoad()
        {
            SignInWithService();
            AccountDataCenterManager.Instance.IsLogined = false;
            new ProgramInitializer().Init();
            Assert.True(AccountDataCenterManager.Instance.IsLogined);
            TraderDataCenterManager.Instance.Init();
        }

        private void SignInWithService()
        {
            SignIn();
            DcService.Ins.Init();
        }

        [Fact]
        public void AfterSignIn_TheCentersAnswerTheScreensLookUps()
        {
            ProductAssetChangeDC.Ins.Clear();
            SignInAndLoad();
            FutuTradingDataCenter futu = TraderDataCenterManager.Instance.InFutuTradingDataCenter;
            Assert.True(SpinWait.SpinUntil(() => futu.GetOrderInfos().Any(o => o.OrderId == 900001UL) && futu.GetOrderInfoModel().Count > 0
                && futu.GetFutuCommandInfo(1).Count > 0 && futu.GetTraderInfo().Count > 0 && ProductAssetChangeDC.Ins.FastFindFirst(1) != null
                && PosiDC.Ins.StockPosi.FastFindFirst(1, 11, 101, 1) != null && ProductPosiDC.Ins.FastFindFirst(1, 1, 1) != null && SumStrategyDC.Ins.FastFindFirst(1) != null, 10000));

            // The order screens find a code by exchange and code, or by its number.
            Assert.Equal("浦发银行", CodeDC.Ins.FastFindFirst(1, "600000").CodeInfo.Name);
            Assert.Equal("000001", CodeDC.Ins.FastFindFirst(3).CodeInfo.Code);
            // The futures desk screens: orders of a command batch, commands of a batch, trades.
            OrderInfo order = futu.GetOrderInfos().Single(o => o.OrderId == 900001UL);
            Assert.Equal("IF2412", order.StockCode);
            Assert.Equal("稳健一号", order.Product_Name);
            Assert.Equal("IF2412", futu.GetOrderInfoModel().Single(o => o.OrderId == 900001UL).InstrumentID);
            FutuCommandInfoModel command = futu.GetFutuCommandInfo(1).Single();
            Assert.Equal("IF2412", command.contrc_code);
            Assert.Equal("稳健一号", command.Product_Name);
            // The switch and order screens' positions: by account, and summed per product.
            Assert.Equal(1000d, PosiDC.Ins.StockPosi.FastFindFirst(1, 11, 101, 1).CurQty);
            Assert.Equal(1000d, ProductPosiDC.Ins.FastFindFirst(1, 1, 1).CurQty);
            // The strategy summary screens: a strategy batch's summary.
            Assert.Equal("600000", ((CodeData)(object)SumStrategyDC.Ins.FastFindFirst(1).Code).CodeInfo.Code);
            // The order screens' quantity type 27: which asset the product's change is of.
            Assert.Equal(1, ProductAssetChangeDC.Ins.FastFindFirst(1).ProductChangeItem);
        }

        [Fact]
        public void GroupPositionScreen_Refresh_ListsTheServersHeldGroupWithItsPositions()
        {
            SignInAndLoad();
            var vm = new WELVAVEX.ClientPlugin.StockGroupPosiTradePosiViewModel();
            vm.Init();

            vm.DoRefreshCommand();
            vm.UnInit();

            Assert.True(SpinWait.SpinUntil(() => vm.StockGroupInComeInfos != null && vm.StockGroupInComeInfos.Any(g => g.ComboCode == "G001"), 5000));
            var group = Assert.Single(vm.StockGroupInComeInfos, g => g.ComboCode == "G001");
            Assert.Equal("稳健一号", (string)(object)group.Product_Name);
            Assert.Equal(1000.0, Assert.Single(group.StockGroupPositionInfos).PosiQty);
        }

        [Fact]
        public void FutuOrderSumQuery_AddsUpTheBatchWithAnOrderSentSince()
        {
            SignInAndLoad();
            FutuTradingDataCenter futu = TraderDataCenterManager.Instance.InFutuTradingDataCenter;
            Assert.True(SpinWait.SpinUntil(() => futu.GetFutuOrderSumInfo().Any(s => s.order_batch_no == 1 && s.contrc_code == "IF2412")
                && futu.GetFutuCommandSumInfo().Any(s => s.comm_batch_no == 1), 10000));
            Assert.Equal(2d, futu.GetFutuCommandSumInfo().Single(s => s.comm_batch_no == 1).comm_qty);

            // A futures order of the same batch, sent as the futures order screens send it, then
            // the order sum screen's query.
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            var req = new WELVAVEX.Client.Contract.ReqFunctdfutuL_4_11DTO(op.CommonDTO)
            {
                asset_acco_no = 12, exch_group_no = 101, exch_no = 11, contrc_code = "IF2412", order_batch_no = 1, order_dir = 1, order_oper_way = "1", order_price = 3900, order_qty = 2,
            };
            string err = "";
            LDsdkDefineEx.LDFastMessageAdapter reply = null;
            Assert.True(op.TradeLogic.SyncSend(req, ref err, ref reply), err);
            reply.FreeMsg();
            futu.QueryFutuOrderSumInfo();

            var sum = futu.GetFutuOrderSumInfo().Single(s => s.order_batch_no == 1 && s.contrc_code == "IF2412");
            Assert.Equal(3d, sum.order_qty);
            Assert.Equal("稳健一号", sum.Product_Name);
        }

        [Fact]
        public void LoadedFigures_GiveTheScreensTheirAmounts()
        {
            ProductAssetChangeDC.Ins.Clear();
            TradingFeeDC.Ins.Clear();
            SignInAndLoad();
            Assert.True(SpinWait.SpinUntil(() => ProductAssetChangeDC.Ins.FastFindFirst(1) != null && TradingFeeDC.Ins.AllData().Count > 0, 10000));

            // The bond screen's account row shows the product's adjusted asset in ten thousands.
            AccountExpand row = new AccountExpand(new AccountModel { Product_No = 1, AssetAccoNo = 11, Exch_group_No = 101 });
            Assert.Equal(500d, row.PdChangeAssetW);

            // The reverse repo screen's most units in 100000.5 at 100 a unit, steps of 10: 1000 units
            // would cost 100000 and the minimum fee 1, so 990 fit (99000 and the fee 1).
            Assert.Equal(990, TradingFeeDC.Ins.CalcSecuBondMaxQty(11, 1, "204001", 100000.5, 10));
            // Without a fee of the code, the amount alone counts.
            Assert.Equal(1000, TradingFeeDC.Ins.CalcSecuBondMaxQty(11, 1, "204002", 100000.5, 10));
        }

        [Fact]
        public void T0Summary_SumsTheOperatorsT0AccountsAndTheirCapital()
        {
            SignInWithService();
            T0QueryOporTsholdSetDataCenter.Instance.QuerT0OperateExchangeCapital();
            Assert.True(SpinWait.SpinUntil(() => T0QueryOporTsholdSetDataCenter.Instance.Capitals.Any(), 10000));
            var center = new WELVAVEX.Client.Commom.Extensions.T0SourceSumDataCenter();
            bool? loaded = null;
            center.OnAction_Add += info => loaded = true;

            // The cash bar's Init loads the summary once.
            center.Init();

            Assert.True(SpinWait.SpinUntil(() => loaded == true, 10000));
            var sum = center.InfoData;
            Assert.Equal(200000, sum.avail_amt);
            Assert.Equal(120000, sum.trade_amt);
            Assert.Equal(1500, sum.realize_pandl);
            Assert.Equal(90, sum.all_fee);
            // The yield is the realised profit over the closing value.
            Assert.Equal(0.025, sum.yield_rate, 6);
            // A source market value published since stays on the summary through a reload.
            center.PublishSourceMarketValue(5000);
            bool? queried = null;
            center.OnAction_Query += (ok, error) => queried = ok;
            center.QueryInfos(false);
            Assert.True(SpinWait.SpinUntil(() => queried == true, 10000));
            Assert.Equal(5000, center.InfoData.Holding_amt);
            // A reload of the T0 capital sets the summary's capital available anew.
            center.InfoData.avail_amt = 0;
            WELVAVEX.Client.Commom.Extensions.T0SourceSumModel updated = null;
            center.OnAction_Update += info => updated = info;
            T0QueryOporTsholdSetDataCenter.Instance.QuerT0OperateExchangeCapital();
            Assert.True(SpinWait.SpinUntil(() => updated != null, 10000));
            Assert.Equal(200000, updated.avail_amt);
        }

        [Fact]
        public void HKLimits_TheLoadAnnouncesEachExchangesLimit()
        {
            SignInWithService();
            var center = new HKLimitDataCenter();
            var told = new System.Collections.Concurrent.ConcurrentBag<int>();
            center.OnHKLimitInfoUpdate += limit => told.Add(limit.exch_no);

            center.Init();

            Assert.True(SpinWait.SpinUntil(() => told.Count == 2, 10000));
            Assert.Equal(new[] { 3, 4 }, told.OrderBy(n => n));
        }
    }
}
