using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    /// <summary>
    /// The feedback of the futures pre-order grids' cancel (DlgPreFutuOrderHintView): it lists the
    /// pre-orders and cancels each by its id (tdfutuL.4.48), marks each reply's row (a refusal keeps
    /// the server's message) and counts it; once all are answered, the pre-orders are read anew
    /// (PreFutuOrderDC), so the grids show the cancelled ones gone.
    /// </summary>
    public partial class DlgPreFutuOrderHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<PreFutuOrderInfo> preOrderInfos = new ObservableCollection<PreFutuOrderInfo>();

        /// <summary>The dialog's title, as the caller sets it.</summary>
        public string Header
        {
            get { return this.TitilText; }
            set { this.TitilText = value; }
        }

        public ObservableCollection<PreFutuOrderInfo> PreOrderInfos
        {
            get { return this.preOrderInfos; }
            set { this.SetProperty(ref this.preOrderInfos, value); }
        }

        public void ShowOrderMonitorInfoRsps(List<PreFutuOrderInfo> arg0, int count)
        {
            this.PreOrderInfos = new ObservableCollection<PreFutuOrderInfo>(arg0);
            this.SuccessCount = 0;
            this.FailCount = 0;
            int waiting = arg0.Count;
            foreach (PreFutuOrderInfo info in arg0)
            {
                var dto = new ReqFunctdfutuL_4_48DTO(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                dto.pre_order_id = info.PreOrderId;
                dto.StrTag = info.PreOrderId.ToString();
                RowRequests.Send(dto, (req, reply) =>
                {
                    info.OrderMsg = req.IsSuccess ? "条件单取消成功" : "条件单取消失败" + req.ErrorInfo;
                    this.ShowOutcome(info);
                    this.CountReply(req.IsSuccess);
                    if (System.Threading.Interlocked.Decrement(ref waiting) == 0)
                    {
                        // Off the reply thread: the reload waits for its own reply.
                        System.Threading.Tasks.Task.Run(() => PreFutuOrderDC.Ins.Refresh());
                    }
                });
            }
        }

        /// <summary>Shows a row's new outcome (the row's message doesn't notify): its place in the list is set anew.</summary>
        private void ShowOutcome(PreFutuOrderInfo info)
        {
            Dispatcher.BeginInvoke(() =>
            {
                int i = this.PreOrderInfos.IndexOf(info);
                if (i >= 0)
                {
                    this.PreOrderInfos[i] = info;
                }
            });
        }
    }
}
