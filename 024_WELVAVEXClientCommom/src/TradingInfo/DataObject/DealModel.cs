// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.DataObject
{
    public partial class DealModel
    {
        public DealModel(object item) { }
        public dynamic asset_acco_name { get; set; }
        public string exch_group_name { get; set; }
        public dynamic init_date { get; set; }
        public string pd_name { get; set; }
        public string stock_code { get; set; }
        public dynamic stock_name { get; set; }
        public dynamic strike_time { get; set; }
    }
}
