/*
 * Holds a dynamic ComboCode, bound at run time, and an IsCommand flag.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.HelperExtension
{
    public partial class SelectHKStockComboInfoEventArgs
    {
        public dynamic ComboCode { get; set; }
        public bool IsCommand { get; set; }
    }
}
