// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Exceptions
{
    public partial class TradingFeeDC
    {
        public static dynamic Ins { get; set; }
    }
}
