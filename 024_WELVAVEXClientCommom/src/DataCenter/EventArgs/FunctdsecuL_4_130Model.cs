/*
 * A row that carries an order direction and an unsigned 64-bit order id.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.EventArgs
{
    public partial class FunctdsecuL_4_130Model
    {
        public int order_dir { get; set; }
        public ulong order_id { get; set; }
    }
}
