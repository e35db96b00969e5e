// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class LDArithmeticHintViewModel
    {
        public string TitilText { get; set; }
        public void ShowInfos(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.StrategyInfo> confirmList) { }
    }
}
