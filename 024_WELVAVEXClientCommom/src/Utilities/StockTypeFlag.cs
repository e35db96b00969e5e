using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Utilities
{
    public enum StockTypeFlag
    {
        // The exchange the hedging screen looks the index codes up on: 1 Shanghai (its command twin tests 000300 on SHMarket, 1).
        Stock = 1,
    }
}
