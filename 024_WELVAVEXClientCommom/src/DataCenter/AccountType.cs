// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public enum AccountType
    {
        COMB,
        COMMODITY,
        FUTURE,
        FuturesAccount,
        InComeSwap,
        SecuAccount,
        STOCK,
        T0,
        TA,
        专户,
    }
}
