/*
 * Carries a batch of order settings as one argument: the time window and several texts as strings,
 * direction and batch number as ints, ParticipationRate as a double, and many members typed
 * dynamic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public partial class CopyStockSumHKStrategyToDoHKOrderArgs
    {
        /// <summary>
        /// Dynamic members are bound at run time, so a wrong member name or value type fails only
        /// when a handler reads it, not at compile time.
        /// </summary>
        public dynamic AllotType { get; set; }
        public dynamic ChangeTypestringInfoVolume { get; set; }
        public global::WELVAVEX.Client.Commom.Enums.ClientType ClientType { get; set; }
        public dynamic DeclareTypeInfo { get; set; }
        public string EndTimeSpan { get; set; }
        public dynamic GroupId { get; set; }
        public string MinuteText { get; set; }
        public int OrderDir { get; set; }
        public dynamic OrderPrice { get; set; }
        public dynamic OrdTypeInfo { get; set; }
        public dynamic QtyType { get; set; }
        public dynamic RelativeLimitPriceInfo { get; set; }
        public string SHSFMarketIsChecked { get; set; }
        public string StartTimeSpan { get; set; }
        public dynamic StockCode { get; set; }
        public string StrategyTypeInfo { get; set; }
        public dynamic TimeTypeInfo { get; set; }
        public dynamic TradingStyleInfo { get; set; }
        /// <summary>
        /// Nullable, so null can stand for no volume given; OrderDir, HKStrategyBatchNo and
        /// ParticipationRate default to 0 instead.
        /// </summary>
        public double? Voluem { get; set; }
        public string ChangeTypestringInfo { get; set; }
        public int HKStrategyBatchNo { get; set; }
        public double ParticipationRate { get; set; }
    }
}
