// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Behavior
{
    public enum TYPFundingType
    {
        产品期初净值,
        期初净值,
        期初总值,
        绝对数量,
        绝对金额,
        配资产品期初净值,
    }
}
