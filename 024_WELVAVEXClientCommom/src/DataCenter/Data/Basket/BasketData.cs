// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    public partial class BasketData
    {
        public int ComposCount { get; set; }
        public ulong Id { get; set; }
        public string Name { get; set; }
        public dynamic Status { get; set; }
        public int WeightType { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.Basket.BasketComponent> GetComs() { return default; }
    }
}
