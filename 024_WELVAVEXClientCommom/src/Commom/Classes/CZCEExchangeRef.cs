/*
 * A settable static holding the CZCE exchange number, initialised to 14.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Classes
{
    public partial class CZCEExchangeRef
    {
        public static int CZCEExchange { get; set; } = 14;
    }
}
