using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public partial class CodeTradeStrategySet
    {
        /// <summary>The adjusted-asset quantity way (27) as the operator's trade strategies list it.</summary>
        public const int ADJUST_ASSET_RATIO = 27;
    }
}
