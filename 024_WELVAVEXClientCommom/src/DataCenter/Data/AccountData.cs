using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class AccountData
    {
        public AssetAccountData AssetAccount { get; set; }
        public CapitalData Capital { get; set; }
        public ExchGroupData ExchGroup { get; set; }
        public ProductData Product { get; set; }
        public bool IsFrozen { get; set; }

        /// <summary>Whether the account is shown to the signed-in operator.</summary>
        public bool IsShow { get; set; } = true;

        /// <summary>True when the account's product, asset account and exchange group are all in normal status ("1").</summary>
        public bool StatusNormal
        {
            get
            {
                return Product != null && AssetAccount != null && ExchGroup != null
                    && Product.Status == "1" && AssetAccount.Status == "1" && ExchGroup.Status == "1";
            }
        }
        /// <summary>The account's kept stock positions (PosiDC.StockPosi).</summary>
        public PosiSet GetPosis()
        {
            return new PosiSet(global::WELVAVEX.Client.DataCenter.DC.PosiDC.Ins.StockPosi.FindAll(p => p.Account == this));
        }
    }
}
