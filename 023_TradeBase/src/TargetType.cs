namespace TradeBase
{
    /// <summary>
    /// 目标型
    /// </summary>
    public enum TargetType
    {
        /// <summary>
        /// 买入趋于
        /// </summary>
        BUYLESS=1,

        /// <summary>
        /// 卖出趋于
        /// </summary>
        SELLMORE=2,

        /// <summary>
        /// 达成目标
        /// </summary>
        ACHIEVEGOAL=3
    }
}
