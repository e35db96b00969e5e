// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class ProductPositionQueryObject
    {
        public dynamic cost_amt { get; set; }
        public dynamic curr_qty { get; set; }
        public dynamic float_pandl { get; set; }
        public dynamic init_date { get; set; }
        public double nav_asset { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic posi_market_value { get; set; }
        public dynamic rate { get; set; }
    }
}
