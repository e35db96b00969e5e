/*
 * Holds one strategy summary row and turns it into arguments for the order screens. GetLastPrice
 * refreshes LastPrice from the last quote QuotationDataCenter keeps for the row's stock. Each
 * NewGetCopy method parses Acco_concat_info with StockOrderSumInfo.ParseConcatInfo, then fills its
 * arguments from the row's own fields plus the parsed order settings. One builder targets the Hong
 * Kong order screens and one the general order screen. Both fail the same way: an unparsed summary
 * gives null, with a message in errorStr.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class StrategySumInfo
    {
        public dynamic Acco_concat_info { get; set; }
        public int exch_no { get; set; }
        public dynamic LastPrice { get; set; }
        public int order_batch_no { get; set; }
        public int price_type { get; set; }
        public dynamic stock_code_no { get; set; }
        public string StockCode { get; set; }
        public string stock_code { get; set; }
        public dynamic strategy_date { get; set; }
        public string strategy_exec_broker { get; set; }
        public double strategy_price { get; set; }
        public string strategy_price_str { get; set; }
        public int StrategyBatchNo { get; set; }
        public string StrategyId { get; set; }
        public string StrategySumStatus { get; set; }
        public string target_strategy_type { get; set; }
        public global::WELVAVEX.Client.Commom.Command.StrategyParam TargetStrategyParam { get; set; }
        /// <summary>The last price of the kept quote of the strategy's stock (QuotationDataCenter); without one it stays.</summary>
        public void GetLastPrice()
        {
            // The lookup passes the code number, the exchange and the code text. stock_code is
            // used when set, and StockCode only when stock_code is null, so an empty stock_code
            // still wins over StockCode.
            var quote = QuotationDataCenter.Instance.GetLastQuotation(stock_code_no, exch_no, stock_code ?? StockCode);
            // stockData is checked as well as the quote because Get_Last_price reads stockData. A
            // quote without stockData leaves LastPrice as it was.
            if (quote != null && quote.stockData != null)
            {
                LastPrice = global::WELVAVEX.Client.Commom.Extensions.QuotationExtensions.Get_Last_price(quote.stockData);
            }
        }

        /// <summary>As NewGetCopyStrategyInfo, for the Hong Kong order screens (the batch as HKStrategyBatchNo).</summary>
        public global::WELVAVEX.Client.Commom.Extensions.CopyStockSumHKStrategyToDoHKOrderArgs NewGetCopyHKStrategyInfo(ref string errorStr)
        {
            // Acco_concat_info is dynamic, so this call is bound at run time and its result is
            // converted to the dictionary on assignment. Every field below that is not taken
            // straight from the row is read from this map.
            Dictionary<string, string> info = StockOrderSumInfo.ParseConcatInfo(Acco_concat_info);
            // A null map is the only failure path. errorStr receives a fixed message and the
            // method returns null, so callers must test the result for null before using it.
            if (info == null)
            {
                errorStr = "该策略汇总不支持策略复制！请检查参数定制中是否开启该功能。";
                return null;
            }
            // Unlike the general copy, this one sets no exchange number, puts the batch into
            // HKStrategyBatchNo, and writes the quantity to the property named Voluem on this
            // argument type.
            return new global::WELVAVEX.Client.Commom.Extensions.CopyStockSumHKStrategyToDoHKOrderArgs
            {
                // The code again prefers stock_code over StockCode. ParticipationRate falls back
                // to 0 without a TargetStrategyParam. The direction, the group and the text fields
                // come from the parsed map under keys such as "AccountGroup", "QtyType" and
                // "OrderPriceType".
                StockCode = stock_code ?? StockCode,
                OrderPrice = strategy_price,
                HKStrategyBatchNo = StrategyBatchNo,
                StrategyTypeInfo = target_strategy_type,
                ParticipationRate = TargetStrategyParam == null ? 0 : TargetStrategyParam.ParticipationRate,
                OrderDir = StockOrderSumInfo.DirOf(info),
                GroupId = StockOrderSumInfo.NumberOf(info, "AccountGroup"),
                QtyType = StockOrderSumInfo.TextOf(info, "QtyType"),
                AllotType = StockOrderSumInfo.TextOf(info, "AllotType"),
                OrdTypeInfo = StockOrderSumInfo.TextOf(info, "OrderPriceType"),
                StartTimeSpan = StockOrderSumInfo.TextOf(info, "StartTimeSpan"),
                EndTimeSpan = StockOrderSumInfo.TextOf(info, "EndTimeSpan"),
                Voluem = StockOrderSumInfo.VolumeOf(info),
            };
        }

        /// <summary>
        /// The order screen's copy of this strategy summary (code, exchange, price, batch, strategy
        /// type and participation rate, and the direction, account group, quantity, allotment and
        /// price types, times and quantity from its order settings, "key:value" items); null with
        /// the reason in errorStr when the summary carries none.
        /// </summary>
        public global::WELVAVEX.Client.DataCenter.Threading.CopySumStrategyDoOrderEventArgs NewGetCopyStrategyInfo(ref string errorStr)
        {
            Dictionary<string, string> info = StockOrderSumInfo.ParseConcatInfo(Acco_concat_info);
            if (info == null)
            {
                errorStr = "该策略汇总不支持策略复制！请检查参数定制中是否开启该功能。";
                return null;
            }
            // These are the same fields and map keys as the Hong Kong copy, plus ExchangeNo from
            // exch_no and the batch in StrategyBatchNo. A settings key renamed in one builder must
            // be renamed in the other, or the two copies will disagree.
            return new global::WELVAVEX.Client.DataCenter.Threading.CopySumStrategyDoOrderEventArgs
            {
                StockCode = stock_code ?? StockCode,
                ExchangeNo = exch_no,
                OrderPrice = strategy_price,
                StrategyBatchNo = StrategyBatchNo,
                StrategyTypeInfo = target_strategy_type,
                ParticipationRate = TargetStrategyParam == null ? 0 : TargetStrategyParam.ParticipationRate,
                OrderDir = StockOrderSumInfo.DirOf(info),
                GroupId = StockOrderSumInfo.NumberOf(info, "AccountGroup"),
                QtyType = StockOrderSumInfo.TextOf(info, "QtyType"),
                AllotType = StockOrderSumInfo.TextOf(info, "AllotType"),
                OrdTypeInfo = StockOrderSumInfo.TextOf(info, "OrderPriceType"),
                StartTimeSpan = StockOrderSumInfo.TextOf(info, "StartTimeSpan"),
                EndTimeSpan = StockOrderSumInfo.TextOf(info, "EndTimeSpan"),
                Volume = StockOrderSumInfo.VolumeOf(info),
            };
        }

        public void SetPosiNav() { }
    }
}
