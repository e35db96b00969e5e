// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Framework.Attribute
{
    public partial class OrderModel
    {
        public OrderModel(object o) { }
        public dynamic asset_acco_name { get; set; }
        public dynamic comm_executor_name { get; set; }
        public dynamic comm_opor_name { get; set; }
        public string exch_group_name { get; set; }
        public dynamic MinQty { get; set; }
        public dynamic MinUnit { get; set; }
        public dynamic order_date { get; set; }
        public string pd_name { get; set; }
        public dynamic Precision { get; set; }
        public dynamic Qty_Unit { get; set; }
        public dynamic Step_price { get; set; }
        public dynamic stock_acco { get; set; }
        public string stock_code { get; set; }
        public dynamic stock_name { get; set; }
    }
}
