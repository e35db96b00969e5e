/*
 * The same body as ReqFuncpubL_11_31 plus row_id, a ulong naming an existing row. The base
 * constructor stamps this class's own function code.
 */
namespace WELVAVEX.Client.Contract
{
    public partial class ReqFuncpubL_11_32DTO : ReqBaseDTO
    {
        public ReqFuncpubL_11_32DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int busi_menu_no { get; set; }
        public int comple_date { get; set; }
        public int comple_time { get; set; }
        public int exec_date { get; set; }
        public int exec_time { get; set; }
        public int log_level { get; set; }
        public string mark_info { get; set; }
        public ulong row_id { get; set; }
    }
}
