using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.EventArgs
{
    /// <summary>
    /// The feedback of the group trade screens' cancel (StockGroupOrdeCancelHintView): it lists
    /// the orders, hands them to the screen's cancel (OnSendOrderInfo), and marks each reply's row
    /// (matched by its order number, the request's StrTag) and counts it.
    /// </summary>
    public partial class StockGroupOrdeCancelHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfoRsp> newStockOrderHints = new ObservableCollection<OrderInfoRsp>();

        public StockGroupOrdeCancelHintViewModel()
        {
            this.TitilText = "撤单反馈";
        }

        public ObservableCollection<OrderInfoRsp> NewStockOrderHints
        {
            get { return this.newStockOrderHints; }
            set { this.SetProperty(ref this.newStockOrderHints, value); }
        }

        public event Action<List<OrderInfoRsp>> OnSendOrderInfo;

        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderCancelInfoReps, int arg1, int arg2)
        {
            this.NewStockOrderHints = new ObservableCollection<OrderInfoRsp>(orderCancelInfoReps);
            this.SuccessCount = arg1;
            this.FailCount = arg2;
            this.OnSendOrderInfo?.Invoke(orderCancelInfoReps);
        }

        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderCancelInfoReps, int arg1)
        {
            this.ShowOrderInfoRsps(orderCancelInfoReps, arg1, 0);
        }

        /// <summary>
        /// A cancel's reply: taken, or the server's message when refused.
        /// </summary>
        public void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            OrderInfoRsp row = this.NewStockOrderHints.FirstOrDefault(p => p.OrderId.ToString() == req.StrTag);
            if (row != null)
            {
                row.ReturnFlag = req.IsSuccess;
                row.OrderMsg = req.IsSuccess ? "撤单请求发送成功" : req.ErrorMessage;
            }
            this.CountReply(req.IsSuccess);
        }
    }
}
