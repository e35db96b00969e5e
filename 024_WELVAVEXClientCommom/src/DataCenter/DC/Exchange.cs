/*
 * Exchange numbers as static properties any code may set: SH and SSE share 1, SZ and SZE share 2,
 * and HKRateDC converts only for 3 (HK) and 4 (HKExt).
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public partial class Exchange
    {
        public static int HK { get; set; } = 3;
        public static int HKExt { get; set; } = 4;
        public static int SGE { get; set; } = 6;
        public static int SH { get; set; } = 1;
        public static int SSE { get; set; } = 1;
        public static int SZ { get; set; } = 2;
        public static int SZE { get; set; } = 2;
    }
}
