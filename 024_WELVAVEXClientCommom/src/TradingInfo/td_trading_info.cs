using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class td_trading_info
    {
    }
}
