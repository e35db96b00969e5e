// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    public partial class LDStockCommandSumHintViewModel
    {
        public string Header { get; set; }
        public bool IsStock { get; set; }
        public void ShowCommandInfos(object sendOrderInfos, int sucessCount, int failCount) { }
    }
}
