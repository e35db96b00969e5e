using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.EventArgs
{
    /// <summary>
    /// The cancel of the margin repayment orders of the command execution screen
    /// (DirectRepaymentVoucherOrderCancelView, as the margin order screens' own cancel): the orders
    /// given; the first OK cancels each by its date and number (tdsecuL.4.131), marks each reply's
    /// row (a refusal keeps the server's message) and counts it; the second OK closes.
    /// </summary>
    public partial class DirectRepaymentVoucherCommandExeOrderCancelViewModel : BaseOrderHintViewModel
    {
        private string headerText = "撤单二次确认框";
        private string orderName = "订单金额";
        private bool haveOrdered;
        private int totalCount;
        private string confirmButtonText = "撤单";
        private ObservableCollection<MultiRzrqOrderModel> orderList = new ObservableCollection<MultiRzrqOrderModel>();

        public string HeaderText
        {
            get { return this.headerText; }
            set { this.SetProperty(ref this.headerText, value); }
        }

        /// <summary>The orders' size: an amount, or a quantity for stock repayments (direction 15).</summary>
        public string OrderName
        {
            get { return this.orderName; }
            set { this.SetProperty(ref this.orderName, value); }
        }

        /// <summary>Whether the cancels went (the view then shows the counts).</summary>
        public bool HaveOrdered
        {
            get { return this.haveOrdered; }
            set { this.SetProperty(ref this.haveOrdered, value); }
        }

        public int TotalCount
        {
            get { return this.totalCount; }
            set { this.SetProperty(ref this.totalCount, value); }
        }

        public string ConfirmButtonText
        {
            get { return this.confirmButtonText; }
            set { this.SetProperty(ref this.confirmButtonText, value); }
        }

        public ObservableCollection<MultiRzrqOrderModel> OrderList
        {
            get { return this.orderList; }
            set { this.SetProperty(ref this.orderList, value); }
        }

        public void ShowOrderInfoRsps(List<MultiRzrqOrderModel> orderCancelModels)
        {
            this.TotalCount += orderCancelModels.Count;
            this.OrderList = new ObservableCollection<MultiRzrqOrderModel>(orderCancelModels);
            if (orderCancelModels.Count > 0 && orderCancelModels[0].Order_dir == 15)
            {
                this.OrderName = "订单数量";
            }
        }

        protected override void DoConfirm()
        {
            if (this.HaveOrdered)
            {
                this.Close(true);
                return;
            }
            this.HeaderText = "撤单反馈";
            this.ConfirmButtonText = "确定";
            this.HaveOrdered = true;
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            foreach (MultiRzrqOrderModel order in this.OrderList.ToList())
            {
                order.OrderMsg = "撤单中。。。";
                var req = new ReqFunctdsecuL_4_131DTO(oper.CommonDTO);
                req.order_date = order.Order_Date;
                req.order_id = order.Order_Id;
                req.StrTag = order.Order_Id.ToString();
                RowRequests.Send(oper, req, (sent, reply) =>
                {
                    order.ReturnFlag = sent.IsSuccess;
                    order.OrderMsg = sent.IsSuccess ? "撤单成功" : sent.ErrorInfo;
                    this.ShowOutcome(order);
                    this.CountReply(sent.IsSuccess);
                });
            }
        }

        /// <summary>Shows a row's new outcome (the row's message doesn't notify): its place in the list is set anew.</summary>
        private void ShowOutcome(MultiRzrqOrderModel order)
        {
            Dispatcher.BeginInvoke(() =>
            {
                int i = this.OrderList.IndexOf(order);
                if (i >= 0)
                {
                    this.OrderList[i] = order;
                }
            });
        }
    }
}
