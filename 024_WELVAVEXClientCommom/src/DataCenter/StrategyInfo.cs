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
        public void AddDoOrderLog() { }
        public void DoAdditionalStrategy(global::WELVAVEX.Client.DataCenter.MotherOrderModel info, global::System.Action<bool, object> afterStrategySend) { }
        public void DoCancel(global::System.Action<bool, object> strategyInfoCancel) { }
        public void DoDocStrategySync() { }
        public void DoDocStrategy() { }
        public string RiskRuleAction { get; set; }
        public string CompliRulesRemark { get; set; }
        public void DoOrder(global::System.Action<bool, object> afterOrder) { }
        public void DoUpdateDocCommand() { }
    }
}
