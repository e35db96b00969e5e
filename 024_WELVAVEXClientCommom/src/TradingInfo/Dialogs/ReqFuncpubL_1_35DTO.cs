/*
 * Request with no fields of its own, only the CommonDTO passed to ReqBaseDTO.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class ReqFuncpubL_1_35DTO : ReqBaseDTO
    {
        public ReqFuncpubL_1_35DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
