// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class InvestGroupInfo
    {
        public dynamic DetailInfoDatas { get; set; }
        public dynamic GroupType { get; set; }
        public string InvestGroupName { get; set; }
        public int InvestGroupNo { get; set; }
        public string IsPublic { get; set; }
        public dynamic NotSelDetailInfoDatas { get; set; }
        public dynamic OperType { get; set; }
        public dynamic OporNo { get; set; }
        public dynamic SelectGroupType { get; set; }
        public event global::System.Action<global::WELVAVEX.Client.DataCenter.Info.InvestGroupInfo> SetGroupTypeAction;
    }
}
