/*
 * An enum with one member, ACCOUNT_TYPE, whose value is zero.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.ViewConfig
{
    public enum TradeAccoutType
    {
        ACCOUNT_TYPE,
    }
}
