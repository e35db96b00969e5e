/*
 * Holds one order's risk-exemption record as flat settable properties: accounts, security, command
 * terms, operator details and exemption status. There is no logic, checking or defaulting, so
 * strings start null and numbers zero until assigned.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class RiskOrderData
    {
        public string acco_concat_info { get; set; }
        public string appr_remark_info { get; set; }
        public int asset_acco_no { get; set; }
        /// <summary>
        /// Unsigned 64-bit, like external_no and risk_exempt_id, so it takes ids beyond int range
        /// but never negative ones.
        /// </summary>
        public ulong basket_id { get; set; }
        public int co_no { get; set; }
        public string combo_code { get; set; }
        public double comm_amt { get; set; }
        public int comm_batch_no { get; set; }
        /// <summary>
        /// Dates and times are plain ints, not DateTime; readers must convert or check them
        /// themselves.
        /// </summary>
        public int comm_begin_date { get; set; }
        public int comm_begin_time { get; set; }
        public int comm_dir { get; set; }
        public int comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public int comm_executor { get; set; }
        public double comm_limit_price { get; set; }
        public string comm_oper_way { get; set; }
        public double comm_qty { get; set; }
        public string comm_remark { get; set; }
        public string comm_remark_info { get; set; }
        public int ctrl_type { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public ulong external_no { get; set; }
        public int init_date { get; set; }
        /// <summary>
        /// An int rather than bool, so any value, not just 0 or 1, is kept as assigned.
        /// </summary>
        public int is_rzrq_comm { get; set; }
        public double limit_actual_price { get; set; }
        public string oper_func_code { get; set; }
        public string oper_info { get; set; }
        public string oper_ip_addr { get; set; }
        public string oper_mac { get; set; }
        public string oper_way { get; set; }
        public int opor_co_no { get; set; }
        public int opor_no { get; set; }
        public int pd_no { get; set; }
        public int price_kind { get; set; }
        public string remark_info { get; set; }
        public int risk_exempt_appr_oper { get; set; }
        /// <summary>
        /// Free text, with no set of allowed values enforced here.
        /// </summary>
        public string risk_exempt_appr_status { get; set; }
        public ulong risk_exempt_id { get; set; }
        public string risk_exempt_remark { get; set; }
        public string stock_code { get; set; }
        public int stock_code_no { get; set; }
    }
}
