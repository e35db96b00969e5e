// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.TradingViewResource
{
    public partial class _eventAggregator
    {
        public static dynamic GetEvent<T>() { return default; }
    }
}
