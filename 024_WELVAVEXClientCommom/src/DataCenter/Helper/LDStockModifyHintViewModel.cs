using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Helper
{
    /// <summary>
    /// The feedback of the order grids' modify (StockModifyHintView): it modifies each order given
    /// to its new price and quantity (securities tdsecuL.4.14 with the price type, futures
    /// tdfutuL.4.33, by the order's date and number, under the row's new batch) and lists them,
    /// each reply marking its row (a refusal keeps the server's message) and counting it.
    /// </summary>
    public partial class LDStockModifyHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfo> newStockOrderHints = new ObservableCollection<OrderInfo>();

        public LDStockModifyHintViewModel()
        {
            this.TitilText = "改单反馈";
        }

        /// <summary>
        /// The orders being modified, with their outcome.
        /// </summary>
        public ObservableCollection<OrderInfo> NewStockOrderHints
        {
            get { return this.newStockOrderHints; }
            set { this.SetProperty(ref this.newStockOrderHints, value); }
        }

        public void ShowOrderInfoRsps(List<OrderInfo> newOrderList, int arg1, int arg2)
        {
            this.NewStockOrderHints = new ObservableCollection<OrderInfo>(newOrderList);
            this.SuccessCount = arg1;
            this.FailCount = arg2;
            foreach (OrderInfo order in newOrderList)
            {
                this.Modify(order);
            }
        }

        public void ShowOrderInfoRsps(List<OrderInfo> newOrderInfo)
        {
            this.ShowOrderInfoRsps(newOrderInfo, 0, 0);
        }

        private void Modify(OrderInfo order)
        {
            CommonDTO common = OperatorManager.Instance.GetOperatorInfo().CommonDTO;
            double price = order.NewOrderPrice ?? order.LimitPrice;
            ReqBaseDTO dto;
            if (this.IsStock)
            {
                dto = new ReqFunctdsecuL_4_14DTO(common)
                {
                    order_date = order.Order_Date,
                    order_id = order.OrderId,
                    modi_order_price = price,
                    modi_order_qty = order.NewOrderVolume,
                    modi_price_type = order.PriceType,
                    modi_batch_no = order.Batch_no,
                };
            }
            else
            {
                dto = new ReqFunctdfutuL_4_33DTO(common)
                {
                    order_date = order.Order_Date,
                    order_id = order.OrderId,
                    modi_order_price = price,
                    modi_order_qty = order.NewOrderVolume,
                    modi_batch_no = order.Batch_no,
                };
            }
            dto.StrTag = order.OrderId.ToString();
            RowRequests.Send(dto, (req, reply) =>
            {
                order.ReturnFlag = req.IsSuccess;
                order.OrderMsg = req.IsSuccess ? "改单请求发送成功" : "改单失败" + req.ErrorInfo;
                this.CountReply(req.IsSuccess);
            });
        }
    }
}
