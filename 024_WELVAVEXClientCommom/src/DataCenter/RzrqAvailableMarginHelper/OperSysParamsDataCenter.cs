// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    public partial class OperSysParamsDataCenter
    {
        public static global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.OperSysParamsDataCenter Instance { get; set; }
        public event global::System.Action OnOperSysParamsRecevied;
        public void Init() { }
    }
}
