namespace WELVAVEX.Client.Util.Enums
{
    /// <summary>
    /// The numeric values are fixed and may be stored or exchanged as integers, so they must not be
    /// renumbered.
    /// </summary>
    public enum ConditionOrderType//WELVAVEX.Client.Util.Enums.ConditionOrderType
    {
        /// <summary>
        /// 挂单时效
        /// </summary>
        TradePeriod = 0,
        /// <summary>
        /// 价格条件单
        /// </summary>
        Price=1,
        /// <summary>
        /// 时间价格条件单
        /// </summary>
        TimePrice = 2,
        /// <summary>
        /// 止损单
        /// </summary>
        StopLoss = 3,
        /// <summary>
        /// 止盈单
        /// </summary>
        StopProfit=4,
        /// <summary>
        /// 保本单
        /// </summary>
        BreakEven=5,
        /// <summary>
        /// 移动止损单
        /// </summary>
        TrailingStopLoss=6
    }
}
