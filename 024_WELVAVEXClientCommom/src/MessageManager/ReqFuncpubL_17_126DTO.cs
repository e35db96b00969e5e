// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class ReqFuncpubL_17_126DTO
    {
        public ReqFuncpubL_17_126DTO(object commonDTO) { }
        public int comm_trd_type { get; set; }
        public dynamic CommonDTO { get; set; }
        public int record_batch_no { get; set; }
        public int row_count { get; set; }
    }
}
