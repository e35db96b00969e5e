// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public enum ExchType
    {
        EXCH_SS,
        EXCH_SZ,
        沪港通,
        深港通,
    }
}
