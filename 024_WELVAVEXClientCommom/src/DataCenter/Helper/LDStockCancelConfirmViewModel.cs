// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public partial class LDStockCancelConfirmViewModel
    {
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> cancelList, int arg1, bool isStock) { }
    }
}
