// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class StockGroupOrdeCancelHintViewModel
    {
        public event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp>> OnSendOrderInfo;
        public void Instance_OnReceviedCallBack(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker) { }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp> orderCancelInfoReps, int arg1, int arg2) { }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp> orderCancelInfoReps, int arg1) { }
    }
}
