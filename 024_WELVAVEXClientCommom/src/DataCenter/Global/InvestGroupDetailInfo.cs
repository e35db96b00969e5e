// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Global
{
    public partial class InvestGroupDetailInfo
    {
        public InvestGroupDetailInfo() { }
        public InvestGroupDetailInfo(object info) { }

        /// <summary>An account group of an investment group, with its weight in the group.</summary>
        public InvestGroupDetailInfo(global::WELVAVEX.Client.DataCenter.Data.AccountGroupData accountGroup, double weightRatio)
        {
            GroupNo = accountGroup.GroupNo;
            WeightRatio = weightRatio;
        }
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
