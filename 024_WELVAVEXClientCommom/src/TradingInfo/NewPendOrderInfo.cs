using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.MessageManager;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// A pending order's execution state (ExecPendOrder keeps one per external number): what it
    /// orders, its pend and sending statuses (as FunctdsecuL_4_111Model), quantities and the
    /// message of its last send. DoPendOrder sends a new one (the switch orders' send dialog).
    /// </summary>
    public partial class NewPendOrderInfo
    {
        public dynamic AssetAccoName { get; set; }
        public dynamic AssetAccoNo { get; set; }
        public dynamic ComboCode { get; set; }
        public dynamic CommBatchNo { get; set; }
        public dynamic CommId { get; set; }
        public dynamic ExchGroupName { get; set; }
        public dynamic ExchGroupNo { get; set; }
        public int ExchNo { get; set; }
        public dynamic ExecPriceType { get; set; }
        public dynamic OrderBatchNo { get; set; }
        public dynamic OrderDir { get; set; }
        public string OrderMsg { get; set; }
        public dynamic OrderOperWay { get; set; }
        public double OrderPrice { get; set; }
        public double OrderQty { get; set; }
        public double CancelQty { get; set; }
        public string PendOrderStatus { get; set; }
        public string ExeOrderStatus { get; set; }
        public dynamic PriceOffset { get; set; }
        public int PriceType { get; set; }
        public dynamic ProductName { get; set; }
        public dynamic ProductNo { get; set; }
        public dynamic RowId { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockName { get; set; }

        /// <summary>The client's number of the pending order (its key in ExecPendOrder and PendOrderDC).</summary>
        public ulong ExternalNo { get; set; }

        /// <summary>Takes what the server keeps of the pending order.</summary>
        internal void Take(FunctdsecuL_4_111Model row)
        {
            ExternalNo = row.external_no;
            RowId = row.pend_order_id;
            CommId = row.comm_id;
            CommBatchNo = row.comm_batch_no;
            ProductNo = row.pd_no;
            AssetAccoNo = row.asset_acco_no;
            ExchGroupNo = row.exch_group_no;
            ExchNo = row.exch_no;
            StockCode = row.stock_code;
            OrderDir = row.order_dir;
            PriceType = row.price_type;
            OrderPrice = row.order_price;
            OrderQty = row.order_qty;
            CancelQty = row.wtdraw_qty;
            OrderBatchNo = row.order_batch_no;
            OrderOperWay = row.order_oper_way;
            PendOrderStatus = row.pend_order_status;
            ExeOrderStatus = row.order_status;
        }

        public void AddLog()
        {
            Logger.Info("待执行订单下达：" + ProductNo + "/" + AssetAccoNo + "/" + ExchGroupNo + " " + StockCode + " 方向" + OrderDir
                + " 价格类型" + PriceType + " 价格" + OrderPrice + " 数量" + OrderQty + " 指令" + CommId);
        }

        /// <summary>
        /// Sends this order as a new pending order (tdsecuL.4.16) under a new external number; the
        /// server's row goes into PendOrderDC and this state into ExecPendOrder, which executes it
        /// while its operation way's grid runs. afterOrder gets whether the server took it and this.
        /// </summary>
        public void DoPendOrder(global::System.Action<bool, object> afterOrder)
        {
            Operator opr = OperatorManager.Instance.GetOperatorInfo();
            ExternalNo = ExecPendOrder.Ins.NewExternalNo();
            PendOrderStatus = ExecPendOrder.Waiting;
            ExeOrderStatus = ExecPendOrder.NotSent;
            var dto = new ReqFunctdsecuL_4_16DTO(opr.CommonDTO)
            {
                external_no = ExternalNo,
                comm_id = Convert.ToUInt64((object)CommId ?? 0UL),
                comm_batch_no = Convert.ToInt32((object)CommBatchNo ?? 0),
                pd_no = Convert.ToInt32((object)ProductNo ?? 0),
                asset_acco_no = Convert.ToInt32((object)AssetAccoNo ?? 0),
                exch_group_no = Convert.ToInt32((object)ExchGroupNo ?? 0),
                exch_no = ExchNo,
                stock_code = (string)StockCode,
                order_dir = Convert.ToInt32((object)OrderDir ?? 0),
                price_type = PriceType,
                order_price = OrderPrice,
                order_qty = OrderQty,
                order_batch_no = Convert.ToInt32((object)OrderBatchNo ?? 0),
                order_oper_way = (string)OrderOperWay,
                pend_order_status = PendOrderStatus,
                order_status = ExeOrderStatus,
            };
            string errorMsg = null;
            if (!opr.TradeLogic.AsyncSend(dto, ref errorMsg, (req, reply) =>
            {
                bool ok = req.IsSuccess;
                if (ok)
                {
                    List<FunctdsecuL_4_111Model> rows = global::WELVAVEX.Client.Connection.MessageMapping.Parse<FunctdsecuL_4_111Model>(reply);
                    OrderMsg = "待执行订单下达成功";
                    if (rows.Count > 0)
                    {
                        Take(rows[0]);
                        ExecPendOrder.Ins.Keep(this, rows[0]);
                    }
                }
                else
                {
                    OrderMsg = "待执行订单下达失败" + req.ErrorInfo;
                    MessageLogCenter.Instance.AddErrorMessage(OrderMsg);
                }
                afterOrder?.Invoke(ok, this);
            }))
            {
                OrderMsg = "待执行订单下达失败" + errorMsg;
                MessageLogCenter.Instance.AddErrorMessage(OrderMsg);
                afterOrder?.Invoke(false, this);
            }
        }
    }
}
