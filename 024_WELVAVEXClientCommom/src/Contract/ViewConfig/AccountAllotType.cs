/*
 * Seven members numbered 0 to 6 in order; AllotType_Acct is 0 and thus the default.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.ViewConfig
{
    public enum AccountAllotType
    {
        AllotType_Acct,
        AllotType_Avg,
        AllotType_None,
        SWITCH_RATIO_AVAIL,
        SWITCH_RATIO_FIRSTASSETS,
        SWITCH_RATIO_NET,
        SWITCH_RATIO_POSITION,
    }
}
