using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// An order as the modify dialogs edit it: its new price starts at the order's limit price. A
    /// new price set while IsChangeOthers is on is handed to the dialog's changeOthersPrice, which
    /// carries it over to the linked rows (turning IsChangeOthers off on each row it writes).
    /// </summary>
    public partial class ModifyOrderInfo : global::WELVAVEX.Client.TradingInfo.OrderInfoRsp
    {
        private readonly Action<ModifyOrderInfo> changeOthersPrice;

        private double? newOrderPrice;

        public ModifyOrderInfo(global::WELVAVEX.Client.TradingInfo.OrderInfoRsp arg0, Action<ModifyOrderInfo> arg1)
            : base(arg0)
        {
            changeOthersPrice = arg1;
            newOrderPrice = arg0 == null ? (double?)null : arg0.LimitPrice;
        }

        public double? NewOrderPrice
        {
            get
            {
                return newOrderPrice;
            }
            set
            {
                if (newOrderPrice == value)
                {
                    return;
                }
                newOrderPrice = value;
                OnPropertyChanged("NewOrderPrice");
                if (IsChangeOthers && changeOthersPrice != null)
                {
                    changeOthersPrice(this);
                }
            }
        }

        public dynamic Asset_account_No { get; set; }
        public dynamic Batch_no { get; set; }
        public dynamic Exch_group_No { get; set; }
        public int Exchange_no { get; set; }
        public bool IsChangeOthers { get; set; }
        public dynamic MinUnit { get; set; }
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
