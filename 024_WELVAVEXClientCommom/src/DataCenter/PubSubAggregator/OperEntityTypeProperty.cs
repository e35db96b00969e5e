using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.PubSubAggregator
{
    public partial class OperEntityTypeProperty
    {
        // The operated entity kinds a position list offers; no code states their numbers: numbered from 100.
        public static int Account { get; set; } = 100;
        public static int ApplyUser { get; set; } = 101;
    }
}
