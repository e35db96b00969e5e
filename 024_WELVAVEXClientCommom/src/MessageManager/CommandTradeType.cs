/*
 * Two command trade kinds: BasketHedgingCommand is 0 and FutuStockHedging is 1.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public enum CommandTradeType
    {
        BasketHedgingCommand,
        FutuStockHedging,
    }
}
