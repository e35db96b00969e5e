// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class NewPendOrderInfo
    {
        public dynamic AssetAccoName { get; set; }
        public dynamic AssetAccoNo { get; set; }
        public dynamic ComboCode { get; set; }
        public dynamic CommBatchNo { get; set; }
        public dynamic CommId { get; set; }
        public dynamic ExchGroupName { get; set; }
        public dynamic ExchGroupNo { get; set; }
        public int ExchNo { get; set; }
        public dynamic ExecPriceType { get; set; }
        public dynamic OrderBatchNo { get; set; }
        public dynamic OrderDir { get; set; }
        public string OrderMsg { get; set; }
        public dynamic OrderOperWay { get; set; }
        public double OrderPrice { get; set; }
        public double OrderQty { get; set; }
        public double CancelQty { get; set; }
        public string PendOrderStatus { get; set; }
        public string ExeOrderStatus { get; set; }
        public dynamic PriceOffset { get; set; }
        public int PriceType { get; set; }
        public dynamic ProductName { get; set; }
        public dynamic ProductNo { get; set; }
        public dynamic RowId { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockName { get; set; }
        public void AddLog() { }
        public void DoPendOrder(global::System.Action<bool, object> afterOrder) { }
    }
}
