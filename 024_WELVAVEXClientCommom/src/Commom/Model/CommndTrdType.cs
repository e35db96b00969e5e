using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public enum CommndTrdType
    {
        // The hedge record's trade type (comm_trd_type) of a futures-and-spot command: 1, as the
        // command confirm keeps it (the order confirm keeps its orders' records under 2).
        conditional_orders = 1,
    }
}
