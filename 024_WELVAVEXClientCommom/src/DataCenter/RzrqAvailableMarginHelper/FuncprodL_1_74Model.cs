// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    public partial class FuncprodL_1_74Model
    {
        public dynamic pass_no { get; set; }
    }
}
