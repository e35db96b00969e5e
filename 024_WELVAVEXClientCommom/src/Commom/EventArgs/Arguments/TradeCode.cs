/*
 * Holds one StockAccount value typed dynamic, so its type is resolved only at runtime.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs.Arguments
{
    public partial class TradeCode
    {
        public dynamic StockAccount { get; set; }
    }
}
