/*
 * Allotment ways as numbers, with several names for one number: 1, 2 and 4 have four names each
 * and 3 has three. Comparing against any name with the same number matches, and turning the value
 * back into text may give any of its names.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public enum AllotType
    {
        AvailableAmt = 2,
        Average = 1,
        AVERAGE_PARTICIPATION = 1,
        AVERAGE_PARTICIPATION_VALUE = 100,
        AverageAllot = 4,
        EvenDistribution = 1,
        FINANCE_ALLOCATION = 7,
        NAV_ALLOCATION = 3,
        NetAssetWeight = 3,
        PORTFOLIO_AVAILABLE_QTY_ALLOCATION = 6,
        PORTFOLIO_POSI_QTY_ALLOCATION = 5,
        POSI_QTY_ALLOCATION = 4,
        Position = 4,
        PositionBalance = 1,
        PositionWeight = 4,
        UserWeight = 2,
        Weight = 2,
        WEIGHT_ALLOCATION = 2,
        WeightRatio = 3,
    }
}
