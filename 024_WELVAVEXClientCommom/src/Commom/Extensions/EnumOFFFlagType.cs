// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public enum EnumOFFFlagType
    {
        OFF_CLOSE,
        OFF_OPEN,
    }
}
