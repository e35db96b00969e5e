// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class ExchangeNo
    {
        public static int HK_GEM { get; set; }
        public static int SH { get; set; } = 1;
        public static int SH_STAR { get; set; }
        public static int SHFE { get; set; } = 12;
        public static int SZ { get; set; } = 2;
    }
}
