/*
 * Four values, numbered 0 to 3 in the order listed.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.Interface
{
    public enum SetOrderQtyType
    {
        AvailableAmtPercent,
        Leverage,
        MultipleAmtPercent,
        RefundAssetProportion,
    }
}
