using System;
using System.Collections.Generic;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter
{
    public partial class OrderInfo
    {
        /// <summary>
        /// A row made from what the screens hand over: an order record (OrderDC), another order
        /// row (its values and check box), or any other row, whose members of the same name are taken.
        /// </summary>
        public OrderInfo(object item)
        {
            if (item is OrderInfo row)
            {
                global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(row, this);
            }
            else if (item is global::WELVAVEX.Client.DataCenter.Data.OrderData order)
            {
                Create(order);
            }
            else
            {
                global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(item, this);
            }
        }

        public override void Create(global::WELVAVEX.Client.DataCenter.Data.OrderData data)
        {
            Update(data);
        }

        /// <summary>The order record's values under the names the order grids read.</summary>
        public override void Update(global::WELVAVEX.Client.DataCenter.Data.OrderData data)
        {
            OrderId = Convert.ToUInt64(data.OrderId ?? 0UL);
            Operator_no = data.OperatorNo;
            Product_No = data.ProductNo;
            Asset_account_No = data.AssetAccoNo;
            Exch_group_No = data.ExchGroupNo;
            Product_Name = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetProductName(data.ProductNo);
            Asset_Account_Name = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetAssetName(data.AssetAccoNo);
            Exch_Group_Name = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetExchGroupName(data.ExchGroupNo);
            Exchange_no = data.ExchNo;
            StockCode = data.StockCode;
            var code = data.Code as global::WELVAVEX.Client.DataCenter.Data.CodeData;
            if (code != null && code.CodeInfo != null)
            {
                StockCodeNo = code.CodeInfo.CodeNo;
                StockName = code.CodeInfo.Name;
            }
            Direction = Convert.ToInt32(data.OrderDir ?? 0);
            ContrcDir = Convert.ToInt32(data.ContrcDir ?? 0);
            Order_oper_way = data.OrderOperWay;
            LimitPrice = data.LimitPrice;
            LPrice = data.LimitPrice;
            double orderQty = Convert.ToDouble(data.OrderQty ?? 0.0);
            double tradedQty = Convert.ToDouble(data.ExecutionQty ?? 0.0);
            double cancelQty = Convert.ToDouble(data.CancelQty ?? 0.0);
            VolumeTotalOriginal = (long)orderQty;
            VolumeTraded = tradedQty;
            CancelAmount = cancelQty;
            VolumeRemain = (long)(orderQty - tradedQty - cancelQty);
            Execution_amt = Convert.ToDouble(data.ExecutionAmt ?? 0.0);
            AvgPrice = tradedQty > 0 ? Execution_amt / tradedQty : 0.0;
            OrderStatus = data.Status;
            Batch_no = data.BatchNo;
            Command_id = Convert.ToUInt64(data.CommandId ?? 0UL);
            Command_Batch_no = data.CommandBatchNo;
            Strategy_id = data.StrategyId;
        }
        public int Direction { get; set; }
        public int CombHedgeFlag { get; set; }
        public double? ExpectOrderVolume { get; set; }
        public double LimitPrice { get; set; }
        public string Acco_concat_info { get; set; }
        public dynamic After_Hold_nav_ratio { get; set; }
        public int After_Hold_nav_ratio_cacu { get; set; }
        public dynamic AllParticipationRate { get; set; }
        public string Asset_Account_Name { get; set; }
        public int Asset_account_No { get; set; }
        public dynamic AvgPrice { get; set; }
        public int Batch_no { get; set; }
        public string CalcRemarkInfo { get; set; }
        public double CancelAmount { get; set; }
        public string ComboCode { get; set; }
        public int CombOffsetFlag { get; set; }
        public int comm_operator { get; set; }
        public int Command_Batch_no { get; set; }
        public ulong Command_id { get; set; }
        public dynamic Command_no { get; set; }
        public dynamic CoNo { get; set; }
        public dynamic contrc_unit { get; set; }
        public int ContrcDir { get; set; }
        public dynamic DealRatio { get; set; }
        public dynamic DocCommandBatchNo { get; set; }
        public ulong DocCommandId { get; set; }
        public string Exch_Group_Name { get; set; }
        public int Exch_group_No { get; set; }
        public string Exchange_name { get; set; }
        public int Exchange_no { get; set; }
        public double Execution_amt { get; set; }
        public dynamic Execution_amt_RMB { get; set; }
        public string Execution_amt_str { get; set; }
        public dynamic Execution_time { get; set; }
        public int HedgeType { get; set; }
        public dynamic Index { get; set; }
        public string InsertTime { get; set; }
        public string InstrumentID { get; set; }
        public string InValidHitMsg { get; set; }
        public bool IsSupportSwitchLimit { get; set; }
        public dynamic LimitPriceStr { get; set; }
        public double LPrice { get; set; }
        public dynamic MarginRatio { get; set; }
        public dynamic MarketRate { get; set; }
        public double MaxPrice { get; set; }
        public dynamic MaxQty { get; set; }
        public double MinPrice { get; set; }
        public double MinQty { get; set; }
        public int MinUnit { get; set; }
        public int ModifyCount { get; set; }
        public bool NeedSend { get; set; }
        public double? NewOrderPrice { get; set; }
        public double NewOrderVolume { get; set; }
        public double NewOrderVolumeForAdditional { get; set; }
        public double OffsetPrice { get; set; }
        /// <summary>The way of operation, under the name the order lists filter on (the same as Order_oper_way).</summary>
        public string Oper_Kind { get { return Order_oper_way; } set { Order_oper_way = value; } }
        public int Operator_no { get; set; }
        public int OperatorID { get; set; }
        public dynamic Order_amt { get; set; }
        public int Order_Date { get; set; }
        public string Order_oper_way { get; set; }
        public double OrderAmt { get; set; }
        public ulong OrderId { get; set; }
        public string OrderMsg { get; set; }
        public int OrderPriceType { get; set; }
        public string OrderStatus { get; set; }
        public int Precision { get; set; }
        public int PrePriceType { get; set; }
        public int PriceType { get; set; }
        public string Product_Name { get; set; }
        public int Product_No { get; set; }
        public string Qty_Unit { get; set; }
        public dynamic Remark { get; set; }
        public bool ReturnFlag { get; set; }
        public int SendID { get; set; }
        public dynamic SplitPriceType { get; set; }
        public double Step_price { get; set; }
        public string StockCode { get; set; }
        public int StockCodeNo { get; set; }
        public string StockName { get; set; }
        public int StockType { get; set; }
        public string Str_Temp { get; set; }
        public ulong Strategy_id { get; set; }
        public dynamic StrategyBatchNo { get; set; }
        public object Update_times { get; set; }
        public long VolumeRemain { get; set; }
        public long VolumeTotalOriginal { get; set; }
        public double VolumeTraded { get; set; }
        public double SingleParticipationRate { get; set; }
        /// <summary>The average traded price: the traded amount over the traded quantity (0 before a trade).</summary>
        public void ComputeStrikePrice()
        {
            AvgPrice = VolumeTraded == 0 ? 0.0 : Execution_amt / VolumeTraded;
        }

        /// <summary>
        /// The document-command screen's send of this order (as DoOrder); once it is answered, the
        /// document command it came from gets its number (DoUpdateDocCommand).
        /// </summary>
        public void DoDocOrder()
        {
            DoOrder((ok, row) => DoUpdateDocCommand());
        }
        public string RiskRuleAction { get; set; }
        public string CompliRulesRemark { get; set; }
        public bool HasError { get; set; }

        /// <summary>
        /// Writes this order's outcome to the document command it came from (DocCommandId,
        /// tdsecuL.3.86): its command, order number and batch, the risk trial's action and remark,
        /// and its message; what this row doesn't carry stays as the document command has it.
        /// </summary>
        public void DoUpdateDocCommand()
        {
            global::WELVAVEX.Client.DataCenter.DC.DocumentCommandDC.SendUpdate(DocCommandId, req =>
            {
                if (Command_id != 0)
                {
                    req.comm_id = Command_id;
                }
                if (OrderId != 0)
                {
                    req.order_id = OrderId;
                }
                if (Batch_no != 0)
                {
                    req.order_batch_no = Batch_no;
                }
                if (!string.IsNullOrEmpty(RiskRuleAction))
                {
                    req.risk_rule_action = RiskRuleAction;
                }
                if (!string.IsNullOrEmpty(CompliRulesRemark))
                {
                    req.remark_info = CompliRulesRemark;
                }
                if (!string.IsNullOrEmpty(OrderMsg))
                {
                    req.rsp_info = OrderMsg;
                }
            });
        }
        /// <summary>Takes the values of another order row (members of the same name) and sets the check box as given.</summary>
        public void Update(object order, bool IsSelected)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(order, this);
            MultiChangeIsSelected(IsSelected);
        }

        /// <summary>
        /// Sends the order under its command (tdsecuL.4.11 with the command id and the command's
        /// operator, as the parts send a command's orders; the command execution sums hand their
        /// commands' rows here). The reply sets the order's number, or its message when the server
        /// refuses it; then afterSend gets whether it went and this row.
        /// </summary>
        public void DoOrder(Action<bool, object> afterSend)
        {
            var dto = new ReqFunctdsecuL_4_11DTO(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
            dto.comm_id = Command_id;
            dto.comm_opor = comm_operator;
            dto.order_oper_way = Order_oper_way;
            dto.exch_group_no = Exch_group_No;
            dto.asset_acco_no = Asset_account_No;
            dto.exch_no = Exchange_no;
            dto.stock_code = StockCode;
            dto.order_dir = Direction;
            dto.order_qty = VolumeTotalOriginal;
            dto.price_type = PriceType;
            dto.order_price = LimitPrice;
            dto.order_batch_no = Batch_no;
            dto.StrTag = Str_Temp;
            RowRequests.Send(dto, (req, reply) =>
            {
                ReturnFlag = req.IsSuccess;
                HasError = !req.IsSuccess;
                if (req.IsSuccess)
                {
                    OrderId = (ulong)reply.GetInt64(MessageMapping.TagOf("order_id"));
                    OrderMsg = "订单下达成功";
                }
                else
                {
                    OrderMsg = "订单下达失败" + req.ErrorInfo;
                }
                afterSend?.Invoke(req.IsSuccess, this);
            });
        }

        /// <summary>
        /// Cancels the order (tdsecuL.4.12 by its date and number; a futures order, one that the
        /// futures desk's orders hold under this number and code, tdfutuL.4.12). Then
        /// receviedOrderCancel gets whether the server took it and this row, whose OrderMsg says
        /// why when it was refused.
        /// </summary>
        public void DoCancel(Action<bool, object> receviedOrderCancel)
        {
            CommonDTO common = OperatorManager.Instance.GetOperatorInfo().CommonDTO;
            var futu = global::WELVAVEX.Client.DataCenter.DC.OrderDC.Futu.FastFindFirst(OrderId);
            ReqBaseDTO dto;
            if (futu != null && futu.StockCode == StockCode)
            {
                dto = new ReqFunctdfutuL_4_12DTO(common) { order_date = Order_Date, order_id = OrderId };
            }
            else
            {
                dto = new ReqFunctdsecuL_4_12DTO(common) { order_date = Order_Date, order_id = OrderId };
            }
            dto.StrTag = OrderId.ToString();
            RowRequests.Send(dto, (req, reply) =>
            {
                if (!req.IsSuccess)
                {
                    OrderMsg = "撤单失败" + req.ErrorInfo;
                }
                receviedOrderCancel?.Invoke(req.IsSuccess, this);
            });
        }

        /// <summary>Takes the values of a row built anew from the changed order; keeps this row's check box.</summary>
        public void Update(OrderInfo changed)
        {
            bool selected = IsSelected;
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(changed, this);
            MultiChangeIsSelected(selected);
        }
    }
}
