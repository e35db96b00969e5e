// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.batchoperatororder
{
    public partial class OrderConvertCommandHintView
    {
    }
}
