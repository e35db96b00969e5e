/*
 * Lists the basket strategy quantity kinds by their numeric codes. The values are explicit and
 * have gaps, so they do not follow declaration order or positions.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.TradeModel
{
    public enum BasketStrategyNumTypeEnum
    {
        AssetChange = 27,
        DailyFundShare = 9,
        FixedAmt = 2,
        FundShare = 3,
        PositionNum = 4,
        ProductFundShare = 11,
        SellerPosition = 5,
        T2Position = 23,
    }
}
