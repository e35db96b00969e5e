namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// Event payload carrying the basket price type and the offset chosen when placing an order.
    /// </summary>
    public class SelectedOrderSpotPriceTypeEventArg
    {
        /// <summary>
        /// 筹码挂牌类型
        /// </summary>
        public int SpotPriceType { get; set; }
        /// <summary>
        /// 偏插价  报单时使用
        /// </summary>
        public double SpotPriceDeviation { get; set; }
    }

    /// <summary>
    /// Same shape as SelectedOrderSpotPriceTypeEventArg. It is kept as a separate type so
    /// subscribers can tell the sources apart.
    /// </summary>
    public class SelectedCommandSpotPriceTypeEventArg
    {
        /// <summary>
        /// 筹码挂牌类型
        /// </summary>
        public int SpotPriceType
        {
            get;
            set;
        }

        /// <summary>
        /// 偏插价  报单时使用
        /// </summary>
        public double SpotPriceDeviation
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Same shape again, as a distinct payload type for the order-detail source.
    /// </summary>
    public class SelectedOrderDetailSpotPriceTypeEventArg
    {
        /// <summary>
        /// 筹码挂牌类型
        /// </summary>
        public int SpotPriceType { get; set; }
        /// <summary>
        /// 偏插价  报单时使用
        /// </summary>
        public double SpotPriceDeviation { get; set; }
    }

}
