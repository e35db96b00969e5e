/*
 * A request whose only body member is row_id, naming one existing row.
 */
namespace WELVAVEX.Client.Contract
{
    public partial class ReqFuncpubL_11_33DTO : ReqBaseDTO
    {
        public ReqFuncpubL_11_33DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public ulong row_id { get; set; }
    }
}
