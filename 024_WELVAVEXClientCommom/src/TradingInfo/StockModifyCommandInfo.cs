using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// A command as the modify dialogs edit it: a copy of the command whose new price, volume,
    /// dates and times start at the command's own. A new price set while IsChangeOthers is on is
    /// handed to the dialog's changeOthersPrice, which carries it over to the linked rows (and
    /// turns IsChangeOthers off on each row it writes, so that the change does not come back).
    /// </summary>
    public partial class StockModifyCommandInfo : StockCommandInfoRsp
    {
        private readonly Action<StockModifyCommandInfo> changeOthersPrice;

        private double newLimitPrice;

        public StockModifyCommandInfo(StockCommandInfo stockOrder, Action<StockModifyCommandInfo> changeOthersPrice)
            : base(stockOrder)
        {
            this.changeOthersPrice = changeOthersPrice;
            newLimitPrice = stockOrder.Limit_price;
            NewCommandVolume = stockOrder.Command_qty;
            NewBeginDate = stockOrder.Command_begin_date;
            NewBeginTime = stockOrder.Command_begin_time;
            NewEndDate = stockOrder.Command_end_date;
            NewEndTime = stockOrder.Command_end_time;
        }

        public new double NewLimitPrice
        {
            get
            {
                return newLimitPrice;
            }
            set
            {
                if (newLimitPrice == value)
                {
                    return;
                }
                newLimitPrice = value;
                OnPropertyChanged("NewLimitPrice");
                if (IsChangeOthers && changeOthersPrice != null)
                {
                    changeOthersPrice(this);
                }
            }
        }

        public double NewCommandVolume { get; set; }
        public int ValueChangeUnit { get; set; }
    }
}
