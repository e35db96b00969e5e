// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class Dispatcher
    {
        public static void BeginInvoke(global::System.Action arg0, string arg1) { }
    }
}
