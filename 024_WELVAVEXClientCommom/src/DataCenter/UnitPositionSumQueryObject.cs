/*
 * Position totals: current quantity, cost amount and floating profit and loss, each a double.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class UnitPositionSumQueryObject
    {
        public double cost_amt { get; set; }
        public double curr_qty { get; set; }
        public double float_pandl { get; set; }
    }
}
