/*
 * Carries a chosen ComboCode, typed dynamic, with an int ClientType.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Computing
{
    public partial class SelectSwichComboInfoEventArgs
    {
        public int ClientType { get; set; }
        public dynamic ComboCode { get; set; }
    }
}
