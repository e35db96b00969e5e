using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class HKExchangeRateDataCenter
    {
        public dynamic HKExchangeRate { get; set; }
        public static global::WELVAVEX.Client.DataCenter.HKExchangeRateDataCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.HKExchangeRateDataCenter();
        public void Init() { }
    }
}
