/*
 * ShowOrderInfoRsps seeds the success and fail counts, puts the list on screen, then sends every
 * order in turn. Stock orders go through their own DoOrder. Futures orders are built into a
 * request by SendFutures. Each reply sets its row's flag or message and is passed to CountReply
 * with its outcome. IsStock comes from the base class and must be set before the call, because it
 * picks the path for every order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Helper
{
    /// <summary>
    /// The feedback of a resend of the unfilled part (StockAdditionalHintView): it sends each
    /// order given (securities OrderInfo.DoOrder; futures tdfutuL.4.11) and lists them, each reply
    /// setting its row's number or message and counting it.
    /// </summary>
    public partial class LDStockAdditionalHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfo> newStockOrderHints = new ObservableCollection<OrderInfo>();

        public LDStockAdditionalHintViewModel()
        {
            this.TitilText = "补单反馈";
        }

        /// <summary>
        /// The orders being sent, with their outcome.
        /// </summary>
        public ObservableCollection<OrderInfo> NewStockOrderHints
        {
            get { return this.newStockOrderHints; }
            set { this.SetProperty(ref this.newStockOrderHints, value); }
        }

        /// <param name="arg4">true: the strategies' manual intervention (its title).</param>
        public void ShowOrderInfoRsps(List<OrderInfo> newOrderList, int arg1, int arg2, bool arg3, bool arg4)
        {
            // arg4 only swaps the title; otherwise the constructor's 补单反馈 stays.
            if (arg4)
            {
                this.TitilText = "人工干预反馈";
            }
            // The rows are shown before any send, so each reply updates a row already listed.
            this.NewStockOrderHints = new ObservableCollection<OrderInfo>(newOrderList);
            // The counts start from the caller's values (0 and 0 from the one-list overload)
            // before any reply is counted.
            this.SuccessCount = arg1;
            this.FailCount = arg2;
            foreach (OrderInfo order in newOrderList)
            {
                if (this.IsStock)
                {
                    // Only DoOrder's success flag is used here; the returned row is ignored.
                    order.DoOrder((ok, row) => this.CountReply(ok));
                }
                else
                {
                    this.SendFutures(order);
                }
            }
        }

        public void ShowOrderInfoRsps(List<OrderInfo> tempGroup)
        {
            this.ShowOrderInfoRsps(tempGroup, 0, 0, false, false);
        }

        private void SendFutures(OrderInfo order)
        {
            // The request takes the current operator's common header, and each order field is then
            // copied across one to one.
            var dto = new ReqFunctdfutuL_4_11DTO(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
            dto.comm_id = order.Command_id;
            dto.order_oper_way = order.Order_oper_way;
            dto.exch_group_no = order.Exch_group_No;
            dto.asset_acco_no = order.Asset_account_No;
            dto.exch_no = order.Exchange_no;
            dto.contrc_code = order.StockCode;
            dto.contrc_name = order.StockName;
            dto.order_dir = order.Direction;
            dto.contrc_dir = order.ContrcDir;
            dto.hedge_type = order.HedgeType;
            dto.order_qty = order.VolumeTotalOriginal;
            dto.order_price = order.LimitPrice;
            dto.order_batch_no = order.Batch_no;
            RowRequests.Send(dto, (req, reply) =>
            {
                order.ReturnFlag = req.IsSuccess;
                if (req.IsSuccess)
                {
                    // On success the server's order_id, read through its mapped tag, becomes the
                    // row's number.
                    order.OrderId = (ulong)reply.GetInt64(MessageMapping.TagOf("order_id"));
                    order.OrderMsg = "订单下达成功";
                }
                else
                {
                    // ErrorInfo is appended straight after the fixed failure text, with no
                    // separator.
                    order.OrderMsg = "订单下达失败" + req.ErrorInfo;
                }
                // The reply is counted whether it succeeded or failed.
                this.CountReply(req.IsSuccess);
            });
        }
    }
}
