using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public partial class DispatcherHelper
    {
        /// <summary>Runs the action through the screen's dispatcher (its Invoke), or at once without one.</summary>
        public static void Invoke(dynamic dispatcher, global::System.Action arg1)
        {
            if (dispatcher == null)
            {
                arg1();
                return;
            }
            dispatcher.Invoke(arg1);
        }
    }
}
