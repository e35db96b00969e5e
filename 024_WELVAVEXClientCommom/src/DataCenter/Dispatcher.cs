// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class Dispatcher
    {
        public static void BeginInvoke(global::System.Action arg0, string arg1) { }
        public static void BeginInvoke(global::System.Action arg0) { }
        public static void Invoke(global::System.Action arg0) { }
        public static void Invoke(global::System.Action arg0, string arg1) { }
        public static void Invoke(global::System.Action arg0, string arg1, int arg2) { }
        public static void InvokeAsync(global::System.Action arg0) { }
    }
}
