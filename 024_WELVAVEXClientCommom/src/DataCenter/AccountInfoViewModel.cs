/*
 * Holds an account's product, exchange group and asset account names and numbers for a view, with
 * flags saying whether product and exchange group are shown; several members are dynamic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class AccountInfoViewModel
    {
        public dynamic AssetAccoName { get; set; }
        public dynamic AssetAccoNo { get; set; }
        public dynamic AssetAccountList { get; set; }
        public int Exch_group_No { get; set; }
        public dynamic ExchGroupName { get; set; }
        public bool NeedShowExch_group { get; set; }
        public bool NeedShowProduct { get; set; }
        public string Product_Name { get; set; }
        public int Product_No { get; set; }
    }
}
