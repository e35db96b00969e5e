using System;
using System.Collections.Generic;
using System.Linq;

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

        public bool IsChangeOthers { get; set; }
        public double? NewOrderVolume { get; set; }

        /// <summary>
        /// The order's account as the securities desk keeps it (product, exchange group, asset
        /// account), for the modify dialogs' available checks; one with only those numbers when
        /// none is kept.
        /// </summary>
        public global::WELVAVEX.Client.DataCenter.AccountModel GetAccount()
        {
            var account = global::WELVAVEX.Client.DataCenter.AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts()
                .FirstOrDefault(a => a.Product_No == Product_No && a.Exch_group_No == Exch_group_No && a.AssetAccoNo == Asset_account_No);
            return account ?? new global::WELVAVEX.Client.DataCenter.AccountModel { Product_No = Product_No, Exch_group_No = Exch_group_No, AssetAccoNo = Asset_account_No };
        }
    }
}
