using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// The fee terms of a reverse repo code for one asset account: the fee of a quantity is
    /// amt_ratio * quantity * par_value + amt_value, kept between min_fee and max_fee.
    /// </summary>
    public partial class ReverseFeeFactor
    {
        public int asset_acco_no { get; set; }
        public string stock_code { get; set; }
        public int stock_code_no { get; set; }
        public int exch_no { get; set; }
        public double amt_ratio { get; set; }
        public double par_value { get; set; }
        public double amt_value { get; set; }
        public double min_fee { get; set; }
        public double max_fee { get; set; }
    }
}
