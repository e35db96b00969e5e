/*
 * A reply row holding realize_pandl for one product, asset account, exchange group and stock,
 * stored as a double.
 */
namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FuncpdsecuL_3_648Model
    {
        public int asset_acco_no { get; set; }
        public int exch_group_no { get; set; }
        public int pd_no { get; set; }
        public double realize_pandl { get; set; }
        public int stock_code_no { get; set; }
    }
}
