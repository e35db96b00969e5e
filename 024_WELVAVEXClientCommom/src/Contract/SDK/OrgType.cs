// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.SDK
{
    public enum OrgType
    {
        Rzrq,
    }
}
