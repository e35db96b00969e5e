// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.batchoperatorcommand
{
    public partial class StandardCommandConfirmViewModel
    {
        public dynamic BuyAmt { get; set; }
        public dynamic BuySellDiff { get; set; }
        public dynamic BuySellDiffRate { get; set; }
        public dynamic BuySellPDDiffRate { get; set; }
        public dynamic CommandExecutorName { get; set; }
        public dynamic CommandTime { get; set; }
        public bool IsShowErrorInfo { get; set; }
        public dynamic SellAmt { get; set; }
        public void ShowCommandInfoRsps(object arg0, int arg1, int arg2) { }
    }
}
