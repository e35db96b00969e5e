/*
 * Six members numbered 0 to 5 in declaration order, because none sets a value; reordering them
 * renumbers them.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public enum MenuType
    {
        ClientMenu_TradingPannerSHA,
        ClientMenu_TradingPannerSHGC,
        ClientMenu_TradingPannerSHSumOrder,
        ClientMenu_TradingPannerSZA,
        ClientMenu_TradingPannerSZGc,
        ClientMenu_TradingPannerSZSumOrder,
    }
}
