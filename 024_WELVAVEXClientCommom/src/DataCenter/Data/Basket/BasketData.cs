using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    public partial class BasketData
    {
        public int ComposCount { get; set; }
        public ulong Id { get; set; }

        /// <summary>1 when every operator may use the basket, 2 when only its owner (OporNo) may.</summary>
        public int IsPublic { get; set; }

        /// <summary>The operator number of the basket's owner.</summary>
        public int OporNo { get; set; }
        public string Name { get; set; }
        public dynamic Status { get; set; }
        public int WeightType { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.Basket.BasketComponent> GetComs() { return default; }
    }
}
