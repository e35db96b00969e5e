// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class StockCancelHintViewModel
    {
        public event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp>> OnSendOrderInfo;
        public void Instance_OnReceviedCallBack(global::WELVAVEX.Client.Contract.ReqBaseDTO req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker) { }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp> orderCancelInfoReps, int arg1, int arg2) { }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp> orderCancelInfoReps) { }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp> orderCancelInfoReps, int arg1, global::WELVAVEX.Client.Commom.Util.MessageType arg2) { }
    }
}
