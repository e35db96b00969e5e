using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    /// <summary>A price type that an order screen offers: its name and its number.</summary>
    public partial class OrderPriceTypeInfo
    {
        public OrderPriceTypeInfo(string nameType, int priceType)
        {
            Name_type = nameType;
            Price_type = priceType;
        }

        public string Name_type { get; set; }
        public int Price_type { get; set; }
    }
}
