using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    /// <summary>
    /// The currency types center that ProgramInitializer starts (clientsupporttype 0). No screen reads
    /// from it, so Init has nothing to load.
    /// </summary>
    public partial class CurrencyTypeCenter
    {
        public static global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.CurrencyTypeCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.CurrencyTypeCenter();
        public void Init() { }
    }
}
