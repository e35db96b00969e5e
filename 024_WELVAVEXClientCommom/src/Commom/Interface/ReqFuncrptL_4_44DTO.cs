// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class ReqFuncrptL_4_44DTO
    {
        public ReqFuncrptL_4_44DTO(object commonDTO) { }
        public int begin_date { get; set; }
        public dynamic CommonDTO { get; set; }
        public int end_date { get; set; }
        public int IntTag { get; set; }
        public dynamic pd_no { get; set; }
        public int row_count { get; set; }
        public ulong row_id { get; set; }
    }
}
