using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public enum FutuPositionLongShortType
    {
        // A futures position's long/short type: 2 short (1 long).
        ShortActionType = 2,
    }
}
