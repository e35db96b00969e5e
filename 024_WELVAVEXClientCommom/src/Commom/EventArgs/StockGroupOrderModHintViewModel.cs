using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.EventArgs
{
    /// <summary>
    /// The feedback of the group trade screens' modify (StockModifyHintView): it lists the orders,
    /// hands them to the screen's modify (OnSendOrderInfo), and marks each reply's row (matched by
    /// its order number, the request's StrTag) and counts it.
    /// </summary>
    public partial class StockGroupOrderModHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<ModifyOrderInfo> newStockOrderHints = new ObservableCollection<ModifyOrderInfo>();

        public StockGroupOrderModHintViewModel()
        {
            this.TitilText = "改单反馈";
        }

        public ObservableCollection<ModifyOrderInfo> NewStockOrderHints
        {
            get { return this.newStockOrderHints; }
            set { this.SetProperty(ref this.newStockOrderHints, value); }
        }

        public event Action<List<ModifyOrderInfo>> OnSendOrderInfo;

        public void ShowOrderInfoRsps(List<ModifyOrderInfo> orderInfos, int arg1, int arg2)
        {
            this.NewStockOrderHints = new ObservableCollection<ModifyOrderInfo>(orderInfos);
            this.SuccessCount = arg1;
            this.FailCount = arg2;
            this.OnSendOrderInfo?.Invoke(orderInfos);
        }

        public void ShowOrderInfoRsps(List<ModifyOrderInfo> newOrderInfo, int arg1)
        {
            this.ShowOrderInfoRsps(newOrderInfo, arg1, 0);
        }

        /// <summary>
        /// A modify's reply: taken, or the server's message when refused.
        /// </summary>
        public void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            ModifyHints.Mark(this.NewStockOrderHints, req);
            this.CountReply(req.IsSuccess);
        }
    }
}
