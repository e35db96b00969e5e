/*
 * Builds one trade-detail row, covering the open and close sides of a position, from either a 4_46
 * report record or a 6_201 record. The two constructors copy overlapping field sets, and both
 * derive close_posi_price from the close value and quantity. They differ in where stock_code and
 * init_date come from. The 4_46 path looks the code up by stock_code_no in DataCenter.DataToNoMap.
 * The 6_201 path copies the code and uses open_posi_date as init_date.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.T0Rpt.DataObject
{
    public class TradeDetail : BaseModel
    {
        /// <summary>
        /// Rows built from 4_46 leave co_no, stock_acco_no, over_night_pandl, posi_status,
        /// remark_info and update_times at their defaults.
        /// </summary>
        public TradeDetail(FuncrptL_4_46Model model)
        {
            row_id = model.row_id;
            opor_no = model.opor_no;
            pd_no = model.pd_no;
            exch_group_no = model.exch_group_no;
            asset_acco_no = model.asset_acco_no;
            exch_no = model.exch_no;
            strike_no = model.strike_no;
            lngsht_type = model.lngsht_type;
            stock_code_no = model.stock_code_no;
            // The lookup can return null for an unknown stock_code_no; then stock_code stays null
            // instead of the property access failing. The lookup runs twice, once to test and once
            // to read.
            if (DataCenter.DataToNoMap.Instance.GetStockCodeByNo(model.stock_code_no) != null)
            {
                stock_code = DataCenter.DataToNoMap.Instance.GetStockCodeByNo(model.stock_code_no).StockCode;
            }
            open_posi_price = model.open_posi_price;
            curr_qty = model.curr_qty;
            open_posi_value = model.open_posi_value;
            open_posi_fee = model.open_posi_fee;
            close_posi_qty = model.close_posi_qty;
            close_posi_market_value = model.close_posi_market_value;
            close_posi_fee = model.close_posi_fee;
            realize_pandl = model.realize_pandl;
            open_posi_time = model.open_posi_time;
            open_posi_date = model.open_posi_date;
            close_posi_time = model.close_posi_time;
            close_posi_date = model.close_posi_date;
            contrc_dir = model.contrc_dir;
            // This is the average close price with a zero guard, so a row with nothing closed gets
            // 0 rather than an infinite or NaN value. For example, a close value of 10000 over 500
            // closed gives 20.
            close_posi_price = close_posi_qty == 0 ? 0 : close_posi_market_value / close_posi_qty;
            init_date = model.init_date;
        }

        /// <summary>
        /// Unlike the 4_46 constructor, this one leaves contrc_dir at 0 and takes stock_code
        /// straight from the source instead of looking it up.
        /// </summary>
        public TradeDetail(FunctdsecuL_6_201Model model)
        {
            row_id = model.row_id;
            opor_no = model.opor_no;
            co_no = model.co_no;
            pd_no = model.pd_no;
            exch_group_no = model.exch_group_no;
            asset_acco_no = model.asset_acco_no;
            exch_no = model.exch_no;
            strike_no = model.strike_no;
            stock_code = model.stock_code;
            stock_acco_no = model.stock_acco_no;
            lngsht_type = model.lngsht_type;
            stock_code_no = model.stock_code_no;
            open_posi_price = model.open_posi_price;
            curr_qty = model.curr_qty;
            open_posi_value = model.open_posi_value;
            open_posi_fee = model.open_posi_fee;
            close_posi_qty = model.close_posi_qty;
            close_posi_market_value = model.close_posi_market_value;
            close_posi_fee = model.close_posi_fee;
            realize_pandl = model.realize_pandl;
            over_night_pandl = model.over_night_pandl;
            posi_status = model.posi_status;
            remark_info = model.remark_info;
            update_times = model.update_times;
            open_posi_time = model.open_posi_time;
            open_posi_date = model.open_posi_date;
            close_posi_time = model.close_posi_time;
            close_posi_date = model.close_posi_date;
            // Same zero-guarded average as in the 4_46 constructor; it must follow the assignments
            // of close_posi_qty and close_posi_market_value.
            close_posi_price = close_posi_qty == 0 ? 0 : close_posi_market_value / close_posi_qty;
            // init_date is taken from the open date, so a row built here is dated by when it was
            // opened.
            init_date = open_posi_date;
        }

        public int init_date { get; set; }
        public ulong row_id { get; set; }
        public int opor_no { get; set; }
        public int co_no { get; set; }
        public int pd_no { get; set; }
        public int exch_group_no { get; set; }
        public int asset_acco_no { get; set; }
        public int exch_no { get; set; }
        public string stock_code { get; set; }
        public int stock_acco_no { get; set; }
        public int stock_code_no { get; set; }
        public int contrc_dir { get; set; }
        public int lngsht_type { get; set; }
        public double curr_qty { get; set; }

        public int open_posi_date { get; set; }
        public int open_posi_time { get; set; }
        public double open_posi_price { get; set; }
        public double open_posi_value { get; set; }
        public double open_posi_fee { get; set; }

        public double close_posi_qty { get; set; }

        public int close_posi_date { get; set; }
        public int close_posi_time { get; set; }
        public double close_posi_market_value { get; set; }
        public double close_posi_fee { get; set; }
        public string strike_no { get; set; }
        public double realize_pandl { get; set; }
        public double over_night_pandl { get; set; }
        public string posi_status { get; set; }
        public string remark_info { get; set; }
        public int update_times { get; set; }

        //======补充字段==========================
        public string stock_code_name { get; set; }
        public string pd_name { get; set; }
        public string exch_group_name { get; set; }
        /// <summary>
        /// close_posi_price is derived by the constructors rather than copied. The name strings
        /// around it are never set by them and start as null.
        /// </summary>
        public double close_posi_price { get; set; }
        public string asset_acco_name { get; set; }
    }
}
