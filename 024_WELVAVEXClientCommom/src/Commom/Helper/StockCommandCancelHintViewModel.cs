// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class StockCommandCancelHintViewModel
    {
        public event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfoRsp>> OnSendCommandInfo;
        public void Instance_OnReceviedCommandCallBack(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker) { }
        public void ShowCommandInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfoRsp> commandCancelInfoReps, int arg1, int arg2) { }
    }
}
