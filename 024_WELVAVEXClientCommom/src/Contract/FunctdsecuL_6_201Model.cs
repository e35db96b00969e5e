/*
 * Declares twenty-eight settable properties: fourteen ints, nine doubles, four strings and a ulong
 * row_id. It has the open and close members of FuncrptL_4_46Model and adds co_no, stock_acco_no,
 * stock_code, posi_status, remark_info, update_times and over_night_pandl, but lacks init_date and
 * contrc_dir.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class FunctdsecuL_6_201Model
    {
        public int asset_acco_no { get; set; }
        public int close_posi_date { get; set; }
        public double close_posi_fee { get; set; }
        public double close_posi_market_value { get; set; }
        public double close_posi_qty { get; set; }
        public int close_posi_time { get; set; }
        public int co_no { get; set; }
        public double curr_qty { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int lngsht_type { get; set; }
        public int open_posi_date { get; set; }
        public double open_posi_fee { get; set; }
        public double open_posi_price { get; set; }
        public int open_posi_time { get; set; }
        public double open_posi_value { get; set; }
        public int opor_no { get; set; }
        public double over_night_pandl { get; set; }
        public int pd_no { get; set; }
        /// <summary>
        /// posi_status is a string, not an enum, so any text can be stored and nothing here checks
        /// it.
        /// </summary>
        public string posi_status { get; set; }
        public double realize_pandl { get; set; }
        public string remark_info { get; set; }
        public ulong row_id { get; set; }
        public int stock_acco_no { get; set; }
        public string stock_code { get; set; }
        public int stock_code_no { get; set; }
        public string strike_no { get; set; }
        public int update_times { get; set; }
    }
}
