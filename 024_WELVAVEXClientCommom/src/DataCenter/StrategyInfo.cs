using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class StrategyInfo
    {
        public StrategyInfo() { }
        public StrategyInfo(global::WELVAVEX.Client.DataCenter.MotherOrderModel d) { }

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
        public bool NeedSend { get; set; }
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
        public void DoAdditionalStrategy(global::WELVAVEX.Client.DataCenter.MotherOrderModel info, global::System.Action<bool, object> afterStrategySend) { }

        /// <summary>The document-command screen's send of this strategy, waiting for the reply (as DoOrder).</summary>
        public void DoDocStrategySync()
        {
            SendStrategy(null, true);
        }

        /// <summary>The document-command screen's send of this strategy (as DoOrder).</summary>
        public void DoDocStrategy()
        {
            SendStrategy(null, false);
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
        public void DoUpdateDocCommand() { }
    }
}
