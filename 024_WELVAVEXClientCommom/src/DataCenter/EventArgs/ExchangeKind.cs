/*
 * Three exchange kinds, numbered 0 to 2 in the order they are declared.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.EventArgs
{
    public enum ExchangeKind
    {
        bjgf,
        bjgw,
        zlgd,
    }
}
