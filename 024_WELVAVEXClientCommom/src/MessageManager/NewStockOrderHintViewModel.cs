// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class NewStockOrderHintViewModel
    {
        public NewStockOrderHintViewModel(bool arg0) { }
        public bool IsStock { get; set; }
        public bool IsSwitchCommand { get; set; }
        public string TitilText { get; set; }
        public event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfoRsp>, object> OnSendCommandInfo;
        public event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp>, object> OnSendOrderInfo;
        public void Instance_OnFutuReceviedCallBack(object req, global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.EventArgs.Arguments.FunctdfutuL_4_11Model> resultinfo, string errormsg, bool result) { }
        public void Instance_OnReceviedCallBack(global::WELVAVEX.Client.Contract.ReqBaseDTO req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker) { }
        public void Instance_OnReceviedCommandCallBack(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker) { }
        public void Instance_OnReceviedSwitchCommandCallBack(global::WELVAVEX.Client.Contract.ReqBaseDTO req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker) { }
        public void ShowCommandInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfoRsp> sendOrderInfos, int suceessCount, int failCount, global::WELVAVEX.Client.MessageManager.NewStockOrderHintViewModel viewModel) { }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp> sendOrderdList, int suceessCount, int failCount, global::WELVAVEX.Client.MessageManager.NewStockOrderHintViewModel newHintViewModel) { }
        public void ShowStandardCommandInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfoRsp> sendCommandList, int suceessCount, int failCount, global::WELVAVEX.Client.MessageManager.NewStockOrderHintViewModel by2) { }
    }
}
