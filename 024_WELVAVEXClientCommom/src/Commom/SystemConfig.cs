/*
 * Holds settings as static properties, shared by every reader in the process: two split parameter
 * display switches and a minimum command quantity.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom
{
    public partial class SystemConfig
    {
        public static bool IsShowSplitLevelsParam { get; set; }
        public static bool IsShowSplitParam { get; set; }
        public static double MinCommandQty { get; set; }
    }
}
