using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.SDK
{
    public enum OrgType
    {
        // The margin desk's accounts: asset account type 5.
        Rzrq = 5,
    }
}
