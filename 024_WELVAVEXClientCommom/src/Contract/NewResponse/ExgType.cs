using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public enum ExgType
    {
        // Exchange numbers (exch_no): 1 Shanghai, 2 Shenzhen (the dictionary's exch_no).
        SH = 1,
        SZ = 2,
        // No code states a number for these: numbered from 100, so that they match no code a record carries.
        ACC_NEEQ = 100,
        HK,
        NQ,
    }
}
