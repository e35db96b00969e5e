/*
 * Declares eight settable properties; compos_qty, compos_ratio and repl_qty are non-nullable
 * doubles here, unlike in ComposStockModel, so an unset value reads as 0 rather than null.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class FunctdsecuL_1_24Model
    {
        public ulong basket_id { get; set; }
        public double compos_qty { get; set; }
        public double compos_ratio { get; set; }
        public int exch_no { get; set; }
        public double repl_qty { get; set; }
        public dynamic repl_stock_code_no { get; set; }
        public dynamic row_id { get; set; }
        public int stock_code_no { get; set; }
    }
}
