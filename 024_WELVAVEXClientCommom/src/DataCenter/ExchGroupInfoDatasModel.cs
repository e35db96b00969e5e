// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class ExchGroupInfoDatasModel
    {
        public string exch_group_name { get; set; }
        public dynamic exch_group_no { get; set; }
        public string exch_group_status { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.OperatorInfoDataModel> OperatorInfoDatas { get; set; }
    }
}
