// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.batchoperatorcommand
{
    public partial class StandardCommandConfirmView
    {
    }
}
