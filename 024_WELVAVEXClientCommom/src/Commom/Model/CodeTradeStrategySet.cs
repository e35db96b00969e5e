// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public partial class CodeTradeStrategySet
    {
        public static int ADJUST_ASSET_RATIO { get; set; }
    }
}
