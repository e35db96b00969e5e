using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public enum AccountType
    {
        // Asset account types (AssetAccoType / AssetAccount.Type): 1 the normal stock account (the order inputs list it as
        // type 1), 2 the futures account (the futures desk's accounts).
        FUTURE = 2,
        STOCK = 1,
        // No code states a number for these: numbered from 100, so that they match no code a record carries.
        COMB = 100,
        COMMODITY,
        FuturesAccount,
        InComeSwap,
        SecuAccount,
        T0,
        TA,
        专户,
    }
}
