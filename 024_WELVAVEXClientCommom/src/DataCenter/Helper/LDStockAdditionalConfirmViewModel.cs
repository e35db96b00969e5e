// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public partial class LDStockAdditionalConfirmViewModel
    {
        public LDStockAdditionalConfirmViewModel(bool arg0) { }
        public bool IsNewAccount { get; set; }
        public bool IsNewDir { get; set; }
        public global::System.Windows.Visibility IsShowPriceType { get; set; }
        public bool IsStock { get; set; }
        public string OrderIdFieldName { get; set; }
        public bool ShowOrderId { get; set; }
        public string Title { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> GetNewOrderInfo() { return default; }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> additionalList, int arg1) { }
        public void UnInit() { }
    }
}
