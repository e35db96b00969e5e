// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Telerik
{
    public partial class StrategyParamParseHelper
    {
        public static string GetStrategyParamString(global::WELVAVEX.Client.DataCenter.Data.CodeInfo codeInfo, string strategy_exec_broker, string target_strategy_type, string target_strategy_param) { return default; }
    }
}
