// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Key
{
    public partial class FutuPosiKey
    {
        public FutuPosiKey(int product_No, int assetAccoNo, int exch_group_No, int stockcodeNo, object assetAccoNo4, int order_dir, int hedgeType) { }
    }
}
