using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The product switch commands of the securities desk (Secu), kept under their switch command number.</summary>
    public partial class ProductSwitchCommandDC : KeyedDC<int, ProductSwitchCommandData>
    {
        public ProductSwitchCommandDC()
            : base(c => c.ProductSwitchCommandNo)
        {
        }

        public static ProductSwitchCommandDC Secu { get; } = new ProductSwitchCommandDC();
    }
}
