/*
 * Holds one order row's fields as auto-properties: identities, direction, original and new price
 * and quantity, price bounds, batch and send numbers, messages and a change callback; each setter
 * only stores its value.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class MultiRzrqOrderModel
    {
        public string Acco_Concat_Info { get; set; }
        public dynamic After_Hold_nav_ratio { get; set; }
        public int After_Hold_nav_ratio_cacu { get; set; }
        public string Asset_Acco_name { get; set; }
        public int AssetAccoNo { get; set; }
        /// <summary>
        /// Takes a row of this type; storing it runs nothing.
        /// </summary>
        public global::System.Action<global::WELVAVEX.Client.TradingInfo.MultiRzrqOrderModel> ChangeAction { get; set; }
        public dynamic Comm_operator { get; set; }
        public dynamic Command_id { get; set; }
        public string Exch_group_name { get; set; }
        public int Exch_group_No { get; set; }
        public dynamic Exchange_name { get; set; }
        public dynamic Exchange_no { get; set; }
        public bool IsChangeOthers { get; set; }
        /// <summary>
        /// Both bounds default to 0 until set; no setter here checks Order_price or NewOrder_price
        /// against them.
        /// </summary>
        public double MaxLimitPrice { get; set; }
        public double MinLimitPrice { get; set; }
        public dynamic MinQty { get; set; }
        public dynamic MinUnit { get; set; }
        public dynamic NewOrder_price { get; set; }
        public double NewOrder_qty { get; set; }
        public dynamic Order_Amt { get; set; }
        public dynamic Order_Date { get; set; }
        public int Order_dir { get; set; }
        public dynamic Order_Id { get; set; }
        public double Order_price { get; set; }
        public double Order_qty { get; set; }
        public int OrderBatchNo { get; set; }
        public string OrderMsg { get; set; }
        public dynamic PriceType { get; set; }
        public string Product_Name { get; set; }
        public int Product_No { get; set; }
        /// <summary>
        /// Dynamic here but bool on MultiRzrqCommandModel: testing it as a condition converts at
        /// run time and throws on null or a non-bool value.
        /// </summary>
        public dynamic ReturnFlag { get; set; }
        public int SendId { get; set; }
        public string StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
        public dynamic StockName { get; set; }
    }
}
