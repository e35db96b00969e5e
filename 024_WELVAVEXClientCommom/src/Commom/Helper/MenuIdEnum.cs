using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public enum MenuIdEnum
    {
        // The menu number of the margin order screen's strategy settings (its StrategyParamModel's
        // 10110011), which the settings' lock change names.
        GGRZ = 10110011,
    }
}
