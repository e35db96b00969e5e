using WELVAVEX.Client.Contract;

namespace WELVAVEX.ClientPlugin.MessageBox
{
    /// <summary>
    /// The request that assigns a command to an executor (disp_status 1) or rejects it (2).
    /// </summary>
    public partial class ReqFunctdsecuL_3_69DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_3_69DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int co_no { get; set; }
        public int comm_executor { get; set; }
        public ulong comm_id { get; set; }
        public string disp_remark { get; set; }
        public int disp_status { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int is_withdraw { get; set; }
    }
}
