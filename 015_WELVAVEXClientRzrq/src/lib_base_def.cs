namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// Direction codes of the designated repayment rows.
    /// </summary>
    public static class lib_base_def
    {
        /// <summary>
        /// 14 repays with cash (the quantity is an amount), 15 returns securities.
        /// </summary>
        public enum EntrustBsFlag
        {
            Back_Cash = 14,
            Back_Stock = 15,
        }
    }
}
