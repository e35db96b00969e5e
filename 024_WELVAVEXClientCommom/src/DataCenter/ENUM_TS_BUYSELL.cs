// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public enum ENUM_TS_BUYSELL
    {
        ENUM_TS_BUY,
        ENUM_TS_SELL,
    }
}
