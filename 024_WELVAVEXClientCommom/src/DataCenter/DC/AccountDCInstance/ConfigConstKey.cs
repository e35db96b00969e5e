/*
 * Names the text keys of four settings as static dynamic properties; since they are settable, any
 * caller can change a key for every reader.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC.AccountDCInstance
{
    public partial class ConfigConstKey
    {
        public static dynamic AFTER_CANCEL_CONFIRM { get; set; } = "after_cancel_confirm";
        public static dynamic BEFOR_CANCEL_CONFIRM { get; set; } = "befor_cancel_confirm";
        public static dynamic IS_REMIND_ORDERSTRIKE { get; set; } = "is_remind_orderstrike";
        public static dynamic SCANN_INTERVAL { get; set; } = "scann_interval";
    }
}
