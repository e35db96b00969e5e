/*
 * A risk check reply row with the triggered rule's ids, action, remarks, tips and risk_release.
 * client_risk_rule_id is a plain object, so readers must cast it.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FuncrksecuL_4_7Model
    {
        public object client_risk_rule_id { get; set; }
        public ulong compli_trig_id { get; set; }
        public string remark_info { get; set; }
        public string risk_rule_action { get; set; }
        public string compli_rules_remark { get; set; }
        public bool risk_release { get; set; }
        public string risk_tips { get; set; }
    }
}
