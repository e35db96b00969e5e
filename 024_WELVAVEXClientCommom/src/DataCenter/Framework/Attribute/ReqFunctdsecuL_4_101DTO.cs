/*
 * A request for the tdsecuL.4.101 query, built on the shared CommonDTO that is passed to the base
 * request; fields such as pd_no and exch_group_no are dynamic, so a value of any type can be
 * assigned to them.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Framework.Attribute
{
    public partial class ReqFunctdsecuL_4_101DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_4_101DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public dynamic busi_opor_no { get; set; }
        public dynamic co_no { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no_str { get; set; }
        public dynamic pd_no { get; set; }
        public int row_count { get; set; }
        public ulong row_id { get; set; }
        public int stock_code_no { get; set; }
    }
}
