namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The order status codes (OrderData.Status) of an order that still has a remainder in the
    /// market: the screens count "1", "2", "3" and "5" at their full quantity as live.
    /// </summary>
    public static class enumOrderRemainStatus
    {
        public const string New = "1";
        public const string Queued = "2";
        public const string Accepted = "3";
        public const string ParFilled = "5";
        public const string Suspended = "9";
    }
}
