/*
 * A request with no body fields of its own. Only the CommonDTO passed to the base is sent.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFuncpdsecuL_3_647DTO : ReqBaseDTO
    {
        public ReqFuncpdsecuL_3_647DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
