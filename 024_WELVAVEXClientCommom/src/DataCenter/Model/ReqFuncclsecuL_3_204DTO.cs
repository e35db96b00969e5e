/*
 * A request that adds co_no and a placement_status filter to the CommonDTO fields the base class
 * takes.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFuncclsecuL_3_204DTO : ReqBaseDTO
    {
        public ReqFuncclsecuL_3_204DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int co_no { get; set; }
        public string placement_status { get; set; }
    }
}
