/*
 * Holds one target account choice: asset account, exchange group and product numbers with
 * TartegAccount; positions list these in TargetAccounts.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class TargetAccountModel
    {
        public dynamic AssetAccoNo { get; set; }
        public dynamic ExchGroupNo { get; set; }
        public dynamic ProductNo { get; set; }
        public dynamic TartegAccount { get; set; }
    }
}
