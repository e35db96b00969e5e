// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class ReqFunctdsecuL_5_53DTO
    {
        public ReqFunctdsecuL_5_53DTO(object commonDTO) { }
        public int comm_id { get; set; }
        public dynamic CommonDTO { get; set; }
        public int IntTag { get; set; }
        public dynamic strike_id { get; set; }
    }
}
