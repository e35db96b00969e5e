/*
 * Declares one security type, A股, with the value 1.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Telerik
{
    public enum SecuType
    {
        A股 = 1,
    }
}
