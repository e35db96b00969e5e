// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.DataObject
{
    public partial class EntrustModel
    {
        public EntrustModel(object item) { }
        public dynamic asset_acco_name { get; set; }
        public string exch_group_name { get; set; }
        public dynamic init_date { get; set; }
        public dynamic order_time { get; set; }
        public string pd_name { get; set; }
        public string stock_code { get; set; }
        public dynamic stock_name { get; set; }
    }
}
