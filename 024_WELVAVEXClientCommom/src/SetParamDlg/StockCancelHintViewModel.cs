using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The feedback of a cancel (StockCancelHintView): it lists the orders, hands them to the
    /// screen's cancel (OnSendOrderInfo), and marks each reply's row (matched by its order number,
    /// the request's StrTag) and counts it.
    /// </summary>
    public partial class StockCancelHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfoRsp> newStockOrderHints = new ObservableCollection<OrderInfoRsp>();

        /// <summary>
        /// The orders being cancelled, with their outcome.
        /// </summary>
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

        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderCancelInfoReps)
        {
            this.ShowOrderInfoRsps(orderCancelInfoReps, 0, 0);
        }

        /// <summary>
        /// As the first, from arg1 successes and no failures (arg2 names the screen's messages).
        /// </summary>
        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderCancelInfoReps, int arg1, global::WELVAVEX.Client.Commom.Util.MessageType arg2)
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
