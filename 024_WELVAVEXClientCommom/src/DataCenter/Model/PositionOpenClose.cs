// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class PositionOpenClose
    {
        public static int Close { get; set; }
        public static int Open { get; set; }
    }
}
