/*
 * Holds an account group's number and name with an index and operator fields; only opor_no and
 * pd_account_group_type are typed int.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class UnitGroupModel
    {
        public dynamic group_name { get; set; }
        public dynamic group_no { get; set; }
        public dynamic Index { get; set; }
        public dynamic OperatorID { get; set; }
        public int opor_no { get; set; }
        public int pd_account_group_type { get; set; }
    }
}
