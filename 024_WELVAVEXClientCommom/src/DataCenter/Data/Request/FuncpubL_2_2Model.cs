using System;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// A product: number, name, full name, company, status and its business settings (a string of
    /// '0'/'1' flags by position); its code, first asset and commands' no-limit price ratio.
    /// </summary>
    public class FuncpubL_2_2Model
    {
        public int pd_no { get; set; }
        public string pd_name { get; set; }
        public int co_no { get; set; }
        public string pd_status { get; set; }
        public string pd_flname { get; set; }
        public string busi_config_str { get; set; }
        public string pd_code { get; set; }
        public double first_asset { get; set; }
        public double comm_no_limit_price_ratio { get; set; }
    }
}
