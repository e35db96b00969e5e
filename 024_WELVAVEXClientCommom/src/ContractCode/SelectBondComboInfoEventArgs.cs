/*
 * Event data: a dynamically typed combo code and an IsCommand flag.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.ContractCode
{
    public partial class SelectBondComboInfoEventArgs
    {
        public dynamic ComboCode { get; set; }
        public bool IsCommand { get; set; }
    }
}
