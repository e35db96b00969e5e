// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs.Arguments
{
    public enum LngShortType
    {
        LONG,
        SHORT,
    }
}
