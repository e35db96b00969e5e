using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>An order or command screen's account (product, exchange group, asset account, its capital).</summary>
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
        /// <summary>The product name's first letters, which the account lists sort by.</summary>
        public void SetPinYin()
        {
            PinYin = global::WELVAVEX.Client.Commom.Behavior.PingYinHelper.GetFirstSpell(Product_Name);
        }

        /// <summary>The account as "product-exchange group-asset account", the key of the user's account settings.</summary>
        public string ToAccouString()
        {
            return Product_No + "-" + Exch_group_No + "-" + AssetAccoNo;
        }
    }
}
