using System;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// An asset account of a product: number, name, type (2 futures), status and account code.
    /// </summary>
    public class FuncpubL_2_3Model
    {
        public int pd_no { get; set; }
        public int asset_acco_no { get; set; }
        public string asset_acco_name { get; set; }
        public int asset_acco_type { get; set; }
        public string asset_acco_status { get; set; }
        public string asset_acco { get; set; }
    }
}
