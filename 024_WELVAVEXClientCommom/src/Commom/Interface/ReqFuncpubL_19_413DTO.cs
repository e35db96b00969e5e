// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class ReqFuncpubL_19_413DTO
    {
        public ReqFuncpubL_19_413DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public dynamic futu_qty { get; set; }
        public dynamic remark_info { get; set; }
        public dynamic row_id { get; set; }
        public dynamic spot_qty { get; set; }
    }
}
