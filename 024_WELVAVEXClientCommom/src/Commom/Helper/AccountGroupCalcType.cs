using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public enum AccountGroupCalcType
    {
        // An account group type. No code states the number: numbered from 100, so that it matches
        // no group type a record carries (the margin screen lists its ordinary groups).
        GGRZ = 100,
    }
}
