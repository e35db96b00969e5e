// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class UnitGroupSetModel
    {
        public dynamic DetailInfoDatas { get; set; }
        public dynamic group_name { get; set; }
        public int group_no { get; set; }
        public string GroupName { get; set; }
        public dynamic Index { get; set; }
        public int OperatorID { get; set; }
        public int opor_no { get; set; }
        public int pd_account_group_type { get; set; }
        public string remark_info { get; set; }
    }
}
