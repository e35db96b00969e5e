/*
 * One value, MakeTrades_Price, which is 0 and so the default.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.Interface
{
    public enum SetOrderOrdTType
    {
        MakeTrades_Price,
    }
}
