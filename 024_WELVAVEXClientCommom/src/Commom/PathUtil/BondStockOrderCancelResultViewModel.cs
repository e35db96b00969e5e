using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.PathUtil
{
    /// <summary>
    /// The feedback of the reverse repo screen's cancel (BondStockOrderCancelResultView): it lists
    /// the orders, hands them to the screen's cancel (OnSendOrderInfo), and marks each reply's row
    /// (by its order number, the request's StrTag; a refusal keeps the server's message) and
    /// counts it.
    /// </summary>
    public partial class BondStockOrderCancelResultViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfoRsp> newStockOrderHints = new ObservableCollection<OrderInfoRsp>();

        public BondStockOrderCancelResultViewModel()
        {
            this.TitilText = "撤单反馈";
        }

        /// <summary>The orders being cancelled, with their outcome.</summary>
        public ObservableCollection<OrderInfoRsp> NewStockOrderHints
        {
            get { return this.newStockOrderHints; }
            set { this.SetProperty(ref this.newStockOrderHints, value); }
        }

        public event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp>> OnSendOrderInfo;

        public void Instance_OnReceviedCallBack(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            var dto = (ReqBaseDTO)req;
            OrderInfoRsp row = this.NewStockOrderHints.FirstOrDefault(p => p.OrderId.ToString() == dto.StrTag);
            if (row != null)
            {
                row.ReturnFlag = dto.IsSuccess;
                row.OrderMsg = dto.IsSuccess ? "撤单请求发送成功" : dto.ErrorMessage;
                Dispatcher.BeginInvoke(() =>
                {
                    int i = this.NewStockOrderHints.IndexOf(row);
                    if (i >= 0)
                    {
                        this.NewStockOrderHints[i] = row;
                    }
                });
            }
            this.CountReply(dto.IsSuccess);
        }

        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp> arg0, int arg1, int arg2)
        {
            this.NewStockOrderHints = new ObservableCollection<OrderInfoRsp>(arg0);
            this.SuccessCount = arg1;
            this.FailCount = arg2;
            this.OnSendOrderInfo?.Invoke(arg0);
        }
    }
}
