// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.TradeModel
{
    public enum AssetTypeEnum
    {
        MarginType,
    }
}
