// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Commom.Config
{
    public partial class FutuOrderConfirmViewModel
    {
        public FutuOrderConfirmViewModel(bool arg0) { }
        public dynamic CallType { get; set; }
        public string ContrcCode { get; set; }
        public string ContrcName { get; set; }
        public dynamic ExchangeName { get; set; }
        public double OrderAmt { get; set; }
        public string OrderPrice { get; set; }
        public string OrderQty { get; set; }
        public void SetHintOrderInfo(global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.TradingInfo.HintOrderInfo> orderInfoRsps) { }
    }
}
