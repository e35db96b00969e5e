using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public enum StockTypes
    {
        // Security types (StockType): bonds are 21-49, 27 is the repurchase, as the sibling order
        // screens test them (StockType >= 21 && StockType <= 49 && StockType != 27).
        国债_普通 = 21,
        国债逆回购 = 27,
        地方债_普通 = 49,
    }
}
