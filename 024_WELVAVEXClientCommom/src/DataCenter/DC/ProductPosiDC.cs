using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The positions summed per product, kept under product, code and invest type.</summary>
    public partial class ProductPosiDC : KeyedDC<string, ProductPosiData>
    {
        public ProductPosiDC()
            : base(p => Kept.Key(p.ProductNo, p.codeNo, p.InvestType))
        {
        }

        public static ProductPosiDC Ins { get; set; } = new ProductPosiDC();

        /// <summary>The product's position of a code with this invest type, or null.</summary>
        public ProductPosiData FastFindFirst(object productNo, int codeNo, int investType)
        {
            return FastFindFirst(Kept.Key(productNo, codeNo, investType));
        }
    }
}
