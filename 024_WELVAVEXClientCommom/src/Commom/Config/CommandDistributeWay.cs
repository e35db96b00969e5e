using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Config
{
    public partial class CommandDistributeWay
    {
        // The product switch's command distribution modes (setting command_batch_way): 1 by operator, the
        // mode the screen takes when none is set. No code states the other two: 100 and 101, apart from it.
        public static int matchalgrithrm { get; set; } = 101;
        public static int operator1 { get; set; } = 1;
        public static int pankoucode { get; set; } = 100;
    }
}
