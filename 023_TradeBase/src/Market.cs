namespace TradeBase
{
    /// <summary>
    /// The Connect exchanges by their exchange number (as ExchType numbers them), which the switch
    /// command screen checks against its Hong Kong available funds.
    /// </summary>
    public enum Market
    {
        Market_HGT = 3,
        Market_SGT = 4,
    }
}
