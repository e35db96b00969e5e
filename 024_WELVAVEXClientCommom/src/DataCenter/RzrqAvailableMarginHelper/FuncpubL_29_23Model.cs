// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    public partial class FuncpubL_29_23Model
    {
        public double fina_marg_ratio { get; set; }
        public double secu_loan_marg_ratio { get; set; }
    }
}
