using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Const
{
    public partial class DirectionConst
    {
        public static int[] NegativeDir { get; set; }
        public static int[] PositiveDir { get; set; }
        public static int[] PositiveOMDir { get; set; }
        public static int[] PositiveOMDir_1 { get; set; }
        public static int[] SwitchExeDir { get; set; }
    }
}
