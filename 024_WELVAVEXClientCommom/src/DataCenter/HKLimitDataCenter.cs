using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class HKLimitDataCenter
    {
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.DC.HKLimitModel> InfoDatas { get; set; } = new global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.DC.HKLimitModel>();
        public static global::WELVAVEX.Client.DataCenter.HKLimitDataCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.HKLimitDataCenter();
        public event global::System.Action<global::WELVAVEX.Client.DataCenter.DC.HKLimitModel> OnHKLimitInfoUpdate;
        public void Init() { }
    }
}
