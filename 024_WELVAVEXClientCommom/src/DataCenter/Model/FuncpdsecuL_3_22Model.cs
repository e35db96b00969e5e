/*
 * A reply row of a position's current and pre-settle quantities and posi_qty_check_diff, keyed by
 * product, asset account, exchange group, exchange and stock.
 */
namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FuncpdsecuL_3_22Model
    {
        public int asset_acco_no { get; set; }
        public double curr_qty { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int pd_no { get; set; }
        public double posi_qty_check_diff { get; set; }
        public double pre_settle_qty { get; set; }
        public int stock_code_no { get; set; }
    }
}
