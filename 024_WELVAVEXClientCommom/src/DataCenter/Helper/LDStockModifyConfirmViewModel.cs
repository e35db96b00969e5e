// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public partial class LDStockModifyConfirmViewModel
    {
        public LDStockModifyConfirmViewModel(bool arg0) { }
        public bool IsNewAccount { get; set; }
        public bool IsNewDir { get; set; }
        public global::System.Windows.Visibility IsShowPriceType { get; set; }
        public bool IsStock { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> GetNewOrderInfo() { return default; }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> modifyOrderList, int arg1) { }
        public void UnInit() { }
    }
}
