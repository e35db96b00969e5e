/*
 * Declares one exchange number, IB, with the value 100.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.TradeModel
{
    public enum ExchangeNoEnum
    {
        IB = 100,
    }
}
