// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.PathUtil
{
    public partial class BondStockOrderCancelResultViewModel
    {
        public event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp>> OnSendOrderInfo;
        public void Instance_OnReceviedCallBack(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker) { }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp> arg0, int arg1, int arg2) { }
    }
}
