// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public partial class ConfigType
    {
        public dynamic CurrentRunning { get; set; }
        public global::WELVAVEX.Client.DataCenter.ConfigType DocCommandApprSum { get; set; }
        public static dynamic RzrqView { get; set; }
        public static dynamic StockCommandHKInfoView { get; set; }
        public global::WELVAVEX.Client.DataCenter.ConfigType StockOrder { get; set; }
    }
}
