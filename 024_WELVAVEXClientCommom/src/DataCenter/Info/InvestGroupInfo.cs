// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class InvestGroupInfo
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Global.InvestGroupDetailInfo> DetailInfoDatas { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Global.InvestGroupDetailInfo>();
        public dynamic GroupType { get; set; }
        public string InvestGroupName { get; set; }
        public int InvestGroupNo { get; set; }
        public string IsPublic { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Global.InvestGroupDetailInfo> NotSelDetailInfoDatas { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Global.InvestGroupDetailInfo>();
        public dynamic OperType { get; set; }
        public dynamic OporNo { get; set; }
        public dynamic SelectGroupType { get; set; }
        public global::System.Action<global::WELVAVEX.Client.DataCenter.Info.InvestGroupInfo> SetGroupTypeAction { get; set; }
    }
}
