using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    /// <summary>
    /// An order row of the order grids, kept by the securities trading center (GetOrderInfoModel,
    /// GetOrderInfo). It lives in the core, under the namespace its callers import, so that the
    /// center can hand it out.
    /// </summary>
    public partial class OrderInfoModel
    {
        public double LimitPrice { get; set; }
        public int CombHedgeFlag { get; set; }
        public string Qty_Unit { get; set; }
        public string Asset_account_name { get; set; }
        public dynamic Asset_account_No { get; set; }
        public int Batch_no { get; set; }
        public int CancelAmount { get; set; }
        public int CombOffsetFlag { get; set; }
        public int Direction { get; set; }
        public int Command_batch_no { get; set; }
        public string Exch_group_name { get; set; }
        public dynamic Exch_group_No { get; set; }
        public int Exchange_no { get; set; }
        public dynamic Execution_amt { get; set; }
        public string InstrumentID { get; set; }
        public int ModifyCount { get; set; }
        public string Oper_kind { get; set; }
        public int Operator_no { get; set; }
        public dynamic OperatorID { get; set; }
        public int Order_date { get; set; }
        public int Order_time { get; set; }
        public ulong OrderId { get; set; }
        public string OrderStatus { get; set; }
        public string Product_Name { get; set; }
        public dynamic Product_No { get; set; }
        public double Step_price { get; set; }
        public string StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
        public string StockName { get; set; }
        public ulong Strategy_id { get; set; }
        public long VolumeTotalOriginal { get; set; }
        public int VolumeTraded { get; set; }

        /// <summary>Takes every member of the other order row of the same name (a summary row starts as a copy of its group's first order).</summary>
        public void Copy(object arg0)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(arg0, this);
        }
    }
}
