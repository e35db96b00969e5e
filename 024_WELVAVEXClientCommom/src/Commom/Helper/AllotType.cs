// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public enum AllotType
    {
        AvailableAmt,
        Average,
        AVERAGE_PARTICIPATION,
        AVERAGE_PARTICIPATION_VALUE,
        AverageAllot,
        EvenDistribution,
        FINANCE_ALLOCATION,
        NAV_ALLOCATION,
        NetAssetWeight,
        PORTFOLIO_AVAILABLE_QTY_ALLOCATION,
        PORTFOLIO_POSI_QTY_ALLOCATION,
        POSI_QTY_ALLOCATION,
        Position,
        PositionBalance,
        PositionWeight,
        UserWeight,
        Weight,
        WEIGHT_ALLOCATION,
        WeightRatio,
    }
}
