using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Message
{
    /// <summary>
    /// A strategy's status codes, as a strategy record carries them (StrategyData.StrategyStatus,
    /// a one-character code). The screens hide "3", "5", "6" and "7" as finished and let the
    /// supplement (补单) take "8", "9", "b" and "c": the four ended-with-a-remainder states below.
    /// </summary>
    public static class TradeStrategyStatus
    {
        public const string STATUS_APPROVING = "1";
        public const string STATUS_RUN = "2";
        public const string STATUS_PAUSE = "4";
        public const string STATUS_STOP = "a";
        public const string STATUS_WITHDRAWED = "8";
        public const string STATUS_CANCELED = "9";
        public const string STATUS_PARTSUC = "b";
        public const string STATUS_PARTSUCWD = "c";
    }
}
