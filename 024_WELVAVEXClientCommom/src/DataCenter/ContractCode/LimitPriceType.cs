/*
 * One-member enum: 限价 is 0, so it is also the default value.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.ContractCode
{
    public enum LimitPriceType
    {
        限价,
    }
}
