using System.Linq;
using System.Threading;
using LDsdkDefineEx;
using WELVAVEX.Client.Basket.ViewModel;
using WELVAVEX.Client.ComposeTrade;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.Service;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// What the trading-server stand-in fills in on what the screens create, as the screens then
    /// read it: a combination's new number and operator (008), a basket's count of stocks (003).
    /// An order's command batch and status, and its cancel, are OrderActionTests' command order.
    /// </summary>
    [Collection("Site configuration")]
    public class StandInFillTests : SiteServerTest
    {
        private void SignInAndLoad()
        {
            SignIn();
            DcService.Ins.Init();
            TraderDataCenterManager.Instance.Init();
        }

        [Fact]
        public void PrivateCombination_CreatedAfterTheSeeds_ListsBesideG001ForItsCreator()
        {
            SignInAndLoad();
            // The request of 008's new-combination dialog (EditComposeDlgViewModel.Saving) for a private one.
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            var add = new ReqFunctdsecuL_1_31DTO(op.CommonDTO) { co_no = op.CommonDTO.opor_co_no, comb_name = "自选组合", combo_code = "Z53", is_public = 2 };
            string error = "";
            LDFastMessageAdapter reply = null;
            Assert.True(op.TradeLogic.SyncSend(add, ref error, ref reply), error);

            // As 008's combination list loads them (its refresh, then its list).
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockGroupUnitInfo();
            var list = new ComposeMangerViewModel();
            list.Init();

            Assert.True(SpinWait.SpinUntil(() => list.StockGroupInfos.Any(u => u.ComboCode == "Z53"), 10000));
            Assert.Single(list.StockGroupInfos, u => u.ComboCode == "G001");
            Assert.Single(list.StockGroupInfos, u => u.ComboCode == "Z53");
        }

        [Fact]
        public void Basket_Added_Lists_WithTheCountOfItsStocks()
        {
            SignInAndLoad();
            // The request of 003's new-basket dialog (EditBasketDlgViewModel.Saving), with its defaults.
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            var add = new ReqFunctdsecuL_1_11DTO(op.CommonDTO) { co_no = op.CommonDTO.opor_co_no, basket_name = "篮子53", basket_status = "1", is_public = 1, weight_type = 1 };
            string error = "";
            LDFastMessageAdapter reply = null;
            Assert.True(op.TradeLogic.SyncSend(add, ref error, ref reply), error);

            // As 003's basket management screen loads the baskets.
            var screen = new ManagementOfBasketViewModel();

            Assert.True(SpinWait.SpinUntil(() => screen.BasketInfos.Count > 0, 10000));
            BasketModel basket = Assert.Single(screen.BasketInfos, b => b.BasketName == "篮子53");
            Assert.Equal(0, basket.CompoCount);

            // The request of 003's constituent screen (ManagementOfBasketComposViewModel) adding a stock.
            var stock = new ReqFunctdsecuL_1_21DTO(op.CommonDTO) { basket_id = basket.BasketId, exch_no = 1, stock_code_no = 1, compos_qty = 100, compos_ratio = 0 };
            Assert.True(op.TradeLogic.SyncSend(stock, ref error, ref reply), error);
            screen.Init();

            Assert.True(SpinWait.SpinUntil(() => screen.BasketInfos.Any(b => b.BasketId == basket.BasketId && b.CompoCount == 1), 10000));
        }
    }
}
