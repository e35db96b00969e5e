/*
 * One pd_no row of asset figures. Only futu_asset, nav_asset and stock_asset are typed double. The
 * other amounts are dynamic, so arithmetic on them resolves at run time and needs their runtime
 * values to be numeric.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class FuncrptL_4_33Model
    {
        public dynamic bond_asset { get; set; }
        public dynamic capt_margin { get; set; }
        public dynamic fund_asset { get; set; }
        public double futu_asset { get; set; }
        public dynamic futu_cash_asset { get; set; }
        public dynamic hk_thrgh_stock_asset { get; set; }
        public dynamic init_date { get; set; }
        public double nav_asset { get; set; }
        public dynamic other_asset { get; set; }
        public int pd_no { get; set; }
        public dynamic repo_asset { get; set; }
        public double stock_asset { get; set; }
        public dynamic stock_cash_asset { get; set; }
    }
}
