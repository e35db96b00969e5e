/*
 * Plain property bag for a strategy order, with no methods or checks. The time window is held as
 * strings, price and volume as nullable doubles, and many members are typed dynamic, so a wrong
 * type shows up only when a member is read at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class CopySumStrategyDoOrderEventArgs
    {
        public dynamic AllotType { get; set; }
        public string ChangeTypestringInfo { get; set; }
        public dynamic ChangeTypestringInfoVolume { get; set; }
        public double ParticipationRate { get; set; }
        public int StrategyBatchNo { get; set; }
        public int TargetDisplayQty { get; set; }
        public global::WELVAVEX.Client.Commom.Enums.ClientType ClientType { get; set; }
        /// <summary>
        /// Kept as text, like StartTimeSpan; nothing here parses or checks its format.
        /// </summary>
        public string EndTimeSpan { get; set; }
        public dynamic ExchangeNo { get; set; }
        public dynamic GroupId { get; set; }
        public string MinuteText { get; set; }
        public int OrderDir { get; set; }
        /// <summary>
        /// Null means no price was set, which stays distinct from a price of 0.
        /// </summary>
        public double? OrderPrice { get; set; }
        public dynamic OrdTypeInfo { get; set; }
        public dynamic QtyType { get; set; }
        public dynamic RaisingLimitInfoNameType { get; set; }
        public dynamic RelativeLimitPriceInfo { get; set; }
        public string StartTimeSpan { get; set; }
        public dynamic StockCode { get; set; }
        public string StrategyTypeInfo { get; set; }
        public dynamic TimeTypeInfo { get; set; }
        public dynamic TradingStyleInfo { get; set; }
        /// <summary>
        /// Null when unset; a plain double would read as 0 instead.
        /// </summary>
        public double? Volume { get; set; }
    }
}
