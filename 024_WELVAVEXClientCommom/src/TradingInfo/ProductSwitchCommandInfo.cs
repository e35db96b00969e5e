// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class ProductSwitchCommandInfo
    {
        public ProductSwitchCommandInfo(object currentInfo) { }
        public dynamic Batch_no { get; set; }
        public dynamic Command_id_str { get; set; }
        public dynamic Command_operator { get; set; }
        public dynamic Command_qty { get; set; }
        public string CommandMsg { get; set; }
        public dynamic Execution_qty { get; set; }
        public int Switch_Comm_Status { get; set; }
    }
}
