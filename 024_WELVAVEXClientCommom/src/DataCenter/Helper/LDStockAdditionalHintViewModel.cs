// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public partial class LDStockAdditionalHintViewModel
    {
        public bool IsStock { get; set; }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> newOrderList, int arg1, int arg2, bool arg3, bool arg4) { }
        public void ShowOrderInfoRsps(object tempGroup) { }
    }
}
