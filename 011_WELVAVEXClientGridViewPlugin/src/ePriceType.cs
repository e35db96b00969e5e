namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>A strategy's price type (price_type): 2 prices it by net asset value, as the strategy summary screens test it.</summary>
    public enum ePriceType
    {
        Nav = 2,
    }
}
