// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class PreOrderHintViewModel
    {
        public string TitilText { get; set; }
        public event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.MessageManager.ReqFunctdsecuL_4_42DTO>> OnFutuSendOrderInfo;
        public event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.MessageManager.ReqFunctdsecuL_4_42DTO>> OnSendOrderInfo;
        public void Instance_OnReceviedCallBack(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker) { }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.PreOrderInfo> preOrderConfirmInfos, global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.DC.ReqFunctdfutuL_4_47DTO> preOrderList) { }
    }
}
