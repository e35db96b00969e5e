using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    /// <summary>
    /// The condition orders center that ProgramInitializer starts (clientsupporttype 0). No screen reads
    /// from it, so Init has nothing to load.
    /// </summary>
    public partial class ConditionOrderCenter
    {
        public static global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.ConditionOrderCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.ConditionOrderCenter();
        public void Init() { }
    }
}
