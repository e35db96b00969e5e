/*
 * Declares a single asset type, MarginType, numbered 100.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.TradeModel
{
    public enum AssetTypeEnum
    {
        MarginType = 100,
    }
}
