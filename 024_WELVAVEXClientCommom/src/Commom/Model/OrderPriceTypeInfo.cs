// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public partial class OrderPriceTypeInfo
    {
        public OrderPriceTypeInfo(string arg0, int arg1) { }
        public string Name_type { get; set; }
        public int Price_type { get; set; }
    }
}
