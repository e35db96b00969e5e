namespace WELVAVEX.ClientPlugin.Core
{
    /// <summary>
    /// Order directions, numbered as the orders carry them (1 buy, 2 sell).
    /// </summary>
    public enum DirectionEnum
    {
        BUY = 1,
        SELL = 2,
        TARGET = 3,
    }
}
