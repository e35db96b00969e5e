// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.MessageBox
{
    public partial class ReqFunctdsecuL_3_69DTO
    {
        public ReqFunctdsecuL_3_69DTO(object commonDTO) { }
        public dynamic co_no { get; set; }
        public int comm_executor { get; set; }
        public dynamic comm_id { get; set; }
        public dynamic CommonDTO { get; set; }
        public string disp_remark { get; set; }
        public int disp_status { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public int is_withdraw { get; set; }
    }
}
