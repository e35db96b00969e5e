/*
 * Only IS_TRACE = 1 is named; any other int, 0 included, casts to an unnamed value.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public enum EnumIsTraceType
    {
        IS_TRACE = 1,
    }
}
