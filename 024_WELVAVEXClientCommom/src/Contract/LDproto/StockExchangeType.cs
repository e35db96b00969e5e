// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.LDproto
{
    public enum StockExchangeType
    {
        HKGT,
        HSGT,
        NEEQ,
        上交所,
        深交所,
    }
}
