/*
 * Hedge flags with the default enum values: Arbitrage is 0, Hedging 1 and Speculation 2.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public enum HedgeFlagType
    {
        Arbitrage,
        Hedging,
        Speculation,
    }
}
