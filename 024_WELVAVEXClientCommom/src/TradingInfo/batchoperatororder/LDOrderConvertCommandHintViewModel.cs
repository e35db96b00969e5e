using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.TradingInfo.batchoperatororder
{
    /// <summary>
    /// The feedback of the command backfill ("指令补录反馈", OrderConvertCommandHintView): it lists
    /// the rows the confirmation kept and records each as a command (tdsecuL.3.90, chosen here),
    /// each reply marking its row (a refusal keeps the server's message) and counting it.
    /// </summary>
    public partial class LDOrderConvertCommandHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();

        public LDOrderConvertCommandHintViewModel()
        {
            this.TitilText = "指令补录反馈";
        }

        /// <summary>The rows being recorded, with their outcome.</summary>
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return this.orderInfos; }
            set { this.SetProperty(ref this.orderInfos, value); }
        }

        public void ShowOrderInfoRsps(object operaRecords, int arg1, int arg2)
        {
            var rows = ((IEnumerable<OrderInfo>)operaRecords).ToList();
            this.OrderInfos = new ObservableCollection<OrderInfo>(rows);
            this.SuccessCount = arg1;
            this.FailCount = arg2;
            foreach (OrderInfo order in rows)
            {
                OrderConvertCommandViewModel.Convert(order, taken =>
                {
                    this.CountReply(taken);
                    Dispatcher.BeginInvoke(() =>
                    {
                        int i = this.OrderInfos.IndexOf(order);
                        if (i >= 0)
                        {
                            this.OrderInfos[i] = order;
                        }
                    });
                });
            }
        }

        public void ShowOrderInfoRsps(object convertOrderInfos)
        {
            this.ShowOrderInfoRsps(convertOrderInfos, 0, 0);
        }
    }
}
