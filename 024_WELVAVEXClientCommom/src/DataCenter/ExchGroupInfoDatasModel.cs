using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>An exchange group (a row of pubL.2.4): its number, name, status, product, code and first asset;
    /// its operators as loaded after sign-in (ExchGroupInfoDatasCenter.InitAfterLogin).</summary>
    public partial class ExchGroupInfoDatasModel
    {
        public string exch_group_name { get; set; }
        public int exch_group_no { get; set; }
        public int pd_no { get; set; }
        public string exch_group_status { get; set; }
        public string exch_group_code { get; set; }
        public double first_asset { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.OperatorInfoDataModel> OperatorInfoDatas { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Model.OperatorInfoDataModel>();
    }
}
