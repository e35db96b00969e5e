// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.TradeModel
{
    public enum BasketStrategyNumTypeEnum
    {
        AssetChange,
        DailyFundShare,
        FixedAmt,
        FundShare,
        PositionNum,
        ProductFundShare,
        SellerPosition,
        T2Position,
    }
}
