// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FuncpdsecuL_3_647Model
    {
        public dynamic occur_qty { get; set; }
        public int stock_code_no { get; set; }
    }
}
