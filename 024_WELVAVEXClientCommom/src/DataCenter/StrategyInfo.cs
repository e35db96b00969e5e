using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class StrategyInfo
    {
        public StrategyInfo() { }

        /// <summary>
        /// A row made from a strategy grid's row (MotherOrderModel): its id, operators, account
        /// numbers and names, code and name, direction, quantity and amount, batches, operation
        /// way, broker, valid type and target strategy.
        /// </summary>
        public StrategyInfo(global::WELVAVEX.Client.DataCenter.MotherOrderModel d)
        {
            StrategyId = d.strategy_id;
            OperNo = d.opor_no;
            CommandOperNo = d.comm_opor;
            ProductNo = Convert.ToInt32((object)d.pd_no);
            AssetAccoNo = Convert.ToInt32((object)d.asset_acco_no);
            Asset_account_No = AssetAccoNo;
            ExchGroupNo = Convert.ToInt32((object)d.exch_group_no);
            ProductName = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetProductName(ProductNo);
            AssetAccoName = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetAssetName(AssetAccoNo);
            ExchGroupName = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetExchGroupName(ExchGroupNo);
            ExchangeNo = d.exch_no;
            ExchangeName = d.Exchange_name;
            StockCode = Convert.ToString((object)d.stock_code);
            var code = global::WELVAVEX.Client.DataCenter.DC.CodeDC.Ins.FastFindFirst(ExchangeNo, StockCode);
            if (code != null && code.CodeInfo != null)
            {
                StockName = code.CodeInfo.Name;
                MinUnit = code.CodeInfo.MinUnit;
            }
            Dir = d.strategy_dir;
            StrategyQty = d.strategy_qty;
            StrategyAmt = Convert.ToDouble((object)d.strategy_amt);
            StrategyBatchNo = d.StrategyBatchNo;
            BatchNo = Convert.ToInt32((object)d.order_batch_no);
            StrategyOperWay = d.strategy_oper_way;
            StrategyExecBroker = d.strategy_exec_broker;
            StrategyValidType = d.strategy_valid_type;
            TargetStrategyType = d.target_strategy_type;
            TargetStrategyParam = d.target_strategy_param ?? (d.TargetStrategyParam == null ? null : d.TargetStrategyParam.ToString());
            AccoConcatInfo = d.Acco_concat_info == null ? null : d.Acco_concat_info.ToString();
            RemarkInfo = d.remark_info == null ? null : d.remark_info.ToString();
        }

        /// <summary>A row made from a strategy record (StrategyDC): its id, operator, account numbers and names, code and name, direction, quantity, batches, command, operation way, broker and target strategy.</summary>
        public StrategyInfo(global::WELVAVEX.Client.DataCenter.Data.StrategyData d)
        {
            StrategyId = d.StrategyId;
            OperNo = d.OperatorNo;
            ProductNo = d.ProductNo;
            AssetAccoNo = d.AssetAccoNo;
            Asset_account_No = d.AssetAccoNo;
            ExchGroupNo = d.ExchGroupNo;
            ProductName = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetProductName(d.ProductNo);
            AssetAccoName = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetAssetName(d.AssetAccoNo);
            ExchGroupName = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetExchGroupName(d.ExchGroupNo);
            ExchangeNo = Convert.ToInt32(d.ExchNo ?? 0);
            StockCode = d.StockCode;
            var code = d.Code as global::WELVAVEX.Client.DataCenter.Data.CodeData;
            if (code != null && code.CodeInfo != null)
            {
                StockName = code.CodeInfo.Name;
                ExchangeName = code.CodeInfo.ExchangeName;
                MinUnit = code.CodeInfo.MinUnit;
            }
            Dir = d.StrategyDir != 0 ? d.StrategyDir : d.Dir;
            StrategyQty = d.StrategyQty;
            StrategyBatchNo = d.StrategyBatchNo;
            BatchNo = d.BatchNo;
            CommandId = d.CommId;
            CommandBatchNo = d.CommBatchNo;
            StrategyOperWay = d.StrategyOperWay;
            StrategyExecBroker = d.StrategyExecBroker;
            TargetStrategyType = d.TargetStrategyType;
            TargetStrategyParam = d.TargetStrategyParam == null ? null : d.TargetStrategyParam.ToString();
        }

        /// <summary>
        /// A strategy from a strategy grid's confirmed operation row (ModifyStrategyModel): the
        /// loaded strategy's values, with the quantity, price type, direction and account text set on
        /// the row.
        /// </summary>
        public StrategyInfo(global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel m)
            : this(m.Strategy ?? new global::WELVAVEX.Client.DataCenter.Data.StrategyData())
        {
            StrategyQty = Convert.ToDouble((object)m.StrategyQty);
            PriceType = m.price_type;
            Dir = m.Dir;
            AccoConcatInfo = m.Acco_concat_info == null ? null : m.Acco_concat_info.ToString();
        }
        public string AccoConcatInfo { get; set; }
        public dynamic After_Hold_nav_ratio { get; set; }
        public dynamic Asset_account_No { get; set; }
        public dynamic AssetAccoName { get; set; }
        public int AssetAccoNo { get; set; }
        public int BatchNo { get; set; }
        public dynamic ComboCode { get; set; }
        public int CommandBatchNo { get; set; }
        public ulong CommandId { get; set; }
        public int Dir { get; set; }
        public dynamic CommandOperNo { get; set; }
        public dynamic CoNo { get; set; }
        public int DocCommandBatchNo { get; set; }
        public ulong DocCommandId { get; set; }
        public dynamic ExchangeName { get; set; }
        public int ExchangeNo { get; set; }
        public dynamic ExchGroupName { get; set; }
        public int ExchGroupNo { get; set; }
        public string InveRemarkInfo { get; set; }
        public bool IsTargetHoldingAmtShow { get; set; }
        public dynamic MaxQty { get; set; }
        public double MinStrategyOrderAmt { get; set; }
        public dynamic MinUnit { get; set; }
        public bool NeedSend { get; set; } = true;
        public dynamic OffsetPrice { get; set; }
        public dynamic OperNo { get; set; }
        public dynamic OrderAmt { get; set; }
        public string OrderMsg { get; set; }
        public dynamic OrderOperWay { get; set; }
        public long OrderQty { get; set; }
        public int OStrategyPriceType { get; set; }
        public dynamic PrePriceType { get; set; }
        public double Price { get; set; }
        public int PriceType { get; set; }
        public dynamic ProductName { get; set; }
        public int ProductNo { get; set; }
        public string RemarkInfo { get; set; }
        public bool ReturnFlag { get; set; }
        public string StockCode { get; set; }
        public dynamic StockName { get; set; }
        public double StrategyAmt { get; set; }
        public int StrategyBatchNo { get; set; }
        public string StrategyExecBroker { get; set; }
        public int StrategyExecKind { get; set; }
        public ulong StrategyId { get; set; }
        public string StrategyOperWay { get; set; }
        public double StrategyPrice { get; set; }
        public int StrategyPriceType { get; set; }
        public double StrategyQty { get; set; }
        public int StrategyValidType { get; set; }
        public decimal SubOrderAmountMax { get; set; }
        public decimal SubOrderAmountMin { get; set; }
        public int SubOrderQryMax { get; set; }
        public int SubOrderQryMin { get; set; }
        public double SubOrderQty { get; set; }
        public dynamic TargetExchNo { get; set; }
        public string TargetStrategyType { get; set; }
        public string TargetStrategyParam { get; set; }

        /// <summary>
        /// The document screen's follow-up of a cancelled strategy (info): this row, with the new
        /// time window the screen gave it, goes as a new strategy (tdsecuL.11.11, as DoOrder) for
        /// what info left untraded (its quantity less the traded quantity the strategy store
        /// holds for it; the amount in proportion). afterStrategySend gets whether it went and
        /// this row.
        /// </summary>
        public void DoAdditionalStrategy(global::WELVAVEX.Client.DataCenter.MotherOrderModel info, global::System.Action<bool, object> afterStrategySend)
        {
            var kept = global::WELVAVEX.Client.DataCenter.DC.StrategyDC.Ins.FastFindFirst(info.strategy_id);
            double traded = kept == null ? 0 : kept.ExecutionQty;
            double left = info.strategy_qty - traded;
            if (info.strategy_qty > 0)
            {
                StrategyAmt = StrategyAmt * left / info.strategy_qty;
            }
            StrategyQty = left;
            SendStrategy(afterStrategySend, false);
        }

        /// <summary>
        /// The document-command screen's send of this strategy, waiting for the reply (as DoOrder);
        /// then the document command it came from gets its id (DoUpdateDocCommand).
        /// </summary>
        public void DoDocStrategySync()
        {
            SendStrategy((ok, row) => DoUpdateDocCommand(), true);
        }

        /// <summary>
        /// The document-command screen's send of this strategy (as DoOrder); once it is answered,
        /// the document command it came from gets its id (DoUpdateDocCommand).
        /// </summary>
        public void DoDocStrategy()
        {
            SendStrategy((ok, row) => DoUpdateDocCommand(), false);
        }

        /// <summary>Writes the strategy about to be sent to the log.</summary>
        public void AddDoOrderLog()
        {
            global::WELVAVEX.Client.Commom.LogHelper.Logger.Info("下达策略 " + StockCode + " 方向" + Dir + " 数量" + StrategyQty + " 批号" + StrategyBatchNo + " " + TargetStrategyType);
        }

        /// <summary>
        /// Sends the strategy (tdsecuL.11.11, as the T0 algorithm screen sends its strategies). The
        /// reply sets its id, or its message when the server refuses it; then afterOrder gets
        /// whether it went and this row.
        /// </summary>
        public void DoOrder(Action<bool, object> afterOrder)
        {
            SendStrategy(afterOrder, false);
        }

        private void SendStrategy(Action<bool, object> afterOrder, bool wait)
        {
            var dto = new global::WELVAVEX.Client.MessageManager.ReqFunctdsecuL_11_11DTO(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
            dto.comm_opor = Convert.ToInt32((object)CommandOperNo);
            dto.co_no = Convert.ToInt32((object)CoNo);
            dto.pd_code = ProductNo.ToString();
            dto.exch_group_no = ExchGroupNo;
            dto.asset_acco_no = AssetAccoNo;
            dto.exch_no = ExchangeNo;
            dto.stock_code = StockCode;
            dto.strategy_dir = Dir;
            dto.strategy_qty = StrategyQty;
            dto.strategy_amt = StrategyAmt;
            dto.strategy_batch_no = StrategyBatchNo;
            dto.order_batch_no = BatchNo;
            dto.strategy_oper_way = StrategyOperWay;
            dto.strategy_exec_broker = StrategyExecBroker;
            dto.strategy_valid_type = StrategyValidType;
            dto.target_strategy_param = TargetStrategyParam;
            Action<global::WELVAVEX.Client.Contract.ReqBaseDTO, global::LDsdkDefineEx.LDFastMessageAdapter> replied = (req, reply) =>
            {
                ReturnFlag = req.IsSuccess;
                if (req.IsSuccess)
                {
                    StrategyId = (ulong)reply.GetInt64(global::WELVAVEX.Client.Connection.MessageMapping.TagOf("strategy_id"));
                    OrderMsg = "策略下达成功";
                }
                else
                {
                    OrderMsg = "策略下达失败" + req.ErrorInfo;
                }
                afterOrder?.Invoke(req.IsSuccess, this);
            };
            if (wait)
            {
                RowRequests.SendAndWait(dto, replied);
            }
            else
            {
                RowRequests.Send(dto, replied);
            }
        }

        /// <summary>
        /// Cancels the strategy (tdsecuL.11.14 by its id, as the strategy screens cancel theirs);
        /// then strategyInfoCancel gets whether the server took it and this row, whose OrderMsg
        /// says why when it was refused.
        /// </summary>
        public void DoCancel(Action<bool, object> strategyInfoCancel)
        {
            var dto = new global::WELVAVEX.Client.SetParamDlg.ReqFunctdsecuL_11_14DTO(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
            dto.strategy_id = StrategyId;
            dto.target_strategy_type = TargetStrategyType;
            dto.target_strategy_param = TargetStrategyParam;
            dto.remark_info = RemarkInfo;
            dto.StrTag = StrategyId.ToString();
            RowRequests.Send(dto, (req, reply) =>
            {
                if (!req.IsSuccess)
                {
                    OrderMsg = "策略撤销失败" + req.ErrorInfo;
                }
                strategyInfoCancel?.Invoke(req.IsSuccess, this);
            });
        }
        public string RiskRuleAction { get; set; }
        public string CompliRulesRemark { get; set; }

        /// <summary>
        /// Writes this strategy's outcome to the document command it came from (DocCommandId,
        /// tdsecuL.3.86): its command, strategy id and batch, order batch, the risk trial's action
        /// and remark, and its message; what this row doesn't carry stays as the document command
        /// has it.
        /// </summary>
        public void DoUpdateDocCommand()
        {
            global::WELVAVEX.Client.DataCenter.DC.DocumentCommandDC.SendUpdate(DocCommandId, req =>
            {
                if (CommandId != 0)
                {
                    req.comm_id = CommandId;
                }
                if (CommandBatchNo != 0)
                {
                    req.comm_batch_no = CommandBatchNo;
                }
                if (StrategyId != 0)
                {
                    req.strategy_id = StrategyId;
                }
                if (StrategyBatchNo != 0)
                {
                    req.strategy_batch_no = StrategyBatchNo;
                }
                if (BatchNo != 0)
                {
                    req.order_batch_no = BatchNo;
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
    }
}
