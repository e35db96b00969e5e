// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Message
{
    public partial class LDStrategyOptHintViewModel
    {
        public string HeadText { get; set; }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.StrategyInfo> strategyInfos, global::WELVAVEX.Client.DataCenter.Message.StrategyOperType cANCELANDSUPPLEMENT) { }
    }
}
