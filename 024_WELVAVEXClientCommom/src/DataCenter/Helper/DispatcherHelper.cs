// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public partial class DispatcherHelper
    {
        public static void Invoke(dynamic dispatcher, global::System.Action arg1) { }
    }
}
