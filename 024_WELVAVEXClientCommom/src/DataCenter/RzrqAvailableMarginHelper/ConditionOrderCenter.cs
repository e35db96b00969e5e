using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    public partial class ConditionOrderCenter
    {
        public static global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.ConditionOrderCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.ConditionOrderCenter();
        public void Init() { }
    }
}
