/*
 * An order-sum query type with one member, 所有订单 (all orders), valued 0.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public enum EnumQueryOrderSumType
    {
        所有订单,
    }
}
