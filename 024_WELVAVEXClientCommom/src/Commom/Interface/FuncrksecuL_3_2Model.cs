/*
 * One stock's weight within an index: it can be matched to FuncrksecuL_3_1Model rows by index_no,
 * and it names the stock by exchange, code and number.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class FuncrksecuL_3_2Model
    {
        public int exch_no { get; set; }
        public int index_no { get; set; }
        public string stock_code { get; set; }
        public int stock_code_no { get; set; }
        public double weight_ratio { get; set; }
        public double weight_value { get; set; }
    }
}
