using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public enum PositionDirection
    {
        // A futures position's long/short type (Longshort_type): 1 long, 2 short (the index position screen sums type 1 as long
        // and 2 as short market value).
        Long = 1,
        Short = 2,
    }
}
