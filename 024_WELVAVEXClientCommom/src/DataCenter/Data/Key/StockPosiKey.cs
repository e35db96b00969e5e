// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Key
{
    public partial class StockPosiKey
    {
        public StockPosiKey(int product_No, int assetAccoNo, int exch_group_No, int stockcode) { }
    }
}
