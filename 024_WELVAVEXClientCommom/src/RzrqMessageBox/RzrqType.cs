// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.RzrqMessageBox
{
    public enum RzrqType
    {
        Fin,
        Slo,
    }
}
