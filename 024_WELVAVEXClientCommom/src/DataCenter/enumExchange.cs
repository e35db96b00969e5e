namespace WELVAVEX.Client.DataCenter
{
    /// <summary>The exchanges outside the mainland ones, by the exchange numbers the HK order rows carry (3 and 4).</summary>
    public enum enumExchange
    {
        OutsideGerneral = 3,
        OutsideFuture = 4,
    }
}
