namespace TradeBase
{
    /// <summary>
    /// 股票切换的账户的维度
    /// </summary>
    public enum SwitchDimension
    {
        /// <summary>
        /// 产品维度
        /// </summary>
        Product = 1,

        /// <summary>
        /// 账户维度
        /// </summary>
        Account = 2,

        /// <summary>
        /// 股票维度
        /// </summary>
        Stock = 3
    }
}
