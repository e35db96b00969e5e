// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public partial class StrategyParamAdvancedSettingsViewModel
    {
        public StrategyParamAdvancedSettingsViewModel(object arithmeticParam) { }
        public static global::System.Collections.Generic.Dictionary<string, string> GetAdvancedSettingsDict(object strategyParamAdvancedSettings, int stockprecision) { return default; }
        public void SetCheckParam(object orderInterval) { }
    }
}
