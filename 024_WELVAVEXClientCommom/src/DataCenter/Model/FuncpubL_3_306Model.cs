/*
 * A reply row describing an algorithm through its name, type, policy, description and
 * display_param_str texts, plus a dynamic strategy_exec_broker.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FuncpubL_3_306Model
    {
        public string algorithm_desc { get; set; }
        public string algorithm_name { get; set; }
        public string algorithm_policy { get; set; }
        public string algorithm_type { get; set; }
        public string display_param_str { get; set; }
        public dynamic strategy_exec_broker { get; set; }
    }
}
