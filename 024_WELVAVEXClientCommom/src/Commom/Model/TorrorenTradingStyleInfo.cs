/*
 * A single static, dynamically typed Qty_type, shared by all its users and null until set.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public partial class TorrorenTradingStyleInfo
    {
        public static dynamic Qty_type { get; set; }
    }
}
