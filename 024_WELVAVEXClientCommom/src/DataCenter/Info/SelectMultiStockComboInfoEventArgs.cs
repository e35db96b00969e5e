/*
 * Carries a dynamic ComboCode and an IsCommand flag; neither is checked here.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class SelectMultiStockComboInfoEventArgs
    {
        public dynamic ComboCode { get; set; }
        public bool IsCommand { get; set; }
    }
}
