using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// The command backfill ("指令补录") dialog (OrderConvertCommandView): the orders or strategies
    /// to record as commands, ticked when the caller lets the operator choose (ShowMultSelecte);
    /// OK closes it with true, Cancel with false, and GetSumOrderInfos gives the ticked rows. The T0
    /// order grid sends them through the same dialog (SendOrder: each row as tdsecuL.3.90, chosen
    /// here) and shows it again as the feedback, without Cancel, each reply marking its row.
    /// </summary>
    public partial class OrderConvertCommandViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfo> orderInfos = new ObservableCollection<OrderInfo>();
        private bool showCancel = true;

        public OrderConvertCommandViewModel()
        {
            this.TitilText = "指令补录";
        }

        /// <summary>The dialog's title, as the caller sets it.</summary>
        public string Header
        {
            get { return this.TitilText; }
            set { this.TitilText = value; }
        }

        /// <summary>The rows can be ticked off (only the ticked ones are recorded).</summary>
        public bool ShowMultSelecte { get; set; }

        /// <summary>The rows, with their outcome once sent.</summary>
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return this.orderInfos; }
            set { this.SetProperty(ref this.orderInfos, value); }
        }

        /// <summary>Cancel is shown on the confirmation, not on the feedback.</summary>
        public bool ShowCancel
        {
            get { return this.showCancel; }
            set { this.SetProperty(ref this.showCancel, value); }
        }

        /// <summary>The rows to record: the ticked ones, or all when the rows can't be ticked.</summary>
        public List<OrderInfo> GetSumOrderInfos()
        {
            return this.OrderInfos.Where(p => !this.ShowMultSelecte || p.IsSelected).ToList();
        }

        /// <summary>Records each row as a command, marking and counting each reply.</summary>
        public void SendOrder(List<OrderInfo> sendList, object orderConvert)
        {
            this.SuccessCount = 0;
            this.FailCount = 0;
            foreach (OrderInfo order in sendList)
            {
                Convert(order, taken =>
                {
                    this.CountReply(taken);
                    this.ShowOutcome(order);
                });
            }
        }

        public void ShowOrderInfoRsps(List<OrderInfo> sendList, int arg1, int arg2, global::System.Windows.Visibility visible)
        {
            this.ShowOrderInfoRsps(sendList, arg1, arg2, visible, false);
        }

        public void ShowOrderInfoRsps(List<OrderInfo> operateList, int arg1, int arg2, global::System.Windows.Visibility visible, bool arg4)
        {
            this.ShowCancel = visible == global::System.Windows.Visibility.Visible;
            this.Show(operateList, arg1, arg2);
        }

        public void ShowOrderInfoRsps(List<OrderInfo> batchOperatorAward)
        {
            this.Show(batchOperatorAward, 0, 0);
        }

        private void Show(List<OrderInfo> rows, int success, int fail)
        {
            foreach (OrderInfo order in rows)
            {
                order.IsSelected = true;
            }
            this.OrderInfos = new ObservableCollection<OrderInfo>(rows);
            this.SuccessCount = success;
            this.FailCount = fail;
        }

        private void ShowOutcome(OrderInfo order)
        {
            Dispatcher.BeginInvoke(() =>
            {
                int i = this.OrderInfos.IndexOf(order);
                if (i >= 0)
                {
                    this.OrderInfos[i] = order;
                }
            });
        }

        /// <summary>
        /// Records one order or strategy row as a command (tdsecuL.3.90, chosen here): its account,
        /// code, direction, quantity, price and amount, with the order's date and number or the
        /// strategy's number. The reply's command number goes on the row (Command_id); a refusal
        /// keeps the server's message. done gets whether it was taken.
        /// </summary>
        internal static void Convert(OrderInfo order, Action<bool> done)
        {
            var dto = new ReqFunctdsecuL_3_90DTO(OperatorManager.Instance.GetOperatorInfo().CommonDTO)
            {
                order_date = order.Order_Date,
                order_id = order.OrderId,
                strategy_id = order.Strategy_id,
                batch_no = order.Batch_no,
                pd_no = order.Product_No,
                asset_acco_no = order.Asset_account_No,
                exch_group_no = order.Exch_group_No,
                exch_no = order.Exchange_no,
                stock_code = order.StockCode,
                comm_dir = order.Direction,
                comm_qty = order.VolumeTotalOriginal,
                comm_limit_price = order.LimitPrice,
                comm_amt = order.Order_amt == null ? 0 : (double)global::System.Convert.ToDouble(order.Order_amt),
            };
            dto.StrTag = order.OrderId != 0 ? order.OrderId.ToString() : order.Strategy_id.ToString();
            RowRequests.Send(dto, (req, reply) =>
            {
                order.ReturnFlag = req.IsSuccess;
                if (req.IsSuccess && reply != null)
                {
                    order.Command_id = (ulong)reply.GetInt64(MessageMapping.TagOf("comm_id"));
                }
                order.OrderMsg = req.IsSuccess ? "指令补录成功" : "指令补录失败" + req.ErrorInfo;
                done(req.IsSuccess);
            });
        }
    }
}
