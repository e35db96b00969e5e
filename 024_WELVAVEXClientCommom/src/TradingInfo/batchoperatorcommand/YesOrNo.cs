/*
 * Yes and No are settable statics, starting at 1 and 2.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.batchoperatorcommand
{
    public partial class YesOrNo
    {
        public static int No { get; set; } = 2;
        public static int Yes { get; set; } = 1;
    }
}
