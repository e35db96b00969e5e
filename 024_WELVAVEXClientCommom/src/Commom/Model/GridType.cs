/*
 * One grid kind, FutuSpotHedgingSumCommandView, with value 0, which is also the default.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public enum GridType
    {
        FutuSpotHedgingSumCommandView,
    }
}
