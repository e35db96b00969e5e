namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// The product setting that checks the available financing: its position in busi_config_str
    /// (49), which also equals the code of the character '1' that switches it on.
    /// </summary>
    public enum rzrq_available_finance_type
    {
        RZRQ_AVAILABLE_FINANCE_TYPE_USE = 49,
    }
}
