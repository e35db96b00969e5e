using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public enum SelectStockType
    {
        All,
    }
}
