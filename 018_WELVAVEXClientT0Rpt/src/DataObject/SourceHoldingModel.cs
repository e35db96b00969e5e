/*
 * Builds a per-security source-stock row from either the 4_2 or the 4_5 record, copying the same
 * field set from each. Only the 4_5 path sets init_date, so rows built from 4_2 carry 0 there. The
 * name and code strings start as null.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.T0Rpt.DataObject
{
    public class SourceHoldingModel : BaseModel
    {
        public SourceHoldingModel(FuncrptL_4_2Model model)
        {
            asset_acco_no = model.asset_acco_no;
            exch_no = model.exch_no;
            pd_no = model.pd_no;
            exch_group_no = model.exch_group_no;
            stock_code_no = model.stock_code_no;
            source_stock_qty = model.source_stock_qty;
            all_fee = model.all_fee;
            // realize_pandl holds the source's total_realize_pandl, not a field of the same name.
            realize_pandl = model.total_realize_pandl;
            sum_realize_pandl = model.sum_realize_pandl;
            yield_rate = model.yield_rate;
        }

        /// <summary>
        /// Same mapping as the 4_2 constructor, plus init_date.
        /// </summary>
        public SourceHoldingModel(FuncrptL_4_5Model model)
        {
            init_date = model.init_date;
            asset_acco_no = model.asset_acco_no;
            exch_no = model.exch_no;
            pd_no = model.pd_no;
            exch_group_no = model.exch_group_no;
            stock_code_no = model.stock_code_no;
            source_stock_qty = model.source_stock_qty;
            all_fee = model.all_fee;
            realize_pandl = model.total_realize_pandl;
            sum_realize_pandl = model.sum_realize_pandl;
            yield_rate = model.yield_rate;
        }

        public int init_date { get; set; }
        public int pd_no { get; set; }
        public int exch_group_no { get; set; }
        public int asset_acco_no { get; set; }
        public int exch_no { get; set; }
        public int stock_code_no { get; set; }
        public double source_stock_qty { get; set; }
        /// <summary>
        /// Neither constructor assigns curr_qty, so it reads 0 unless set after construction.
        /// </summary>
        public double curr_qty { get; set; }
        public double all_fee { get; set; }
        public double realize_pandl { get; set; }
        public double yield_rate { get; set; }
        public double sum_realize_pandl { get; set; }

        public string stock_code { get; set; }
        public string stock_code_name { get; set; }
        public string pd_name { get; set; }
        public string exch_group_name { get; set; }
        public string asset_acco_name { get; set; }
    }
}
