/*
 * Lists fifteen product switch price kinds; no member sets a value, so each takes its place from
 * zero in the listed order, and inserting or moving a member renumbers those after it.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.ViewConfig
{
    public enum ProductSwitchPriceType
    {
        SWITCH_PRICE_FIVE_B,
        SWITCH_PRICE_FIVE_S,
        SWITCH_PRICE_FOUR_B,
        SWITCH_PRICE_FOUR_S,
        SWITCH_PRICE_LIMIT,
        SWITCH_PRICE_MARKET,
        SWITCH_PRICE_NEW,
        SWITCH_PRICE_ONE_B,
        SWITCH_PRICE_ONE_S,
        SWITCH_PRICE_THREE_B,
        SWITCH_PRICE_THREE_S,
        SWITCH_PRICE_TWO_B,
        SWITCH_PRICE_TWO_S,
        SWITCH_STOCK_PRICE_DOWN,
        SWITCH_STOCK_PRICE_UP,
    }
}
