/*
 * A request whose constructor only passes the CommonDTO to ReqBaseDTO, adding no fields.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class ReqFuncrptL_4_116DTO : ReqBaseDTO
    {
        public ReqFuncrptL_4_116DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
