/*
 * Declares nine settable properties, seven ints, a string and a ulong row_id; it matches
 * FunctdsecuL_2_111Model except that strike_time stands in place of order_time.
 */
namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A row of the reply to ReqFunctdsecuL_5_122DTO.
    /// </summary>
    public partial class FunctdsecuL_5_122Model
    {
        public int asset_acco_no { get; set; }
        public int exch_group_no { get; set; }
        public int init_date { get; set; }
        public string order_oper_way { get; set; }
        public int pd_no { get; set; }
        /// <summary>
        /// record_valid_flag is an int, so any number is accepted here.
        /// </summary>
        public int record_valid_flag { get; set; }
        public ulong row_id { get; set; }
        public int stock_code_no { get; set; }
        public int strike_time { get; set; }
    }
}
