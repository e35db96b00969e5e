// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public enum ExchangeType
    {
        CoZC,
        SH,
        三板,
        沪,
    }
}
