namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// A repayment command's direction (comm_dir): 14 repays financing with cash, 15 returns lent
    /// securities.
    /// </summary>
    public enum eCommandDirection
    {
        MarginRepaymentCash = 14,
        SecuritiesLending = 15,
    }
}
