/*
 * Checks the row models behind the group, combo, T0 source, liability and command-sum grids.
 * Position rows turn a quote's integer price into a market value and floating profit and report
 * the change to their group through a callback. Source and combo rows keep their last price when a
 * newer record changes the quantity. Selectable rows raise their change events only from the
 * property setter, and only on a real change.
 */
using System.Collections.ObjectModel;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The rows the group trade, T0 source, margin repayment and futures command-sum screens rest
    /// on: a group's float profit and cost are the sums over its positions as quotes come, a T0
    /// source's market value is its quantity at the last price, a liability row carries the keys
    /// the screens match live records by, and a command-sum row's tick tells the screen only when
    /// the user sets it.
    /// </summary>
    public class RepoGroupModelTests
    {
        /// <summary>
        /// The quote carries only a last price, an integer over PriceUnit 1000, so 10500 reads as
        /// 10.5.
        /// </summary>
        private static QuotationData Quote(string code, int price)
        {
            return new QuotationData { Code = code, stockData = new StockLevelRealTimeData { NewPrice = price, PriceUnit = 1000 } };
        }

        [Fact]
        public void Group_FloatProfitAndCost_AreSumsOverItsPositions_AsQuotesCome()
        {
            var group = new StockGroupInComeModel();
            var a = new StockGroupPositionModelForTrade(new StockGroupPositionModel { RowId = 1UL, StockCodeNo = 1, PosiQty = 100 }) { CostAmt = 900.0 };
            var b = new StockGroupPositionModelForTrade(new StockGroupPositionModel { RowId = 2UL, StockCodeNo = 2, PosiQty = 200 }) { CostAmt = 1000.0 };
            group.StockGroupPositionInfos = new ObservableCollection<StockGroupPositionModelForTrade> { a, b };
            // Wiring each position's callback to the group makes every quote recompute the group's
            // floating total.
            a.OnFloatPandlChange = group.CalcTotalFloatPandl;
            b.OnFloatPandlChange = group.CalcTotalFloatPandl;

            a.CalcPosiByQuo(Quote("A", 10500));
            b.CalcPosiByQuo(Quote("B", 4000));
            group.CalcTotalComboCost();

            // Position a holds 100 at 10.5, worth 1050 against a cost of 900, so +150. Position b
            // holds 200 at 4.0, worth 800 against 1000, so −200. The group's floating total is −50
            // and its cost is 900 + 1000 = 1900.
            Assert.Equal(150.0, a.FloatPandl, 6);
            // Converting through object lets the check read whatever numeric type the property
            // has.
            Assert.Equal(150.0 - 200.0, System.Convert.ToDouble((object)group.FloatPandl), 6);
            Assert.Equal(1900.0, System.Convert.ToDouble((object)group.ComboCost), 6);
        }

        [Fact]
        public void ComboStock_IsValuedAtTheLastQuote_AndKeepsItWhenItsPositionChanges()
        {
            var row = new ComboPositionProfitInfoModel(new WELVAVEX.Client.Commom.Interface.ComboPositionInfoModel { combo_code = "C1", curr_qty = 300 }) { cost_amt = 3000 };

            row.UpdateQuot(Quote("600000", 10500));
            // The update drops the quantity to 200, but the row keeps the 10.5 price. Its value
            // becomes 200 × 10.5 = 2100 and its floating profit 2100 − 3000 = −900.
            row.Update(new WELVAVEX.Client.Commom.Interface.ComboPositionInfoModel { combo_code = "C1", curr_qty = 200 });

            Assert.Equal(2100.0, System.Convert.ToDouble((object)row.posi_market_value), 6);
            Assert.Equal(-900.0, System.Convert.ToDouble((object)row.floating_profit), 6);
        }

        [Fact]
        public void T0Source_MarketValue_IsQuantityAtLastPrice_AndAChangedRecordKeepsPriceAndTick()
        {
            var row = new T0SourceModel();
            row.Copy(new T0SourceModel { row_id = "1", source_stock_qty = 1000 });
            row.GetSourceMarketValue(Quote("600000", 12340).stockData);
            row.IsSelect = true;

            // The changed record cuts the quantity to 400. At the kept 12.34 price the value is
            // 4936, and the tick set before the update survives.
            row.UpdateInfo(new T0SourceModel { row_id = "1", source_stock_qty = 400 });

            Assert.Equal(12.34, row.Last_price, 6);
            Assert.Equal(4936.0, System.Convert.ToDouble((object)row.SourceMarketValue), 6);
            Assert.True(row.IsSelect);
        }

        [Fact]
        public void LiabilityRow_CarriesTheKeysTheScreensMatchRecordsBy()
        {
            var record = new RzrqPosiLiabilityInfoModel { asset_acco_no = 11, exch_group_no = 101, pd_no = 1, debt_type = 2, exch_no = 1, stock_code_no = 600000 };

            // The constructor maps each record key to the row property the screens match live
            // records by.
            var row = new RzrqLiabilitySumInfoModel(record);

            Assert.Equal(new object[] { 11, 101, 1, 2, 1, 600000 },
                new object[] { (object)row.AccountNo, (object)row.ExchangeGroupNo, (object)row.ProductNo, (object)row.LiabilityType, (object)row.ExchangeNo, (object)row.StockCodeNo });
        }

        [Fact]
        public void CommandSumRow_TellsTheScreenWhenTicked_ButNotWhenTheScreenUnticksIt()
        {
            var row = new FutuCommandSumInfo(new FutuCommandSumInfoModel { contrc_code = "IF2601", comm_dir = 1, comm_qty = 5 });
            int told = 0;
            row.AddEventHandler((s, e) => told++);

            row.IsSelect = true;
            // SetIsSelect changes the tick without raising the handler, while the IsSelect setter
            // raises it, so the count stays at 1.
            row.SetIsSelect(false);

            Assert.Equal(1, told);
            Assert.False(row.IsSelect);
            // The quantity comes from the wrapped record, 5, as a long.
            Assert.Equal(5L, row.comm_qty);
        }

        [Fact]
        public void HeldGroupStock_OrderAmountIsPriceTimesQuantity_AndTellsTheScreenOnEachChange()
        {
            var posi = new StockGroupPositionModelForTrade();
            int told = 0;
            posi.OrderAmtChanged += () => told++;

            posi.OrderPrice = 10.5;
            // Each setter raises OrderAmtChanged, twice here, and the amount ends at 10.5 × 200 =
            // 2100.
            posi.OrderQty = 200;

            Assert.Equal(2100, posi.OrderAmt);
            Assert.Equal(2, told);
        }

        [Fact]
        public void ComboBoxItem_TellsItsTickOnlyWhenItChanges()
        {
            var item = new WELVAVEX.Client.Commom.Controls.MultiComboBox.MultiCbxBaseData();
            var told = new System.Collections.Generic.List<bool>();
            item.CheckChangedHandler += (sender, isCheck) => { Assert.Same(item, sender); told.Add(isCheck); };

            item.IsCheck = true;
            // Setting the same value again raises nothing, so only true and then false are
            // reported, each with the item as sender.
            item.IsCheck = true;
            item.IsCheck = false;

            Assert.Equal(new[] { true, false }, told);
        }
    }
}
