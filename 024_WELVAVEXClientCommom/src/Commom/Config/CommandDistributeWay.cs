// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Config
{
    public partial class CommandDistributeWay
    {
        public static int matchalgrithrm { get; set; }
        public static int operator1 { get; set; }
        public static int pankoucode { get; set; }
    }
}
