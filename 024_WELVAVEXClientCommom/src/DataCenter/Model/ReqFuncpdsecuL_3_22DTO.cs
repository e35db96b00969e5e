/*
 * A request that adds an int end_date and the two string filters exch_no_str and stock_code_no_str
 * to the CommonDTO base.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFuncpdsecuL_3_22DTO : ReqBaseDTO
    {
        public ReqFuncpdsecuL_3_22DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int end_date { get; set; }
        public string exch_no_str { get; set; }
        public string stock_code_no_str { get; set; }
    }
}
