/*
 * Enum with a single member, Mortgage, whose value is zero.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradandQuery.ViewModel
{
    public enum AfInvestType
    {
        Mortgage,
    }
}
