using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Global
{
    public partial class InvestGroupDetailInfo
    {
        public InvestGroupDetailInfo() { }
        /// <summary>A detail row of an investment group record (members of the same name).</summary>
        public InvestGroupDetailInfo(object info)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(info, this);
        }

        /// <summary>An account group of an investment group, with its weight in the group.</summary>
        public InvestGroupDetailInfo(global::WELVAVEX.Client.DataCenter.Data.AccountGroupData accountGroup, double weightRatio)
        {
            GroupNo = accountGroup.GroupNo;
            WeightRatio = weightRatio;
        }
        /// <summary>An editable row: setWeightRatio gets the row whenever its weight changes.</summary>
        public InvestGroupDetailInfo(global::System.Action<global::WELVAVEX.Client.DataCenter.Global.InvestGroupDetailInfo> setWeightRatio)
        {
            this.setWeightRatio = setWeightRatio;
        }

        private readonly global::System.Action<global::WELVAVEX.Client.DataCenter.Global.InvestGroupDetailInfo> setWeightRatio;
        private double weightRatio;
        public dynamic DetailInfoDatas { get; set; }
        public dynamic GroupName { get; set; }
        public dynamic GroupNo { get; set; }
        public int InvestGroupNo { get; set; }
        public dynamic InvestOporNo { get; set; }
        public dynamic OperType { get; set; }
        public dynamic OporNo { get; set; }
        public double WeightRatio
        {
            get { return weightRatio; }
            set
            {
                if (weightRatio == value)
                {
                    return;
                }
                weightRatio = value;
                setWeightRatio?.Invoke(this);
            }
        }
    }
}
