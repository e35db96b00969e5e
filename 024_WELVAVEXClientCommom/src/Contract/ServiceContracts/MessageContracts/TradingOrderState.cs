/*
 * Eight order states numbered 0 to 7 in order; BlockSuccess, 0, is the default value.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.ServiceContracts.MessageContracts
{
    public enum TradingOrderState
    {
        BlockSuccess,
        Fail,
        OrderNotFind,
        Return,
        Sent,
        Stop,
        Success,
        Verify_Failed,
    }
}
