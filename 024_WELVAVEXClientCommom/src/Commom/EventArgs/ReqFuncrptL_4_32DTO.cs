/*
 * A request type whose constructor just hands its CommonDTO on to ReqBaseDTO.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class ReqFuncrptL_4_32DTO : ReqBaseDTO
    {
        public ReqFuncrptL_4_32DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
