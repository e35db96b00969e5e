namespace WELVAVEX.Client.SwitchCommand.Const
{
    /// <summary>
    /// The numbers the standard-basket screens compare accounts' and holdings' types with (the
    /// standard-basket trade screens write the same tests with these numbers).
    /// </summary>
    public static class Define
    {
        public enum EnAssetAccoType
        {
            AssetAccoTypeRoot = 4,
            AssetAccoTypeTarget = 6,
        }

        public enum EnFundEXStockType
        {
            Easy = 1,
        }

        /// <summary>Option pairings (the basket screens skip security type 507 as an option pairing).</summary>
        public enum EnStockType
        {
            StockOptOrderSp = 507,
            StockOptMixedSp = 508,
        }
    }
}
