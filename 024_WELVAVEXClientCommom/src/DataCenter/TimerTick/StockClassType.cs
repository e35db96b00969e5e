/*
 * A single stock class, BStock, which has the value 0.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.TimerTick
{
    public enum StockClassType
    {
        BStock,
    }
}
