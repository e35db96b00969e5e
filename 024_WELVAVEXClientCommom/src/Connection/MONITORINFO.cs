// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Connection
{
    public partial class MONITORINFO
    {
        public global::WELVAVEX.Client.Connection.RECT rcMonitor { get; set; }
        public global::WELVAVEX.Client.Connection.RECT rcWork { get; set; }
    }
}
