/*
 * A hedge flag enum whose only member, Speculation, has the value 0.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Enum
{
    public enum EnumHedgeFlag
    {
        Speculation,
    }
}
