namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// The exchange numbers of the outside markets that the command screens map between: the
    /// HK exchange (3) and the global one (4), whose quotes come under the HK code numbers.
    /// </summary>
    public enum stock_type
    {
        stock_type_HKEx = 3,
        stock_type_Global = 4,
    }
}
