/*
 * Request type with six query filters. All of them are dynamic, so any value can be assigned and
 * its type is checked only at run time.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.MessageManager
{
    public partial class ReqFuncrptL_4_2DTO : ReqBaseDTO
    {
        public ReqFuncrptL_4_2DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public dynamic asset_acco_no { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic query_opor_no { get; set; }
        public dynamic stock_code_no { get; set; }
    }
}
