// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class OrderConfirmViewModel
    {
        public OrderConfirmViewModel(bool arg0) { }
        public dynamic CallType { get; set; }
        public string CodeContent { get; set; }
        public string CodeNameContent { get; set; }
        public dynamic ExchangeName { get; set; }
        public dynamic HedgeType { get; set; }
        public bool IsFutu { get; set; }
        public global::System.Windows.Visibility IsFutuShow { get; set; }
        public string IsNeedShow { get; set; }
        public bool IsStock { get; set; }
        public double OrderAmt { get; set; }
        public string OrderPrice { get; set; }
        public long OrderQty { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockName { get; set; }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp> orderConfirmInfos, int arg1, int arg2) { }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp> orderInfos) { }
    }
}
