// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Core.DataModel
{
    public enum EnableType
    {
        Reset,
        Restrict,
    }
}
