using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    /// <summary>
    /// The price an option order takes from the quote (its price type; 0 is the last price): the
    /// counter side's first price, or its own side's first price.
    /// </summary>
    public enum OrderTypeEnum
    {
        ContrcFirstPrice = 1,
        ContrcSecondPrice = 2,
    }
}
