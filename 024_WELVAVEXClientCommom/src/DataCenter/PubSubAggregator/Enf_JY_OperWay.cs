/*
 * Holds one program-wide static int, ProductSwitchMange; zero until set.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.PubSubAggregator
{
    public partial class Enf_JY_OperWay
    {
        public static int ProductSwitchMange { get; set; }
    }
}
