// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class StockGroupDetailModelForTrade
    {
        public StockGroupDetailModelForTrade() { }
        public StockGroupDetailModelForTrade(global::WELVAVEX.Client.DataCenter.Model.StockGroupDetailModel oo) { }
        public global::WELVAVEX.Client.DataCenter.Model.AccountInfoModel AccountInfo { get; set; }
        public string ComboCode { get; set; }
        public dynamic ComboPart { get; set; }
        public long? ComboQty { get; set; }
        public dynamic CoNo { get; set; }
        public dynamic ExchName { get; set; }
        public dynamic ExchNo { get; set; }
        public bool IsDelete { get; set; }
        public dynamic MaxPrice { get; set; }
        public int MaxQty { get; set; }
        public dynamic MinPrice { get; set; }
        public dynamic OporNo { get; set; }
        public double OrderAmt { get; set; }
        public double? OrderPrice { get; set; }
        public bool OrderPriceChangeByIn { get; set; }
        public bool OrderPriceChangeByOut { get; set; }
        public long? OrderQty { get; set; }
        public dynamic RowId { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
        public dynamic StockName { get; set; }
        public int StockType { get; set; }
        public dynamic UpdateTimes { get; set; }
        public event global::System.Action OrderAmtChanged;
    }
}
