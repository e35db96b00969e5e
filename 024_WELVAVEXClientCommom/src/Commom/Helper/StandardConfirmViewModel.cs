// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class StandardConfirmViewModel
    {
        public dynamic BuyAmt { get; set; }
        public dynamic BuySellDiff { get; set; }
        public dynamic BuySellDiffRate { get; set; }
        public dynamic BuySellPDDiffRate { get; set; }
        public bool IsShowErrorInfo { get; set; }
        public dynamic SellAmt { get; set; }
        public void ShowOrderInfoRsps(object arg0) { }
    }
}
