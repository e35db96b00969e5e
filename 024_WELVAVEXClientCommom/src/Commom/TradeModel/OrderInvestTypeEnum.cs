/*
 * Declares two invest types: Speculate with the value 1 and OptionMarket with 100.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.TradeModel
{
    public enum OrderInvestTypeEnum
    {
        OptionMarket = 100,
        Speculate = 1,
    }
}
