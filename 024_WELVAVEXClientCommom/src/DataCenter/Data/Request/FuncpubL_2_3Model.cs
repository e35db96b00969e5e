using System;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// An asset account of a product: number, name, type (2 futures), status, account code, external
    /// trading flag and business limits.
    /// </summary>
    public class FuncpubL_2_3Model
    {
        public int pd_no { get; set; }
        public int asset_acco_no { get; set; }
        public string asset_acco_name { get; set; }
        public int asset_acco_type { get; set; }
        public string asset_acco_status { get; set; }
        public string asset_acco { get; set; }
        public int exter_comm_flag { get; set; }
        public string busi_limit_str { get; set; }
    }
}
