/*
 * Open is 1 and close is 2; declaring close first has no effect on the numbers.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public enum EnumOFFFlagType
    {
        OFF_CLOSE = 2,
        OFF_OPEN = 1,
    }
}
