/*
 * Builds one account-level row from any of three source record types, so the report can read their
 * data through a single set of properties. Each constructor copies the matching fields. The 4_2
 * and 4_5 sources have no single trade amount, so theirs is summed from four value fields. The
 * name strings are never filled here and start as null.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.T0Rpt.DataObject
{
    public class AccountPandlModel : BaseModel
    { 
        /// <summary>
        /// Copies the 4_14 record field by field, including the quantity and position-value fields
        /// that the other two constructors leave at zero.
        /// </summary>
        public AccountPandlModel(FuncrptL_4_14Model model)
        {
            init_date = model.init_date;
            pd_no = model.pd_no;
            asset_acco_no = model.asset_acco_no;
            exch_group_no = model.exch_group_no;
            posi_qty = model.posi_qty;
            trade_qty = model.trade_qty;
            all_fee = model.all_fee;
            trade_amt = model.trade_amt;
            close_posi_market_value = model.close_posi_market_value;
            yield_rate = model.yield_rate;
            sum_realize_pandl = model.sum_realize_pandl;
            curr_qty = model.curr_qty;
            open_posi_value = model.open_posi_value;
            close_posi_qty = model.close_posi_qty;
            close_posi_market_value = model.close_posi_market_value;
            realize_pandl = model.realize_pandl;
            over_night_pandl = model.over_night_pandl;
            trade_amt = model.trade_amt;
        }

        /// <summary>
        /// The 4_2 path copies no posi_qty, trade_qty, curr_qty, open_posi_value, close_posi_qty or
        /// close_posi_market_value, so those stay 0.
        /// </summary>
        public AccountPandlModel(FuncrptL_4_2Model model)
        {
            init_date = model.init_date;
            pd_no = model.pd_no;
            asset_acco_no = model.asset_acco_no;
            exch_group_no = model.exch_group_no;
            all_fee = model.all_fee;
            yield_rate = model.yield_rate;
            sum_realize_pandl = model.sum_realize_pandl;
            // realize_pandl takes the source's total_realize_pandl.
            realize_pandl = model.total_realize_pandl;
            over_night_pandl = model.over_night_pandl;
            // trade_amt is the sum of the long and short open and close values; for example, 100 +
            // 50 + 80 + 20 gives 250.
            trade_amt = model.total_long_open_posi_value + model.total_short_open_posi_value +
                model.total_long_close_posi_value + model.total_short_close_posi_value;
        }

        /// <summary>
        /// Same mapping as the 4_2 constructor, field for field, from the 4_5 record type.
        /// </summary>
        public AccountPandlModel(FuncrptL_4_5Model model)
        {
            init_date = model.init_date;
            pd_no = model.pd_no;
            asset_acco_no = model.asset_acco_no;
            exch_group_no = model.exch_group_no;
            all_fee = model.all_fee;
            yield_rate = model.yield_rate;
            sum_realize_pandl = model.sum_realize_pandl;
            realize_pandl = model.total_realize_pandl;
            over_night_pandl = model.over_night_pandl;
            trade_amt = model.total_long_open_posi_value + model.total_short_open_posi_value +
                model.total_long_close_posi_value + model.total_short_close_posi_value;
        }

        public int init_date { get; set; }
        public int pd_no { get; set; }
        public int asset_acco_no { get; set; }
        public int exch_group_no { get; set; }
        public double posi_qty { get; set; }
        public double trade_qty { get; set; }
        public double all_fee { get; set; }
        public double yield_rate { get; set; }
        public double sum_realize_pandl { get; set; }
        public double curr_qty { get; set; }
        public double open_posi_value { get; set; }
        public double close_posi_qty { get; set; }
        public double close_posi_market_value { get; set; }
        public double realize_pandl { get; set; }
        public double over_night_pandl { get; set; }
        public double trade_amt { get; set; }

        /// <summary>
        /// No constructor sets these display names, so they are null until assigned after
        /// construction.
        /// </summary>
        public string pd_name { get; set; }
        public string stock_code_name { get; set; }
        public string exch_group_name { get; set; }
        public string asset_acco_name { get; set; }
    }
}
