/*
 * A reply row per product, asset account, exchange group, exchange and stock, holding the current
 * quantity plus strike_capt_qty and strike_releas_qty.
 */
namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FunctdsecuL_2_7Model
    {
        public int asset_acco_no { get; set; }
        public double curr_qty { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int pd_no { get; set; }
        public int stock_code_no { get; set; }
        public double strike_capt_qty { get; set; }
        public double strike_releas_qty { get; set; }
    }
}
