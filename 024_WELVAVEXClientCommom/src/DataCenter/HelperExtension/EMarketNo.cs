// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.HelperExtension
{
    public enum EMarketNo
    {
        SH_C2,
        SZ_C2,
    }
}
