using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class CombPosiData
    {
        public global::WELVAVEX.Client.DataCenter.Data.AccountData Account { get; set; }
        public dynamic Code { get; set; }
        public bool IsShow { get; set; }

        /// <summary>The combination (basket) code the position belongs to.</summary>
        public string CombCode { get; set; }

        /// <summary>The position's code number.</summary>
        public int codeNo { get; set; }

        /// <summary>The position's key in PosiDC.CombPosi: its combination, account (product, exchange group, asset account) and code.</summary>
        public string Key
        {
            get
            {
                return Account == null
                    ? CombCode + "|||" + "|" + codeNo
                    : CombCode + "|" + (string)Account.Product.No.ToString() + "|" + (string)Account.ExchGroup.No.ToString() + "|" + (string)Account.AssetAccount.No.ToString() + "|" + codeNo;
            }
        }
    }
}
