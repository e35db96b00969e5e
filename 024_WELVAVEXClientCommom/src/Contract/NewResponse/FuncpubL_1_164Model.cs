/*
 * Row model pairing a stock_code string with a double quot_calc_unit value.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public partial class FuncpubL_1_164Model
    {
        public double quot_calc_unit { get; set; }
        public string stock_code { get; set; }
    }
}
