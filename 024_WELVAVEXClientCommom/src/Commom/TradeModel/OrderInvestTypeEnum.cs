// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.TradeModel
{
    public enum OrderInvestTypeEnum
    {
        OptionMarket,
        Speculate,
    }
}
