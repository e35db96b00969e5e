namespace WELVAVEX.Client.TradingInfo.DataObject
{
    /// <summary>
    /// The two sides of a choice list: the value a request takes ("1" or "2") and the text shown.
    /// </summary>
    public static class Side_Type
    {
        public const string Buy = "1";
        public const string Buy_cn = "买入";
        public const string Sell = "2";
        public const string Sell_cn = "卖出";
    }
}
