using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// A product's adjusted asset (ProductAssetChangeDC): the amount the quantity type 27
    /// ("产品调整资产比例") takes its ratio of, and which asset it changes (ProductChangeItem: 1 the
    /// scale, 2 the total assets, 3 the first assets, 4 the estimated net assets, as the order
    /// screens read it).
    /// </summary>
    public partial class ProductAssetChangeData
    {
        public int ProductChangeItem { get; set; }
        public int ProductNo { get; set; }

        /// <summary>The adjusted asset amount.</summary>
        public double ChangeValue { get; set; }
    }
}
