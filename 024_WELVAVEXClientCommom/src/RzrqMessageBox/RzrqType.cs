using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.RzrqMessageBox
{
    /// <summary>
    /// A liability's kind as the debt records number it (debt_type): 1 financing, 2 securities lending.
    /// </summary>
    public enum RzrqType
    {
        Fin = 1,
        Slo = 2,
    }
}
