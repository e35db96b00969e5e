// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class ReqFunctdsecuL_2_37DTO
    {
        public ReqFunctdsecuL_2_37DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public int row_count { get; set; }
    }
}
