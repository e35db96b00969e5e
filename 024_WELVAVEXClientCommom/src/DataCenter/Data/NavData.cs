namespace WELVAVEX.Client.DataCenter.Data
{
    /// <summary>The net asset figures of an exchange group or product: its evaluated net asset at the day's start.</summary>
    public class NavData
    {
        public double begin_evalu_nav_asset { get; set; }
        public double nav_asset { get; set; }
        public double begin_NAV { get; set; }
        public double evalu_nav_asset { get; set; }
        public double total_fina_debt { get; set; }
        public double total_loan_debt { get; set; }
        public double stock_asset { get; set; }
        public double hk_thrgh_stock_asset { get; set; }
        public double hgt_fund_asset { get; set; }
    }
}
