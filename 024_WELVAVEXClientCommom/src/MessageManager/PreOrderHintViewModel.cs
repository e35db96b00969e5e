using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// The feedback of a pre-order send (PreOrderHintView): it lists the pre-orders, hands the
    /// confirmed requests to the screen's send (securities OnSendOrderInfo, futures
    /// OnFutuSendOrderInfo), and marks each reply's row (matched by SendId, the request's StrTag)
    /// and counts it.
    /// </summary>
    public partial class PreOrderHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<PreOrderInfo> preOrderHints = new ObservableCollection<PreOrderInfo>();

        /// <summary>
        /// The pre-orders of the send, with their outcome.
        /// </summary>
        public ObservableCollection<PreOrderInfo> PreOrderHints
        {
            get { return this.preOrderHints; }
            set { this.SetProperty(ref this.preOrderHints, value); }
        }

        public event Action<List<ReqFunctdfutuL_4_47DTO>> OnFutuSendOrderInfo;
        public event Action<List<ReqFunctdsecuL_4_42DTO>> OnSendOrderInfo;

        /// <summary>
        /// The futures pre-orders (DlgPreOrderConfirmViewModel's requests).
        /// </summary>
        public void ShowOrderInfoRsps(List<PreOrderInfo> preOrderConfirmInfos, List<ReqFunctdfutuL_4_47DTO> preOrderList)
        {
            this.Show(preOrderConfirmInfos);
            this.OnFutuSendOrderInfo?.Invoke(preOrderList);
        }

        /// <summary>
        /// The securities pre-orders (PreOrderConfirmDlgViewModel's requests).
        /// </summary>
        public void ShowOrderInfoRsps(List<PreOrderInfo> preOrderConfirmInfos, List<ReqFunctdsecuL_4_42DTO> preOrderList)
        {
            this.Show(preOrderConfirmInfos);
            this.OnSendOrderInfo?.Invoke(preOrderList);
        }

        /// <summary>
        /// A pre-order's reply: taken, or the server's message when refused.
        /// </summary>
        public void Instance_OnReceviedCallBack(object req, LDFastMessageAdapter unpacker)
        {
            var request = (ReqBaseDTO)req;
            PreOrderInfo row = this.PreOrderHints.FirstOrDefault(p => p.SendId.ToString() == request.StrTag);
            if (row != null)
            {
                row.OrderMsg = request.IsSuccess ? "条件单下达成功" : request.ErrorMessage;
            }
            this.CountReply(request.IsSuccess);
        }

        private void Show(List<PreOrderInfo> preOrderConfirmInfos)
        {
            this.PreOrderHints = new ObservableCollection<PreOrderInfo>(preOrderConfirmInfos);
            this.SuccessCount = 0;
            this.FailCount = 0;
        }
    }
}
