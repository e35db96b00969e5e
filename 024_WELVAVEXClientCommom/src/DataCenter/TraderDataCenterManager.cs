// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class TraderDataCenterManager
    {
        public dynamic InFutuTradingDataCenter { get; set; }
        public static global::WELVAVEX.Client.DataCenter.TraderDataCenterManager Instance { get; set; }
        public dynamic InStockTradingDataCenter { get; set; }
        public void Init() { }
    }
}
