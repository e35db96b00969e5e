/*
 * Builds trading rows from records through their constructors. The tests check each row's starting
 * values, how it follows later changes, and a product's command checks. The modify command row
 * reports price edits through a callback given at construction, only while IsChangeOthers is on.
 * The futures position row re-reads its record through Update.
 */
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The trading records that compute: a command row of the modify dialogs, a futures position
    /// row.
    /// </summary>
    public class TradingInfoTests
    {
        [Fact]
        public void ModifyCommandRow_StartsAtTheCommand_AndLinksANewPriceOnlyWhileChangeOthersIsOn()
        {
            StockCommandInfo command = new StockCommandInfo
            {
                Command_id = 88,
                StockCode = "204001",
                Limit_price = 2.35,
                Command_qty = 2000,
                Command_begin_date = 20261213,
                Command_begin_time = 93000,
                Command_end_date = 20261214,
                Command_end_time = 150000,
            };
            // Collects each row that the modify row reports through its callback, so the test can
            // count the reports.
            List<StockModifyCommandInfo> linked = new List<StockModifyCommandInfo>();

            // As ReverseCommandOrderInfoViewModel opens the modify dialog.
            StockModifyCommandInfo row = new StockModifyCommandInfo(command, linked.Add) { OrderMsg = "sending" };
            Assert.Equal(88UL, row.Command_id);
            Assert.Equal("204001", (string)row.StockCode);
            Assert.Equal(2.35, row.NewLimitPrice);
            Assert.Equal(2000, row.NewCommandVolume);
            Assert.Equal(20261213, row.NewBeginDate);
            Assert.Equal(150000, row.NewEndTime);
            Assert.Empty(linked);

            // With IsChangeOthers on, setting a new limit price passes the row itself to the
            // callback exactly once.
            row.IsChangeOthers = true;
            row.NewLimitPrice = 2.4;
            Assert.Same(row, Assert.Single(linked));

            // The dialog writes the linked rows with IsChangeOthers off: no change comes back.
            row.IsChangeOthers = false;
            // With the flag off, the edit stays on the row only. No second report arrives, and the
            // command's own Limit_price stays 2.35.
            row.NewLimitPrice = 2.5;
            Assert.Single(linked);
            Assert.Equal(2.5, row.NewLimitPrice);
            Assert.Equal(2.35, command.Limit_price);

            // From a reply row, which hides the row's NeedSend with its own, it starts at the command too.
            StockModifyCommandInfo fromReply = new StockModifyCommandInfo(new StockCommandInfoRsp(command) { NeedSend = true }, linked.Add);
            Assert.Equal(2.35, fromReply.NewLimitPrice);
        }

        [Fact]
        public void FuturesPositionRow_TakesItsFiguresFromThePositionRecord_AndFollowsItsUpdates()
        {
            PositionInfoModel record = new PositionInfoModel
            {
                AssetAccoNo = 3101,
                Exch_group_No = 7,
                Exchange_no = 11,
                Contract_code = "IF2612",
                Contract_code_no = 410,
                Longshort_type = 1,
                Current_qty = 12,
                Open_amount = 4200000,
                Order_available_qty = 9,
                Command_available_qty = 10,
            };

            // As FutuAndStockCommandExeViewModel reads the closable lots of a position.
            PositionInfo row = new PositionInfo(record);
            Assert.Equal("IF2612", row.InstrumentId);
            Assert.Equal(1, row.PosiDirection);
            Assert.Equal(12, row.TotalVolume);
            // CanCloseVolume comes from Order_available_qty (9) and CommandCanCloseVolume from
            // Command_available_qty (10), so the two closable counts differ.
            Assert.Equal(9, row.CanCloseVolume);
            Assert.Equal(10, row.CommandCanCloseVolume);
            // Both sides are boxed, so Equals passes only if AssetAccoNo is an int holding 3101,
            // not just an equal number of another type.
            Assert.Equal((object)3101, (object)row.AssetAccoNo);

            // A fill closes 4 lots: the position feed sends the changed record.
            record.Current_qty = 8;
            record.Order_available_qty = 5;
            // Update re-reads the changed record: 12 lots less 4 gives 8, and 9 closable lots less
            // 4 gives 5.
            row.Update(record);
            Assert.Equal(8, row.TotalVolume);
            Assert.Equal(8, row.Current_qty);
            Assert.Equal(5, row.CanCloseVolume);
        }

        [Fact]
        public void ResultRowOfAnOrderRecord_CarriesTheOrder_AndItsModifyRowTheSameValues()
        {
            var order = new WELVAVEX.Client.DataCenter.Data.OrderData
            {
                OrderId = 5301UL, ProductNo = 1, AssetAccoNo = 11, ExchGroupNo = 101, ExchNo = 1, StockCode = "600000",
                OrderDir = 1, LimitPrice = 10.5, OrderQty = 300.0, CommandId = 900001UL,
            };

            var rsp = new OrderInfoRsp(order);
            var modify = new ModifyOrderInfo(rsp, null);

            Assert.Equal(5301UL, rsp.OrderId);
            Assert.Equal(900001L, rsp.Command_id);
            Assert.Equal(5301UL, modify.OrderId);
            Assert.Equal(101, modify.Exch_group_No);
            // The modify row's new price starts at the order's LimitPrice of 10.5.
            Assert.Equal(10.5, modify.NewOrderPrice);
        }

        [Fact]
        public void ProductCommandChecks_AreOnOnlyWhereProductAndOperatorBothSetThem()
        {
            // The product's flag string is 45 zeros followed by 1 and 0, so index 45 is set and
            // index 46 is not.
            var product = new WELVAVEX.Client.Contract.ProductInfoDataModel { busi_config_str = new string('0', 45) + "10" };

            // An operator string with both indexes set passes the capital check, which the product
            // sets, and fails the position check, which the product leaves unset.
            Assert.True(product.CheckValidCommandCapit(new string('0', 45) + "11"));
            Assert.False(product.CheckValidCommandPosi(new string('0', 45) + "11"));
            Assert.False(product.CheckValidCommandCapit(new string('0', 45) + "0"));
            // An operator string with 0 at index 45, or an empty one, fails even though the
            // product sets that flag.
            Assert.False(product.CheckValidCommandCapit(""));
        }
    }
}
