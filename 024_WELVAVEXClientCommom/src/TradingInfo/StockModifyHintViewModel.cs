using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// The feedback of a screen's own modify (StockModifyHintView): it lists the orders, hands
    /// them to the screen's modify (OnSendOrderInfo), and marks each reply's row (matched by its
    /// order number, the request's StrTag) and counts it.
    /// </summary>
    public partial class StockModifyHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<ModifyOrderInfo> newStockOrderHints = new ObservableCollection<ModifyOrderInfo>();

        public StockModifyHintViewModel()
        {
            this.TitilText = "改单反馈";
        }

        /// <summary>
        /// The orders being modified, with their outcome.
        /// </summary>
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

        /// <summary>
        /// A modify's reply: taken, or the server's message when refused.
        /// </summary>
        public void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            ModifyHints.Mark(this.NewStockOrderHints, req);
            this.CountReply(req.IsSuccess);
        }
    }

    /// <summary>
    /// Marks the row of a modify's reply (by its order number, the request's StrTag).
    /// </summary>
    internal static class ModifyHints
    {
        public static void Mark(IEnumerable<ModifyOrderInfo> rows, ReqBaseDTO req)
        {
            ModifyOrderInfo row = rows.FirstOrDefault(p => p.OrderId.ToString() == req.StrTag);
            if (row != null)
            {
                row.ReturnFlag = req.IsSuccess;
                row.OrderMsg = req.IsSuccess ? "改单请求发送成功" : req.ErrorMessage;
            }
        }
    }
}
