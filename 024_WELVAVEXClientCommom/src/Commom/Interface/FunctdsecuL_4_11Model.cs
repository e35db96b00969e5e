/*
 * Pairs an order's ulong order_id with its int order_dir.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class FunctdsecuL_4_11Model
    {
        public int order_dir { get; set; }
        public ulong order_id { get; set; }
    }
}
