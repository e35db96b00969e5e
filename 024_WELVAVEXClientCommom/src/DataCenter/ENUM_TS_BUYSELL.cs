using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public enum ENUM_TS_BUYSELL
    {
        // Order directions as order_dir carries them: 1 buy, 2 sell (the T0 algorithm screens name a row's Direction through
        // the dictionary's order_dir, whose buy and sell the order screens send as 1 and 2).
        ENUM_TS_BUY = 1,
        ENUM_TS_SELL = 2,
    }
}
