using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class MultiRiskCalcViewModel
    {
        public MultiRiskCalcViewModel() { }
        public MultiRiskCalcViewModel(global::WELVAVEX.Client.DataCenter.ConfigType configtype) { this.configtype = configtype; }
        public dynamic CbxAccount { get; set; }
        public global::WELVAVEX.Client.DataCenter.ConfigType configtype { get; set; }
        public bool IsStock { get; set; }
        public string OrderAmt { get; set; }
        public string OrderPrice { get; set; }
        public string OrderQty { get; set; }
        public string StockCode { get; set; }
        public string StockName { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> StockOrderHints { get; set; } = new global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.TradingInfo.RiskCalcModel>();
        public void CalcRiskBeforeOrder(ref global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> riskList, int batckno, global::System.Action doSendOrder, int arg3, global::System.Action arg4)
        {
            // The risk trial (RiskModel) fills each row's results, which the send step reads;
            // then the orders go (doSendOrder drops the rows that failed) and arg4 follows.
            new global::WELVAVEX.Client.DataCenter.RiskModel().CalcRiskBeforeOrder(ref riskList, batckno, rows =>
            {
                doSendOrder?.Invoke();
                arg4?.Invoke();
            }, arg3);
        }

        /// <summary>
        /// The risk trial that the screens show before they send (RiskModel's): the checked rows
        /// become StockOrderHints, which the risk dialog (MultiRiskCalcView over this model) lists.
        /// </summary>
        public void ShowCommandInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.RiskCalcModel> accountAndOrders, int arg1, int arg2, int arg3, int arg4, bool arg5, bool arg6)
        {
            new global::WELVAVEX.Client.DataCenter.RiskModel().CalcRiskBeforeOrder(ref accountAndOrders, arg3, rows =>
                StockOrderHints = new global::System.Collections.ObjectModel.ObservableCollection<RiskCalcModel>(rows ?? new global::System.Collections.Generic.List<RiskCalcModel>()), arg4);
        }
    }
}
