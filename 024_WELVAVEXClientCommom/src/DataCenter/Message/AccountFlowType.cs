using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Message
{
    /// <summary>
    /// The brokers that execute a strategy, as the strategy records name them
    /// (StrategyData.StrategyExecBroker, compared with these names and with the same strings
    /// written out, e.g. "hengtouPB01").
    /// </summary>
    public static class AccountFlowType
    {
        public const string citic = "citic";
        public const string hengtouPB01 = "hengtouPB01";
        public const string huachuang01 = "huachuang01";
        public const string jn01 = "jn01";
        public const string ldpassive01 = "ldpassive01";
        public const string ldsmart01 = "ldsmart01";
        public const string ldsmart02 = "ldsmart02";
        public const string luoding01 = "luoding01";
        public const string quanshang01 = "quanshang01";
        public const string quanshang02 = "quanshang02";
    }
}
