/*
 * A request type adding nothing of its own; its constructor forwards the CommonDTO to the base.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class ReqFuncrptL_4_36DTO : ReqBaseDTO
    {
        public ReqFuncrptL_4_36DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
