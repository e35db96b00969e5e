// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.EventArgs
{
    public partial class FunctdsecuL_6_33Model
    {
        public double avail_amt { get; set; }
    }
}
