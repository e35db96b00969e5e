using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Message
{
    /// <summary>A strategy's type (StrategyData.TargetStrategyType), as the screens compare it with text: "TWAP", "VWAP", …</summary>
    public static class TradeStrategyTypes
    {
        public const string TYPE_TWAP = "TWAP";
        public const string TYPE_TWAP3 = "TWAP3";
        public const string TYPE_VWAP = "VWAP";
        public const string TYPE_VWAP3 = "VWAP3";
    }
}
