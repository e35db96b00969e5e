/*
 * Lists seventeen price choices; with no explicit values they number from zero in declaration
 * order, so EBuyPriceQueueOp1 is 0 and EUp is 16.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.ServiceContracts.MessageContracts
{
    public enum EPriceStatus
    {
        EBuyPriceQueueOp1,
        EBuyPriceQueueOp2,
        EBuyPriceQueueOp3,
        EBuyPriceQueueOp4,
        EBuyPriceQueueOp5,
        EDown,
        ELimited,
        EMarket,
        EMean,
        ENewest,
        EPreClose,
        ESellPriceQueueOp1,
        ESellPriceQueueOp2,
        ESellPriceQueueOp3,
        ESellPriceQueueOp4,
        ESellPriceQueueOp5,
        EUp,
    }
}
