// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Key
{
    public partial class CommandAvgPriceDC
    {
        public static dynamic Ins { get; set; }
    }
}
