/*
 * Declares one hedge type, HedgeTypeNO, with the numeric value 1.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Realize
{
    public enum HedgeTypeEnum
    {
        HedgeTypeNO = 1,
    }
}
