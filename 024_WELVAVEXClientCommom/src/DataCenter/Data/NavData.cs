namespace WELVAVEX.Client.DataCenter.Data
{
    /// <summary>The net asset figures of an exchange group or product: its evaluated net asset at the day's start.</summary>
    public class NavData
    {
        public double begin_evalu_nav_asset { get; set; }
        public double nav_asset { get; set; }
    }
}
