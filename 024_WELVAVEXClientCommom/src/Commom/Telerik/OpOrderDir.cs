/*
 * Holds OD_Buy as 1 and OD_Sell as 2 in static, dynamic-typed properties that callers may
 * reassign.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Telerik
{
    public partial class OpOrderDir
    {
        public static dynamic OD_Buy { get; set; } = 1;
        public static dynamic OD_Sell { get; set; } = 2;
    }
}
