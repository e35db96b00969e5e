/*
 * Restrict is 1, Reset 2; default(EnableType), 0, has no name.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Core.DataModel
{
    public enum EnableType
    {
        Reset = 2,
        Restrict = 1,
    }
}
