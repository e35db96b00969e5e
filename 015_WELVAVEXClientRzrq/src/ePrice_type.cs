namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// Order price types: 1 lets the price be picked (the configured price mode applies).
    /// </summary>
    public enum ePrice_type
    {
        价格选择 = 1,
    }
}
