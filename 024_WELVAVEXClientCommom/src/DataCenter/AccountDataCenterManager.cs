// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class AccountDataCenterManager
    {
        public dynamic InAccountDataCenter { get; set; }
        public static global::WELVAVEX.Client.DataCenter.AccountDataCenterManager Instance { get; set; }
        public dynamic InStockAccountDataCenter { get; set; }
        public bool IsLogined { get; set; }
        public event global::System.Action<bool, string> OnInitEnd;
        public void Init() { }
    }
}
