// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.LDproto
{
    public enum RZRQDirection
    {
        买券还券,
        买券还券专项,
        卖券还款,
        融券卖出,
        融资买入,
    }
}
