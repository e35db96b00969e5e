// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC.AccountDCInstance
{
    public partial class ConfigConstKey
    {
        public static dynamic AFTER_CANCEL_CONFIRM { get; set; }
        public static dynamic BEFOR_CANCEL_CONFIRM { get; set; }
        public static dynamic IS_REMIND_ORDERSTRIKE { get; set; }
        public static dynamic SCANN_INTERVAL { get; set; }
    }
}
