namespace WELVAVEX.ClientPlugin
{
    /// <summary>
    /// The stock exchanges by their exchange numbers (as the screens' exchange lists number them).
    /// </summary>
    public enum ExchType
    {
        EXCH_SS = 1,
        EXCH_SZ = 2,
        沪港通 = 3,
        深港通 = 4,
    }
}
