using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.BizException
{
    public enum DM_LngshtType
    {
        // A futures position's long/short type: 1 long, 2 short (as PositionDirection).
        dml_Long = 1,
        dml_Short = 2,
    }
}
