// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class WorkDispatcher
    {
        public static dynamic CurrWorkDispatcher { get; set; }
        public static dynamic WorkDispatcherPriority { get; set; }
    }
}
