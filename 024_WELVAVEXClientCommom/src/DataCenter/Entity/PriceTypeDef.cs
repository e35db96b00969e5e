// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Entity
{
    public partial class PriceTypeDef
    {
        public static int Limit { get; set; }
        public static int MarketPrice { get; set; }
    }
}
