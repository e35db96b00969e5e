/*
 * A request that adds co_no and the exch_no_str and stock_code_no_str filter strings to the
 * CommonDTO base.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFunctdsecuL_2_7DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_2_7DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int co_no { get; set; }
        public string exch_no_str { get; set; }
        public string stock_code_no_str { get; set; }
    }
}
