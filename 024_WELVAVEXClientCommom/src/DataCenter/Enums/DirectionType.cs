// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Enums
{
    public enum DirectionType
    {
        Buy,
        Sale,
    }
}
