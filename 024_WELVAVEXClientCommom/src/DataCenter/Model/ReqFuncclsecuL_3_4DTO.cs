/*
 * Has the same body as ReqFuncclsecuL_3_214DTO: ex_date and reg_date as ints, on top of the
 * CommonDTO passed to the base.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFuncclsecuL_3_4DTO : ReqBaseDTO
    {
        public ReqFuncclsecuL_3_4DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int ex_date { get; set; }
        public int reg_date { get; set; }
    }
}
