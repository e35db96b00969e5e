// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class RiskModel
    {
        public RiskModel() { }
        public RiskModel(object pB_WithdrawTheman) { }
        public dynamic CbxAccount { get; set; }
        public bool IsStock { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.RiskResultData> ResultDataList { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> StockOrderHints { get; set; } = new global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.TradingInfo.RiskCalcModel>();
        public void CalcRiskBeforeOrder(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.StrategyInfo> confirmList, int jobNumber, bool arg2, global::System.Func<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel>, bool> arg3, int kind = 0) { }
        public void CalcRiskBeforeOrder(ref global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> riskList, int batchNo, global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel>> callback, int kind = 0) { }
        public void CalcRiskBeforeOrder(ref global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> riskList, int temBatchNo, global::System.Action<global::WELVAVEX.Client.DataCenter.RiskModel> doSwitchCommand, global::WELVAVEX.Client.DataCenter.RiskModel riskModel) { }
        public void CalcRiskBeforeOrder(ref global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> riskList, object tempBatchNo, global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel>> doCommand, int arg3, object arg4) { }
        public void CalcRiskBeforeRisk(ref global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> riskCalcModels, int batchno, global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel>> arg2) { }
        public void CommandrConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfoRsp> infos, object accounts, object calcParam, long batchNo1, bool fromRisk, object configType) { }
        public void CommandrConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfoRsp> errorRsps, object accounts, object calcParam, long nErrBatch, bool fromRisk, object multiCommandInputParams, bool arg6) { }
        public void FutuInvestCommandConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfoRsp> list, object accountGroups, global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> arg2, object calcParam, long totalOrderQty, bool fromRisk, object configType, bool arg7) { }
        public void FutuOrderConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> testInfos, object arg1, object calcParam, long batchNo_, bool fromRisk, object configType) { }
        public global::WELVAVEX.Client.TradingInfo.RiskCalcModel GetRiskInfo(global::WELVAVEX.Client.DataCenter.OrderInfo item) { return default; }
        public void OrderConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> res, object accounts, object calcParam, long opBillNo, bool fromRisk, object configType) { }
        public void OrderConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> sendList, object accounts, object calcParam, long totalQty, bool fromRisk, object mult_HKOrder_ViewCenter, bool arg6) { }
        public void ShowCommandInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> infos, int batchNo, int arg2) { }
        public void ShowCommandInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> riskCalcModels, int nBatch, int arg2, bool arg3, bool arg4, bool arg5) { }
        public void ShowCommandInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> infos, int batchNo, int arg2, bool showOrderTypeMsg, bool showErrInfo) { }
        public void ShowFutuCommandInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> calclateInfos, int batchNo, int arg2, bool arg3) { }
        public bool SwitchOrderConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> orderinfolist, global::WELVAVEX.Client.DataCenter.ConfigType configType, int dir, object arg3, object arg4) { return default; }
    }
}
