// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public enum OrderOperKindConstType
    {
        BasketBuyOrderView,
        BasketSellOrderView,
        BondOrderView,
        CentralizedNormalOrderView,
        CentralizedOrderView,
        CommandOrderView,
        DocOrderNormalView,
        DocOrderView,
        DocStrategyView,
        HighNavOrderView,
        MultHKNormalOrderView,
        MultHKOrderView,
        MultNormalOrderView,
        MultOrderView,
        MultRZRQNormalOrderView,
        MultRZRQOrderView,
        RZRQCommandOrderView,
        SingleView,
        StrategyView,
        SwithCommandOrderView,
        SwithOrderView,
        T0OrderView,
    }
}
