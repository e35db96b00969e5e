// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class OrderConvertCommandViewModel
    {
        public string Header { get; set; }
        public bool ShowMultSelecte { get; set; }
        public dynamic GetSumOrderInfos() { return default; }
        public void SendOrder(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> sendList, object orderConvert) { }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> sendList, int arg1, int arg2, global::System.Windows.Visibility visible) { }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> operateList, int arg1, int arg2, global::System.Windows.Visibility visible, bool arg4) { }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> batchOperatorAward) { }
    }
}
