/*
 * Declares one order sub type, MarginTrade, with the value 5.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.TradeModel
{
    public enum TQOrderSubTypeEnum
    {
        MarginTrade = 5,
    }
}
