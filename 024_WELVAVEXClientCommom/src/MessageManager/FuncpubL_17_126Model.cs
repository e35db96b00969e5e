using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class FuncpubL_17_126Model
    {
        public dynamic basket_base_diff { get; set; }
        public dynamic basket_copies { get; set; }
        public ulong basket_id { get; set; }
        public string basket_name { get; set; }
        public dynamic cash_replace_amt { get; set; }
        public dynamic hedging_pankou { get; set; }
        public dynamic name_base_diff { get; set; }
        public int record_batch_no { get; set; }
        public dynamic remain_copies { get; set; }
        public dynamic track_base_diff { get; set; }
    }
}
