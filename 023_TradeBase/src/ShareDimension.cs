namespace TradeBase
{
    /// <summary>
    /// 股票切换的账户的维度
    /// </summary>
    public enum ShareDimension
    {
        /// <summary>
        /// 股票的维度
        /// </summary>
        Stock = 1,

        /// <summary>
        /// 股票切换的账户的维度的篮子交易
        /// </summary>
        BasketTrade = 2,

        /// <summary>
        /// 股票切换的账户的维度的篮子切换
        /// </summary>
        BasketSwitch = 3,

        /// <summary>
        /// 数量调整的switch
        /// </summary>
        ChangeSwitch = 4
    }
}
