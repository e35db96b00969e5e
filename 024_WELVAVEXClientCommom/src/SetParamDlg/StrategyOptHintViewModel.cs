// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class StrategyOptHintViewModel
    {
        public StrategyOptHintViewModel(string arg0) { }
        public string HeadText { get; set; }
        public event global::System.Action<global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.MotherOrderModel>> OnSendOrderInfo;
        public void Instance_OnReceviedCallBack(object req, global::LDsdkDefineEx.LDFastMessageAdapter unpacker) { }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.MotherOrderModel> arg0) { }
    }
}
