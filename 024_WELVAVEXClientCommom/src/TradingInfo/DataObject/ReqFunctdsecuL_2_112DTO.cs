/*
 * Same request fields as ReqFunctdsecuL_2_111DTO, plus begin_date and end_date, so the query is
 * bounded by two dates.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.TradingInfo.DataObject
{
    public partial class ReqFunctdsecuL_2_112DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_2_112DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        /// <summary>
        /// The dates are plain ints, so an unset bound is 0 rather than null.
        /// </summary>
        public int begin_date { get; set; }
        public dynamic busi_opor_no { get; set; }
        public dynamic co_no { get; set; }
        public int end_date { get; set; }
        public dynamic exch_group_no { get; set; }
        public int exch_no { get; set; }
        public dynamic order_oper_way_str { get; set; }
        public dynamic pd_no { get; set; }
        public long price { get; set; }
        public int row_count { get; set; }
        public ulong row_id { get; set; }
        public int stock_code_no { get; set; }
    }
}
