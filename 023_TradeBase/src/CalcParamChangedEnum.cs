namespace TradeBase
{
    /// <summary>
    /// Names the calculation parameter that changed, so that only the dependent values need
    /// recomputing. All (0) means that everything is recomputed.
    /// </summary>
    public enum CalcParamChangedEnum
    {
        /// <summary>
        /// 所有
        /// </summary>
        All = 0,

        /// <summary>
        /// 指令方向
        /// </summary>
        ContrcDir = 1,

        /// <summary>
        /// 指令价格
        /// </summary>
        PriceType = 2,

        /// <summary>
        /// 价格偏差
        /// </summary>
        PriceDiff = 3,

        /// <summary>
        /// 数量类型
        /// </summary>
        QtyType = 4,

        /// <summary>
        /// 指令总量
        /// </summary>
        Volume = 5,

        /// <summary>
        /// 分配方式
        /// </summary>
        AllotType = 6,

        /// <summary>
        /// 参与交易的账户
        /// </summary>
        Accounts = 7,

        /// <summary>
        /// 选中交易信息
        /// </summary>
        SelectTInfo = 8
    }
}
