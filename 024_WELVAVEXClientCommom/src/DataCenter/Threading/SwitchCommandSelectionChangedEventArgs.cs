// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class SwitchCommandSelectionChangedEventArgs
    {
        public dynamic ClientType { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Threading.SwitchCommandInfo> CommandInfos { get; set; }
    }
}
