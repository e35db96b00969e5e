/*
 * A request whose only field beyond the CommonDTO base is init_date, an int.
 */
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFuncpdsecuL_3_648DTO : ReqBaseDTO
    {
        public ReqFuncpdsecuL_3_648DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int init_date { get; set; }
    }
}
