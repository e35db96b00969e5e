/*
 * A partial class holding two double amounts, strike_capt_amt and strike_releas_amt.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class FuncrptL_4_116Model
    {
        public double strike_capt_amt { get; set; }
        public double strike_releas_amt { get; set; }
    }
}
