/*
 * Like ReqFuncpdsecuL_3_22DTO without end_date. It carries just the exch_no_str and
 * stock_code_no_str filter strings over the CommonDTO base.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFuncpdsecuL_3_649DTO : ReqBaseDTO
    {
        public ReqFuncpdsecuL_3_649DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public string exch_no_str { get; set; }
        public string stock_code_no_str { get; set; }
    }
}
