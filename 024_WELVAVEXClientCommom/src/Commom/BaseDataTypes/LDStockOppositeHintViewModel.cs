using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.BaseDataTypes
{
    /// <summary>
    /// The feedback of the order grids' reversal (StockOppositeHintView): it sends each reverse
    /// order (OrderInfo.DoOrder) and lists them, each reply setting its row's number or message
    /// and counting it.
    /// </summary>
    public partial class LDStockOppositeHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfo> newStockOrderHints = new ObservableCollection<OrderInfo>();

        public LDStockOppositeHintViewModel()
        {
            this.TitilText = "订单反向反馈";
        }

        public ObservableCollection<OrderInfo> NewStockOrderHints
        {
            get { return this.newStockOrderHints; }
            set { this.SetProperty(ref this.newStockOrderHints, value); }
        }

        public void ShowOrderInfoRsps(List<OrderInfo> conditionOrderInfo, int arg1, int arg2, object stock_Opposite)
        {
            if (object.Equals(stock_Opposite, (object)OrderWay.Stock_OppositeStrike))
            {
                this.TitilText = "成交反向反馈";
            }
            this.NewStockOrderHints = new ObservableCollection<OrderInfo>(conditionOrderInfo);
            this.SuccessCount = arg1;
            this.FailCount = arg2;
            foreach (OrderInfo order in conditionOrderInfo)
            {
                order.DoOrder((ok, row) => this.CountReply(ok));
            }
        }
    }
}
