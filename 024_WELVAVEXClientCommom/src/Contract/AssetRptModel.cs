// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class AssetRptModel
    {
        public dynamic bond_asset { get; set; }
        public dynamic fund_asset { get; set; }
        public dynamic futu_asset { get; set; }
        public dynamic hk_thrgh_stock_asset { get; set; }
        public dynamic nav_asset { get; set; }
        public dynamic repo_asset { get; set; }
        public dynamic stock_asset { get; set; }
    }
}
