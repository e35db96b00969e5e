// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    public partial class ConditionOrderCenter
    {
        public static global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.ConditionOrderCenter Instance { get; set; }
        public void Init() { }
    }
}
