// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class AccountInfoModel
    {
        public dynamic AssetAccoName { get; set; }
        public int AssetAccoNo { get; set; }
        public double Available { get; set; }
        public dynamic CoNo { get; set; }
        public dynamic ExcessAmt { get; set; }
        public dynamic Exch_group_Name { get; set; }
        public int Exch_group_No { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Info.HoldCode> HoldCodeList { get; set; }
        public dynamic Index { get; set; }
        public double LimitActualPrice { get; set; }
        public dynamic NAV { get; set; }
        public dynamic OperatorID { get; set; }
        public dynamic PinYin { get; set; }
        public dynamic Product_Name { get; set; }
        public int Product_No { get; set; }
        public dynamic TradeCodes { get; set; }
        public void SetPinYin() { }
        public string ToAccouString() { return default; }
    }
}
