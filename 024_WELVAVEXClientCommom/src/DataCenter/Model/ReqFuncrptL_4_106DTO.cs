// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFuncrptL_4_106DTO
    {
        public ReqFuncrptL_4_106DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public int IntTag { get; set; }
        public int qry_begin_date { get; set; }
        public int qry_end_date { get; set; }
        public int row_count { get; set; }
        public ulong row_id { get; set; }
    }
}
