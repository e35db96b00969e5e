// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public partial class ProductAssetChangeData
    {
        public int ProductChangeItem { get; set; }
        public int ProductNo { get; set; }
    }
}
