using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.TradeModel
{
    public enum OrderDirectionEnum
    {
        // Order directions as order_dir carries them: 1 buy, 2 sell (also HKRateDC's rate kinds).
        Buy = 1,
        Sell = 2,
        // No code states a number for these: numbered from 100, so that they match no code a record carries.
        RedemptionFund = 100,
    }
}
