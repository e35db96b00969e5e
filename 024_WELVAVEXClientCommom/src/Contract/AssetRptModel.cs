/*
 * Asset report row of double amounts, one per asset kind; MessageMapping.Parse fills each property
 * through GetDouble under the tag hashed from its name.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class AssetRptModel
    {
        public double bond_asset { get; set; }
        public double fund_asset { get; set; }
        public double futu_asset { get; set; }
        public double hk_thrgh_stock_asset { get; set; }
        public double nav_asset { get; set; }
        public double repo_asset { get; set; }
        public double stock_asset { get; set; }
    }
}
