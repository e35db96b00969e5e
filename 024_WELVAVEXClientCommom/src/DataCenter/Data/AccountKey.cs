// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class AccountKey
    {
        public AccountKey(int product_No, int assetAccoNo, int arg2) { }
        public dynamic AssetAccountNo { get; set; }
        public dynamic ExchGroupNo { get; set; }
        public dynamic ProductNo { get; set; }
    }
}
