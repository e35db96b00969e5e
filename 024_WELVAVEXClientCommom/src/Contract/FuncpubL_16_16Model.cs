/*
 * A partial row model for ask-side figures: three average prices, an unnumbered executed quantity
 * plus six numbered ones, and exchange, direction and stock code.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class FuncpubL_16_16Model
    {
        public double ask_avg_price1 { get; set; }
        public double ask_avg_price2 { get; set; }
        public double ask_avg_price3 { get; set; }
        /// <summary>
        /// Being ulong, these quantities cannot hold negatives.
        /// </summary>
        public ulong ask_exec_qty { get; set; }
        public ulong ask_exec_qty1 { get; set; }
        public ulong ask_exec_qty2 { get; set; }
        public ulong ask_exec_qty3 { get; set; }
        public ulong ask_exec_qty4 { get; set; }
        public ulong ask_exec_qty5 { get; set; }
        public ulong ask_exec_qty6 { get; set; }
        /// <summary>
        /// These are dynamic: their type is whatever value is assigned, checked only at run time.
        /// </summary>
        public dynamic exch_no { get; set; }
        public dynamic order_dir { get; set; }
        public dynamic stock_code { get; set; }
    }
}
