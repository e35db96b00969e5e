/*
 * Explicit codes 1, 2, 5, 6, 7 and 8. Casting 3 or 4 gives an unnamed value, and so does
 * default(E_Operation), which is 0.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventObjs
{
    public enum E_Operation
    {
        BUKH = 8,
        DBPBuy = 1,
        DBPSell = 2,
        FinaBuy = 5,
        LoanSell = 6,
        SRKH = 7,
    }
}
