using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class T0QueryOporTsholdSetDataCenter
    {
        public static global::WELVAVEX.Client.DataCenter.T0QueryOporTsholdSetDataCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.T0QueryOporTsholdSetDataCenter();
        public dynamic SetInfo { get; set; }
        public dynamic T0MAXPositionMarketValue { get; set; }
        public event global::System.Action<bool> OnFinancingBuySetAction;
        public event global::System.Action<bool> OnT0OperateExchangeCapitalChangedAction;
        public global::WELVAVEX.Client.DataCenter.EventArgs.FunctdsecuL_6_33Model GetT0OperateExchangeCapitalByNo(int pd_no, int exch_group_no, int asset_acco_no) { return default; }
        public void Init() { }
        public void QuerT0OperateExchangeCapital() { }
        public void ReSetFinancingBuy() { }
    }
}
