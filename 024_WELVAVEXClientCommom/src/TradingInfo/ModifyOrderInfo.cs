// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class ModifyOrderInfo : global::WELVAVEX.Client.TradingInfo.OrderInfoRsp
    {
        public ModifyOrderInfo(global::WELVAVEX.Client.TradingInfo.OrderInfoRsp arg0, object arg1) : base(arg0) { }
        public dynamic Asset_account_No { get; set; }
        public dynamic Batch_no { get; set; }
        public dynamic Exch_group_No { get; set; }
        public int Exchange_no { get; set; }
        public bool IsChangeOthers { get; set; }
        public bool IsSelected { get; set; }
        public dynamic MinUnit { get; set; }
        public dynamic NewOrderPrice { get; set; }
        public double? NewOrderVolume { get; set; }
        public dynamic OperatorID { get; set; }
        public dynamic Order_Date { get; set; }
        public string OrderMsg { get; set; }
        public int Precision { get; set; }
        public dynamic PriceType { get; set; }
        public dynamic Product_No { get; set; }
        public dynamic ReturnFlag { get; set; }
        public double Step_price { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockType { get; set; }
        public int VolumeTraded { get; set; }
        public dynamic GetAccount() { return default; }
    }
}
