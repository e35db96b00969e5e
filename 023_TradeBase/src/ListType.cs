namespace TradeBase
{
    /// <summary>
    /// list类型
    /// </summary>
    public enum ListType
    {
        /// <summary>
        /// 持仓
        /// </summary>
        Posi = 1,

        /// <summary>
        /// 篮子
        /// </summary>
        Basket = 2,

        /// <summary>
        /// 文件
        /// </summary>
        File = 3,

        /// <summary>
        /// 其它
        /// </summary>
        Other = 4
    }
}
