using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Resources;
using WELVAVEX.Client.Commom.SendOrder;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Data
{
    /// <summary>
    /// Executes the pending orders (PendOrderDC) and keeps their execution state, one
    /// NewPendOrderInfo per external number, as the switch execution screen sums them per command
    /// and the pend-order grid merges them into its rows. While a grid of an operation way runs
    /// (Start … Stop, counted per way), the waiting pending orders of that way whose order was not
    /// sent yet are executed: the order goes as a command order (tdsecuL.4.11) carrying the external
    /// number. Resending (AgainSendPendOrder) sends a waiting one again; cancelling
    /// (CancelPendOrder) ends a waiting one. Each outcome is kept on the server (tdsecuL.4.17), then
    /// in PendOrderDC and here, and the grids hear of it (PendOrderInfoExecInfoEventArgs).
    /// The sends run off the caller's thread.
    /// </summary>
    public partial class ExecPendOrder
    {
        // pend_order_status (FunctdsecuL_4_111Model)
        public const string Waiting = "1";
        public const string Cancelled = "2";
        public const string Executed = "3";

        // order_status, the sending of the pending order's order
        public const string NotSent = "1";
        public const string Refused = "2";
        public const string Sent = "3";

        private readonly Dictionary<ulong, NewPendOrderInfo> infos = new Dictionary<ulong, NewPendOrderInfo>();
        private readonly Dictionary<string, int> runningWays = new Dictionary<string, int>();
        private readonly HashSet<ulong> sending = new HashSet<ulong>();
        private long lastExternalNo;

        public static ExecPendOrder Ins { get; set; } = new ExecPendOrder();

        /// <summary>The execution state of every pending order kept.</summary>
        public List<NewPendOrderInfo> GetAllPendOrderInfos()
        {
            lock (infos)
            {
                return infos.Values.ToList();
            }
        }

        /// <summary>The execution state of the pending order with this external number, or null.</summary>
        public NewPendOrderInfo GetPendOrderInfo(ulong externalNo)
        {
            lock (infos)
            {
                NewPendOrderInfo info;
                return infos.TryGetValue(externalNo, out info) ? info : null;
            }
        }

        /// <summary>A grid of these operation ways runs: their waiting pending orders are executed.</summary>
        public void Start(string[] operWayList)
        {
            lock (runningWays)
            {
                foreach (string way in operWayList ?? new string[0])
                {
                    int count;
                    runningWays.TryGetValue(way, out count);
                    runningWays[way] = count + 1;
                }
            }
            ExecuteWaiting(PendOrderDC.Ins.AllData());
        }

        public void Stop(string[] operWayList)
        {
            lock (runningWays)
            {
                foreach (string way in operWayList ?? new string[0])
                {
                    int count;
                    if (runningWays.TryGetValue(way, out count))
                    {
                        if (count > 1)
                        {
                            runningWays[way] = count - 1;
                        }
                        else
                        {
                            runningWays.Remove(way);
                        }
                    }
                }
            }
        }

        public void CancelPendOrder(ulong externalNo)
        {
            PendOrderData data = PendOrderDC.Ins.FastFindFirst(externalNo);
            if (data == null || data.PendOrderStatus != Waiting || data.FunctdsecuL_4_111Model == null)
            {
                return;
            }
            FunctdsecuL_4_111Model row = data.FunctdsecuL_4_111Model;
            Task.Run(() => Save(row, Cancelled, row.order_status, row.order_id, row.order_qty, "待执行订单已撤销", "待执行订单撤销失败"));
        }

        public void CancelPendOrder(string[] operWayList)
        {
            foreach (PendOrderData data in OfWays(operWayList))
            {
                CancelPendOrder(data.ExternalNo);
            }
        }

        public void AgainSendPendOrder(ulong externalNo)
        {
            PendOrderData data = PendOrderDC.Ins.FastFindFirst(externalNo);
            if (data != null && data.PendOrderStatus == Waiting && data.FunctdsecuL_4_111Model != null)
            {
                Execute(data.FunctdsecuL_4_111Model);
            }
        }

        public void AgainSendPendOrder(string[] operWayList)
        {
            foreach (PendOrderData data in OfWays(operWayList))
            {
                AgainSendPendOrder(data.ExternalNo);
            }
        }

        /// <summary>A new external number for a pending order this client sends (it fits the order's int tag).</summary>
        internal ulong NewExternalNo()
        {
            lock (infos)
            {
                long seed = (long)DateTime.Now.TimeOfDay.TotalMilliseconds * 10;
                lastExternalNo = Math.Max(lastExternalNo + 1, seed);
                return (ulong)lastExternalNo;
            }
        }

        /// <summary>
        /// Takes the pending orders the server keeps (a load, PendOrderLoads): their execution
        /// state, and the execution of the new waiting ones of a running way.
        /// </summary>
        internal void Receive(IEnumerable<PendOrderData> datas)
        {
            List<PendOrderData> list = datas.Where(d => d.FunctdsecuL_4_111Model != null).ToList();
            lock (infos)
            {
                foreach (PendOrderData data in list)
                {
                    NewPendOrderInfo info;
                    if (!infos.TryGetValue(data.ExternalNo, out info))
                    {
                        info = new NewPendOrderInfo();
                        infos[data.ExternalNo] = info;
                    }
                    info.Take(data.FunctdsecuL_4_111Model);
                }
            }
            ExecuteWaiting(list);
        }

        /// <summary>A pending order this client has just sent (NewPendOrderInfo.DoPendOrder), as the server keeps it.</summary>
        internal void Keep(NewPendOrderInfo info, FunctdsecuL_4_111Model row)
        {
            lock (infos)
            {
                infos[row.external_no] = info;
            }
            PendOrderData data = new PendOrderData(row);
            PendOrderDC.Ins.Update(data);
            ExecuteWaiting(new[] { data });
        }

        private List<PendOrderData> OfWays(string[] operWayList)
        {
            return PendOrderDC.Ins.FindAll(d => operWayList != null && operWayList.Contains(d.OrderOperWay));
        }

        private void ExecuteWaiting(IEnumerable<PendOrderData> datas)
        {
            foreach (PendOrderData data in datas)
            {
                FunctdsecuL_4_111Model row = data.FunctdsecuL_4_111Model;
                if (row == null || data.PendOrderStatus != Waiting || row.order_status != NotSent)
                {
                    continue;
                }
                bool running;
                lock (runningWays)
                {
                    running = data.OrderOperWay != null && runningWays.ContainsKey(data.OrderOperWay);
                }
                if (running)
                {
                    Execute(row);
                }
            }
        }

        /// <summary>Sends the pending order's order, then keeps the outcome; once at a time per pending order.</summary>
        private void Execute(FunctdsecuL_4_111Model row)
        {
            lock (sending)
            {
                if (!sending.Add(row.external_no))
                {
                    return;
                }
            }
            Task.Run(() =>
            {
                try
                {
                    Operator opr = OperatorManager.Instance.GetOperatorInfo();
                    var dto = new ReqFunctdsecuL_4_11DTO(opr.CommonDTO)
                    {
                        external_no = (int)row.external_no,
                        comm_id = row.comm_id,
                        comm_opor = opr.CommonDTO.operator_no,
                        asset_acco_no = row.asset_acco_no,
                        exch_group_no = row.exch_group_no,
                        exch_no = row.exch_no,
                        stock_code = row.stock_code,
                        order_dir = row.order_dir,
                        price_type = row.price_type,
                        order_price = row.order_price,
                        order_qty = row.order_qty,
                        order_batch_no = row.order_batch_no,
                        order_oper_way = row.order_oper_way,
                    };
                    string errorMsg = "";
                    LDFastMessageAdapter reply = null;
                    if (opr.TradeLogic.SyncSend(dto, ref errorMsg, ref reply))
                    {
                        ulong orderId = (ulong)reply.GetInt64(MessageMapping.TagOf("order_id"));
                        reply.FreeMsg();
                        Save(row, Executed, Sent, orderId, row.wtdraw_qty, "订单下达成功", "订单已下达，待执行订单状态保存失败");
                    }
                    else
                    {
                        reply?.FreeMsg();
                        string text = "订单下达失败" + errorMsg;
                        MessageLogCenter.Instance.AddErrorMessage(text);
                        Save(row, row.pend_order_status, Refused, row.order_id, row.wtdraw_qty, text, text);
                    }
                }
                finally
                {
                    lock (sending)
                    {
                        sending.Remove(row.external_no);
                    }
                }
            });
        }

        /// <summary>
        /// Keeps the pending order's new state on the server (tdsecuL.4.17); when the server took it,
        /// in PendOrderDC and here too. The execution state gets the message (ok or failed text),
        /// and the grids the changed row.
        /// </summary>
        private void Save(FunctdsecuL_4_111Model row, string pendStatus, string orderStatus, ulong orderId, double cancelQty, string okText, string failedText)
        {
            Operator opr = OperatorManager.Instance.GetOperatorInfo();
            var dto = new ReqFunctdsecuL_4_17DTO(opr.CommonDTO)
            {
                external_no = row.external_no,
                pend_order_status = pendStatus,
                order_status = orderStatus,
                order_id = orderId,
                wtdraw_qty = cancelQty,
            };
            string errorMsg = "";
            LDFastMessageAdapter reply = null;
            FunctdsecuL_4_111Model kept = row;
            string text;
            if (opr.TradeLogic.SyncSend(dto, ref errorMsg, ref reply))
            {
                List<FunctdsecuL_4_111Model> rows = MessageMapping.Parse<FunctdsecuL_4_111Model>(reply);
                kept = rows.Count > 0 ? rows[0] : row;
                text = okText;
            }
            else
            {
                text = failedText + "：" + errorMsg;
                MessageLogCenter.Instance.AddErrorMessage(text);
            }
            reply?.FreeMsg();

            NewPendOrderInfo info;
            lock (infos)
            {
                if (!infos.TryGetValue(kept.external_no, out info))
                {
                    info = new NewPendOrderInfo();
                    infos[kept.external_no] = info;
                }
                info.Take(kept);
                info.OrderMsg = text;
            }
            PendOrderData data = new PendOrderData(kept);
            if (!ReferenceEquals(kept, row))
            {
                PendOrderDC.Ins.Update(data);
            }
            PendOrderInfo changed = new PendOrderInfo();
            changed.Create(data);
            changed.OrderMsg = text;
            EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<PendOrderInfoExecInfoEventArgs>>()
                .Publish(new PendOrderInfoExecInfoEventArgs { PendOrderInfo = changed });
        }
    }
}
