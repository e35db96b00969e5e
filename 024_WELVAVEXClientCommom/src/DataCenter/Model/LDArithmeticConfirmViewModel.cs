// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class LDArithmeticConfirmViewModel
    {
        public LDArithmeticConfirmViewModel(bool arg0) { }
        public dynamic CallType { get; set; }
        public int DelegationQtyType { get; set; }
        public string ExchangeName { get; set; }
        public bool IsNeedShow { get; set; }
        public bool IsTargetHoldingAmtShow { get; set; }
        public string OrderPrice { get; set; }
        public dynamic OrderQty { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockName { get; set; }
        public void ShowInfos(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.StrategyInfo> confirmList) { }
    }
}
