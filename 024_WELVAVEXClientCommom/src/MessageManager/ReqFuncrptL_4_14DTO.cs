using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// The signed-in operator's T0 profit and loss of the day by account (T0SourceSumDataCenter):
    /// rows FuncrptL_4_14Model. The operator context is the whole request.
    /// </summary>
    public partial class ReqFuncrptL_4_14DTO : ReqBaseDTO
    {
        public ReqFuncrptL_4_14DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
