/*
 * Names four view-model kinds; they take the values 0 to 3 in declared order.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public enum VMType
    {
        Bond,
        BondCommand,
        PAWNBOND,
        TradingView,
    }
}
