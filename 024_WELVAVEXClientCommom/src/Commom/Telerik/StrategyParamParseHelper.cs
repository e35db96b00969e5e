using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.Client.Commom.Telerik
{
    /// <summary>
    /// A command's algorithm as the command rows show it: the broker, the algorithm type and the
    /// parameters ("Key;Value^Key;Value", as the strategy screens write them) as "Key:Value",
    /// joined by ','; "" when the command has no algorithm parameters.
    /// </summary>
    public partial class StrategyParamParseHelper
    {
        public static string GetStrategyParamString(global::WELVAVEX.Client.DataCenter.Data.CodeInfo codeInfo, string strategy_exec_broker, string target_strategy_type, string target_strategy_param)
        {
            if (string.IsNullOrWhiteSpace(target_strategy_param))
            {
                return "";
            }
            var parts = new List<string> { strategy_exec_broker, target_strategy_type }.Where(p => !string.IsNullOrWhiteSpace(p)).ToList();
            parts.AddRange(target_strategy_param.Split(new[] { '^' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Replace(';', ':')));
            return string.Join(",", parts);
        }
    }
}
