using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class HKMinimumPriceDataCenter
    {
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Data.HKMinimumPriceModel> InfoDatas { get; set; } = new global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Data.HKMinimumPriceModel>();
        public static global::WELVAVEX.Client.DataCenter.HKMinimumPriceDataCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.HKMinimumPriceDataCenter();
        public void Init() { }
    }
}
