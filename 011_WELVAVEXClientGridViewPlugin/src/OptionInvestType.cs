namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>A position's invest type (Invest_type): 1 is hedging, as the position screens of the parts test it.</summary>
    public enum OptionInvestType
    {
        HEDGE = 1,
    }
}
