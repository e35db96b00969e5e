using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>A stock of a group on the group buy screen: its detail, the price and quantity to order and their amount.</summary>
    public partial class StockGroupDetailModelForTrade
    {
        public StockGroupDetailModelForTrade() { }
        /// <summary>A group buy screen's row of a group's stock (its detail record, members of the same name).</summary>
        public StockGroupDetailModelForTrade(global::WELVAVEX.Client.DataCenter.Model.StockGroupDetailModel oo)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(oo, this);
        }

        private double? orderPrice;
        private long? orderQty;

        /// <summary>The amount of the order (price × quantity), set anew, with OrderAmtChanged, when either changes.</summary>
        private void CalcOrderAmt()
        {
            OrderAmt = (orderPrice ?? 0) * (orderQty ?? 0);
            OrderAmtChanged?.Invoke();
        }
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
        public double? OrderPrice
        {
            get { return orderPrice; }
            set
            {
                orderPrice = value;
                CalcOrderAmt();
            }
        }
        public bool OrderPriceChangeByIn { get; set; }
        public bool OrderPriceChangeByOut { get; set; }
        public long? OrderQty
        {
            get { return orderQty; }
            set
            {
                orderQty = value;
                CalcOrderAmt();
            }
        }
        public dynamic RowId { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
        public dynamic StockName { get; set; }
        public int StockType { get; set; }
        public dynamic UpdateTimes { get; set; }
        public event global::System.Action OrderAmtChanged;
    }
}
