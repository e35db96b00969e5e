/*
 * Declares ten settable properties: compos_qty, compos_ratio and repl_qty are nullable doubles
 * that may be null, three are dynamic and typed only at run time, two are ints, and two hold stock
 * info objects from DataCenter.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ComposStockModel
    {
        public dynamic basket_id { get; set; }
        public double? compos_qty { get; set; }
        public double? compos_ratio { get; set; }
        public dynamic editstyle { get; set; }
        public int Exch_No { get; set; }
        public int Repl_Exch_No { get; set; }
        public double? repl_qty { get; set; }
        public global::WELVAVEX.Client.DataCenter.Data.Basket.TotalStockCodeInfo ReplStockModel { get; set; }
        public dynamic row_id { get; set; }
        public global::WELVAVEX.Client.DataCenter.StockCodeInfo StockModel { get; set; }
    }
}
