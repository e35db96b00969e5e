using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.Services.MessageService
{
    public partial class LDExchangeNoAndStockCodeWS
    {
        public static int ARSE { get; set; }
        public static int HKFE { get; set; }
        public static int HKSE { get; set; } = 21;
        public static int NSEA { get; set; }
        public static int NSEQ { get; set; }
    }
}
