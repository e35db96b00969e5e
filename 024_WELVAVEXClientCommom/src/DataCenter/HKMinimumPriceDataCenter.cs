// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class HKMinimumPriceDataCenter
    {
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Data.HKMinimumPriceModel> InfoDatas { get; set; }
        public static global::WELVAVEX.Client.DataCenter.HKMinimumPriceDataCenter Instance { get; set; }
        public void Init() { }
    }
}
