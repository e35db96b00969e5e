/*
 * One settable static number, VMarket, set to 12, just above SpotPriceType5's range of 1 to 11.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class SpotPriceTypeSimple
    {
        public static int VMarket { get; set; } = 12;
    }
}
