// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class ReqFuncpdsecuL_3_37DTO
    {
        public ReqFuncpdsecuL_3_37DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public int row_count { get; set; }
    }
}
