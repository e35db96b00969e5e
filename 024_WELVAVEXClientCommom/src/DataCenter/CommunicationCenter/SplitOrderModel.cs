/*
 * Settings and orders of one split order: account, code, price bounds, interval bounds and the
 * orders to send. Most members are dynamic and resolve only at run time; the interval bounds,
 * price type, decimals, total quantity and direction are typed.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.CommunicationCenter
{
    public partial class SplitOrderModel
    {
        public dynamic Asset_account_name { get; set; }
        public dynamic AssetAccoNo { get; set; }
        public dynamic ComboCode { get; set; }
        public dynamic Exch_group_name { get; set; }
        public dynamic Exch_group_No { get; set; }
        public dynamic Exch_No { get; set; }
        /// <summary>
        /// The minimum and maximum intervals are separate ints, and nothing here keeps the minimum
        /// at or below the maximum.
        /// </summary>
        public int IntervalTimeMax { get; set; }
        public int IntervalTimeMin { get; set; }
        /// <summary>
        /// LDSendOrderList is dynamic while SendOrderList is a typed List of OrderInfoRsp; the two
        /// are separate properties and are not kept in step here.
        /// </summary>
        public dynamic LDSendOrderList { get; set; }
        public dynamic MaxPrice { get; set; }
        public dynamic MinPrice { get; set; }
        public dynamic Order_Batch_No { get; set; }
        public string order_oper_way { get; set; }
        public int price_type { get; set; }
        public int PriceDecimal { get; set; }
        public dynamic Product_Name { get; set; }
        public dynamic Product_No { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp> SendOrderList { get; set; }
        public dynamic SplitPriceType { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
        public dynamic StockName { get; set; }
        /// <summary>
        /// A long, so a large total split quantity does not overflow an int.
        /// </summary>
        public long TotalSplitOrderQty { get; set; }
        public int Dir { get; set; }
    }
}
