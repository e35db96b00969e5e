/*
 * A reply row whose only field is strategy_exec_broker, typed dynamic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FuncpubL_3_305Model
    {
        public dynamic strategy_exec_broker { get; set; }
    }
}
