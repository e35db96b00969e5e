namespace TradeBase
{
    /// <summary>
    /// 账户维度
    /// </summary>
    public enum AccountDimension
    {
        /// <summary>
        /// 交易账户
        /// </summary>
        ExchGroup = 1,

        /// <summary>
        /// 产品
        /// </summary>
        Product = 2
    }
}
