/*
 * An event-argument type that adds no data of its own to the base EventArgs.
 */
using WELVAVEX.Client.DataCenter;
using System;

namespace WELVAVEX.Client.Rzrq
{
    public class DirectRepaymentVoucherAccountEventArg : EventArgs
    {
    }
}
