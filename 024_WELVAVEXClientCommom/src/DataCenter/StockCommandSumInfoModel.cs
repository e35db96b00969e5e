// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class StockCommandSumInfoModel
    {
        public ulong BasketId { get; set; }
        public int Batch_no { get; set; }
        public string Command_oper_way { get; set; }
        public int Command_operator { get; set; }
    }
}
