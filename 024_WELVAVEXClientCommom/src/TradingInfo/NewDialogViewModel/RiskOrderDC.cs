// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    public partial class RiskOrderDC
    {
        public static dynamic Ins { get; set; }
    }
}
