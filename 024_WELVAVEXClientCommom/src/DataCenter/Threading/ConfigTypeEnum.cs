using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    /// <summary>
    /// The settings sections of the trade sum grids, compared with their ConfigType.
    /// </summary>
    public static class ConfigTypeEnum
    {
        public const ConfigType TradeSumGridView = ConfigType.TradeSumGridView;
        public const ConfigType TradeSumGridView_FC = ConfigType.TradeSumGridView_FC;
    }
}
