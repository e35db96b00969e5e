// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public enum ExchangeEnum
    {
        HKsz,
        SHsz,
        SSE,
        沪港通,
        深港通,
    }
}
