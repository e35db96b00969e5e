using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    /// <summary>
    /// The exchange rates center that ProgramInitializer starts (clientsupporttype 0). No screen reads
    /// from it, so Init has nothing to load.
    /// </summary>
    public partial class ExchangeRateDataCenter
    {
        public static global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.ExchangeRateDataCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.ExchangeRateDataCenter();
        public void Init() { }
    }
}
