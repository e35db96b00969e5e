// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public enum MenuIdEnum
    {
        GGRZ,
    }
}
