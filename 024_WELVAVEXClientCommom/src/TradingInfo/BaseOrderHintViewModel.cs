// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class BaseOrderHintViewModel
    {
        public bool IsStock { get; set; }
        public string TitilText { get; set; }
        public void SetProperty(ref global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.OrderInfo> confirmList, global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.OrderInfo> arg1) { }
    }
}
