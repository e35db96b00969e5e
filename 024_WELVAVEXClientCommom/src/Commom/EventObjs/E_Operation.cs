// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventObjs
{
    public enum E_Operation
    {
        BUKH,
        DBPBuy,
        DBPSell,
        FinaBuy,
        LoanSell,
        SRKH,
    }
}
