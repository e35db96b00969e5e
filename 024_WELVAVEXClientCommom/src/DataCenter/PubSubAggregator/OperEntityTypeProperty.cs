// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.PubSubAggregator
{
    public partial class OperEntityTypeProperty
    {
        public static int Account { get; set; }
        public static int ApplyUser { get; set; }
    }
}
