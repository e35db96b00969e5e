/*
 * Identifies one account by asset account, exchange group and product numbers, all ints.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class AccountBaseInfo
    {
        public int AssetAccoNo { get; set; }
        public int Exch_group_No { get; set; }
        public int Product_No { get; set; }
    }
}
