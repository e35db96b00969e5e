/*
 * Numbers the two deal directions: Buy as 1 and Sell as 2.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.TradeModel
{
    public enum ZeroDealEnum
    {
        Buy = 1,
        Sell = 2,
    }
}
