// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class IOperator
    {
        public dynamic CommonDTO { get; set; }
        public dynamic TradeLogic { get; set; }
    }
}
