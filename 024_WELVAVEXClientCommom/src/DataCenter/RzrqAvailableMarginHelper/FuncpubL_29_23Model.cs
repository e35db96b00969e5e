/*
 * A plain data row with no logic: four integer numbers (co_no, exch_no, pass_no, stock_code_no)
 * and two ratios held as doubles, fina_marg_ratio and secu_loan_marg_ratio.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    public partial class FuncpubL_29_23Model
    {
        public int co_no { get; set; }
        public int exch_no { get; set; }
        public double fina_marg_ratio { get; set; }
        public int pass_no { get; set; }
        public double secu_loan_marg_ratio { get; set; }
        public int stock_code_no { get; set; }
    }
}
