// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class OrderInfoRsp : global::WELVAVEX.Client.DataCenter.OrderInfo
    {
        public OrderInfoRsp(object arg0) : base(arg0) { }
        public OrderInfoRsp() : base(null) { }
        public string Asset_Account_Name { get; set; }
        public int Asset_account_No { get; set; }
        public int Batch_no { get; set; }
        public string ComboCode { get; set; }
        public dynamic ComboPart { get; set; }
        public int ComboPosiId { get; set; }
        public dynamic comm_operator { get; set; }
        public int Command_Batch_no { get; set; }
        public long Command_id { get; set; }
        public dynamic CoNo { get; set; }
        public int ContrcDir { get; set; }
        public string Exch_Group_Name { get; set; }
        public int Exch_group_No { get; set; }
        public dynamic Exchange_name { get; set; }
        public int Exchange_no { get; set; }
        public double Execution_amt { get; set; }
        public string Execution_amt_str { get; set; }
        public bool HasError { get; set; }
        public int HedgeType { get; set; }
        public dynamic ImpawnCode { get; set; }
        public dynamic ImpawnCodeNo { get; set; }
        public string InsertTime { get; set; }
        public dynamic LimitPriceStr { get; set; }
        public double MaxPrice { get; set; }
        public double MinPrice { get; set; }
        public int MinUnit { get; set; }
        public bool NeedSend { get; set; }
        public dynamic Operator_no { get; set; }
        public int OperatorID { get; set; }
        public double Order_amt { get; set; }
        public dynamic Order_Date { get; set; }
        public ulong OrderId { get; set; }
        public string OrderMsg { get; set; }
        public string OrderStatus { get; set; }
        public int Precision { get; set; }
        public int PriceType { get; set; }
        public string Product_Name { get; set; }
        public dynamic Product_No { get; set; }
        public string Remark { get; set; }
        public bool ReturnFlag { get; set; }
        public int SendID { get; set; }
        public dynamic SplitPriceType { get; set; }
        public object StockAccount { get; set; }
        public string StockCode { get; set; }
        public int StockCodeNo { get; set; }
        public string StockName { get; set; }
        public string Str_Temp { get; set; }
        public long VolumeTotalOriginal { get; set; }
    }
}
