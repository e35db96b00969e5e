// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Global
{
    public partial class InvestGroupDetailInfo
    {
        public InvestGroupDetailInfo() { }
        public InvestGroupDetailInfo(object info) { }
        public InvestGroupDetailInfo(global::System.Action<global::WELVAVEX.Client.DataCenter.Global.InvestGroupDetailInfo> setWeightRatio) { }
        public dynamic DetailInfoDatas { get; set; }
        public dynamic GroupName { get; set; }
        public dynamic GroupNo { get; set; }
        public int InvestGroupNo { get; set; }
        public dynamic InvestOporNo { get; set; }
        public dynamic OperType { get; set; }
        public dynamic OporNo { get; set; }
        public double WeightRatio { get; set; }
    }
}
