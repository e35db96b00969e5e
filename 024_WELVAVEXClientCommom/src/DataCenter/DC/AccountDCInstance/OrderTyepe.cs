/*
 * Holds one settable static dynamic value, null until something assigns it.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC.AccountDCInstance
{
    public partial class OrderTyepe
    {
        public static dynamic OrderConvert { get; set; }
    }
}
