/*
 * Named funding-type codes, each member's number set explicitly rather than by its position.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Behavior
{
    public enum TYPFundingType
    {
        产品期初净值 = 10,
        期初净值 = 9,
        期初总值 = 8,
        绝对数量 = 1,
        绝对金额 = 2,
        配资产品期初净值 = 11,
    }
}
