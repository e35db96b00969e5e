// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFuncpubL_11_32DTO
    {
        public ReqFuncpubL_11_32DTO(object commonDTO) { }
        public dynamic busi_menu_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic exec_date { get; set; }
        public dynamic exec_time { get; set; }
        public int IntTag { get; set; }
        public int log_level { get; set; }
        public dynamic mark_info { get; set; }
        public dynamic row_id { get; set; }
    }
}
