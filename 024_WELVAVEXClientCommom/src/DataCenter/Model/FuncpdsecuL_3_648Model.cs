// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FuncpdsecuL_3_648Model
    {
        public dynamic realize_pandl { get; set; }
        public int stock_code_no { get; set; }
    }
}
