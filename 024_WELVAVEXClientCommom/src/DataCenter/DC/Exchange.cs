// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public partial class Exchange
    {
        public static int HK { get; set; }
        public static int HKExt { get; set; }
        public static int SGE { get; set; }
        public static int SH { get; set; }
        public static int SSE { get; set; }
        public static int SZ { get; set; }
        public static int SZE { get; set; }
    }
}
