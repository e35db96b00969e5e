// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradeBase
{
    public partial class BaseInfo
    {
    }
}
