/*
 * Builds one per-security holding row from either of two source record types of the same shape,
 * copying fields one to one. over_night_pandl is not copied; each constructor derives it from the
 * two realized-pandl values. The name and code strings start as null.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.T0Rpt.DataObject
{
    public class HoldingPandlModel : BaseModel
    {
        /// <summary>
        /// The 4_1 record gives no init_date here, so that property stays 0 for rows built by this
        /// constructor.
        /// </summary>
        public HoldingPandlModel(FuncrptL_4_1Model model)
        {
            pd_no = model.pd_no;
            exch_group_no = model.exch_group_no;
            asset_acco_no = model.asset_acco_no;
            exch_no = model.exch_no;
            stock_code_no = model.stock_code_no;
            posi_qty = model.posi_qty;
            trade_qty = model.trade_qty;
            all_fee = model.all_fee;
            realize_pandl = model.realize_pandl;
            opor_no = model.opor_no;
            yield_rate = model.yield_rate;
            sum_realize_pandl = model.sum_realize_pandl;
            // This must run after both operands are set, since it reads the properties rather than
            // the source. For example, a sum_realize_pandl of 500 and a realize_pandl of 120 give
            // 380.
            over_night_pandl = sum_realize_pandl - realize_pandl;
        }

        /// <summary>
        /// Identical to the 4_1 constructor except that init_date is copied as well.
        /// </summary>
        public HoldingPandlModel(FuncrptL_4_4Model model)
        {
            init_date = model.init_date;
            pd_no = model.pd_no;
            exch_group_no = model.exch_group_no;
            asset_acco_no = model.asset_acco_no;
            exch_no = model.exch_no;
            stock_code_no = model.stock_code_no;
            posi_qty = model.posi_qty;
            trade_qty = model.trade_qty;
            all_fee = model.all_fee;
            realize_pandl = model.realize_pandl;
            opor_no = model.opor_no;
            yield_rate = model.yield_rate;
            sum_realize_pandl = model.sum_realize_pandl;
            // Same derivation as in the 4_1 constructor, again placed after sum_realize_pandl and
            // realize_pandl are assigned.
            over_night_pandl = sum_realize_pandl - realize_pandl;
        }

        public int init_date { get; set; }
        public int pd_no { get; set; }
        public int exch_group_no { get; set; }
        public int asset_acco_no { get; set; }
        public int exch_no { get; set; }
        public int stock_code_no { get; set; }
        public double posi_qty { get; set; }
        public double trade_qty { get; set; }
        public double all_fee { get; set; }
        public double realize_pandl { get; set; }
        public int opor_no { get; set; }
        public double yield_rate { get; set; }
        public double sum_realize_pandl { get; set; }
        public double over_night_pandl { get; set; }

        public string pd_name { get; set; }
        public string exch_group_name { get; set; }
        public string stock_code_name { get; set; }
        public string stock_code { get; set; }
        public string asset_acco_name { get; set; }
    }
}
