namespace WELVAVEX.Client.DataCenter
{
    /// <summary>A futures position's direction (its PosiDirection): 1 long, 2 short.</summary>
    public enum FutuPositionType
    {
        PositionLong = 1,
        PositionShort = 2,
    }
}
