/*
 * A reply row holding an occur_qty per product, asset account, exchange group and stock. It
 * carries no exchange number.
 */
namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FuncpdsecuL_3_647Model
    {
        public int asset_acco_no { get; set; }
        public int exch_group_no { get; set; }
        public double occur_qty { get; set; }
        public int pd_no { get; set; }
        public int stock_code_no { get; set; }
    }
}
