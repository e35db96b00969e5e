using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.Commom.Controls.KeyBoard
{
    /// <summary>
    /// The settings sections the margin order screen reads its odd-lot handling from: the margin
    /// command screen reads the same keys (buy_zero_deal, sell_zero_deal; min_order_amt) from
    /// IntParam and DoubleParam.
    /// </summary>
    public partial class GlobalConstant
    {
        public static ConfigType CONFIG_PZHJ { get; set; } = ConfigType.DoubleParam;
        public static ConfigType CONFIG_XTXS { get; set; } = ConfigType.IntParam;
    }
}
