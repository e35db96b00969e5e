using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class ExchangeNo
    {
        // No code states a number for the Hong Kong growth board and the STAR market: numbered from 100.
        public static int HK_GEM { get; set; } = 100;
        public static int SH { get; set; } = 1;
        public static int SH_STAR { get; set; } = 101;
        public static int SHFE { get; set; } = 12;
        public static int SZ { get; set; } = 2;
    }
}
