using System;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The Hong Kong connect reference rates: buy and sell, through Shanghai and through Shenzhen.
    /// </summary>
    public class FuncpubL_1_3Model
    {
        public double sh_hk_buy_ref_rate { get; set; }
        public double sh_hk_sell_ref_rate { get; set; }
        public double sz_hk_buy_ref_rate { get; set; }
        public double sz_hk_sell_ref_rate { get; set; }
    }
}
