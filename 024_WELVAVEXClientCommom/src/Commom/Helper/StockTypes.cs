// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public enum StockTypes
    {
        国债_普通,
        国债逆回购,
        地方债_普通,
    }
}
