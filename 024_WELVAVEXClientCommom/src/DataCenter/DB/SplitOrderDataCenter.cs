using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.DB
{
    /// <summary>
    /// Sends the split orders of the single order screen: the orders a split made go one after
    /// another, a random pause of IntervalTimeMin to IntervalTimeMax milliseconds between two; a
    /// split still sending is listed (GetSendingSplits) until its last order went or it is stopped
    /// (Stop: its orders not yet sent stay unsent).
    /// </summary>
    public partial class SplitOrderDataCenter
    {
        private static readonly SplitOrderDataCenter instance = new SplitOrderDataCenter();

        public static SplitOrderDataCenter GetInstance() { return instance; }

        private readonly List<SplitOrderModel> sending = new List<SplitOrderModel>();

        /// <summary>The splits whose orders are still being sent.</summary>
        public List<SplitOrderModel> GetSendingSplits()
        {
            lock (this.sending)
            {
                return new List<SplitOrderModel>(this.sending);
            }
        }

        /// <summary>Stops a split: the orders it has not sent yet are not sent.</summary>
        public void Stop(SplitOrderModel splitOrder)
        {
            lock (this.sending)
            {
                this.sending.Remove(splitOrder);
            }
        }

        private bool IsSending(SplitOrderModel splitOrder)
        {
            lock (this.sending)
            {
                return this.sending.Contains(splitOrder);
            }
        }

        /// <summary>
        /// Sends the split's orders (SendOrderList) in the background as the order screens send
        /// theirs (tdsecuL.4.138, the split's way of operation); each request carries its order's
        /// Str_Temp (StrTag), product (IntTag) and the screen's hint dialog (HintViewModel), and
        /// callback gets each one's reply (also a request that could not be sent, without a reply).
        /// </summary>
        public void AddSplitOrderInfo(SplitOrderModel splitOrder, Action<ReqBaseDTO, LDFastMessageAdapter> callback, object hintViewModel)
        {
            List<OrderInfoRsp> orders = new List<OrderInfoRsp>(splitOrder.SendOrderList);
            int min = Math.Min(splitOrder.IntervalTimeMin, splitOrder.IntervalTimeMax);
            int max = Math.Max(splitOrder.IntervalTimeMin, splitOrder.IntervalTimeMax);
            lock (this.sending)
            {
                this.sending.Add(splitOrder);
            }
            Task.Run(() =>
            {
                var random = new Random();
                for (int i = 0; i < orders.Count; i++)
                {
                    if (i > 0)
                    {
                        Thread.Sleep(random.Next(min, max + 1));
                    }
                    if (!this.IsSending(splitOrder))
                    {
                        return;
                    }
                    OrderInfoRsp order = orders[i];
                    var dto = new ReqFunctdsecuL_4_138DTO(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                    dto.order_oper_way = splitOrder.order_oper_way;
                    dto.exch_group_no = order.Exch_group_No;
                    dto.asset_acco_no = order.Asset_account_No;
                    dto.combo_code = order.ComboCode;
                    dto.exch_no = order.Exchange_no;
                    dto.stock_code = order.StockCode;
                    dto.order_dir = order.Direction;
                    dto.order_qty = order.VolumeTotalOriginal;
                    dto.order_price = order.LimitPrice;
                    dto.price_type = order.PriceType;
                    dto.order_batch_no = order.Batch_no;
                    dto.StrTag = order.Str_Temp;
                    dto.IntTag = Convert.ToInt32((object)order.Product_No);
                    dto.HintViewModel = hintViewModel;
                    RowRequests.Send(dto, callback);
                }
                this.Stop(splitOrder);
            });
        }
    }
}
