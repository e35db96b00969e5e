using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    public partial class CurrencyTypeCenter
    {
        public static global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.CurrencyTypeCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.CurrencyTypeCenter();
        public void Init() { }
    }
}
