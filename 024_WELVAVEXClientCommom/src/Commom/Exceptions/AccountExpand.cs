// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Exceptions
{
    public partial class AccountExpand
    {
        public AccountExpand(global::WELVAVEX.Client.DataCenter.Data.AccountData account) { }
        public AccountExpand(global::WELVAVEX.Client.DataCenter.Data.AccountData account, object detailUnit) { }
        public string AccountInfo { get; set; }
        public double AvailableAmtW { get; set; }
        public double BondInterest { get; set; }
        public string Comment { get; set; }
        public double FrozenAmt { get; set; }
        public dynamic Index { get; set; }
        public bool IsSelect { get; set; }
        public double OrderAmt { get; set; }
        public long OrderQty { get; set; }
        public dynamic ReverseFeeInfo { get; set; }
        public dynamic WeightRatio { get; set; }
        public event global::System.Action OnSelected;
        public void SetSelect(bool arg0) { }
        public double NAVW { get; set; }
        public double PdChangeAssetW { get; set; }
        public double PdNAVW { get; set; }
    }
}
