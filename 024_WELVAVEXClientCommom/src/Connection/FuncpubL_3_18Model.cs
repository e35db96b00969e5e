/*
 * Reply row that MessageMapping.Parse fills, through Base.GetFuncpubL_3_18Models.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Connection
{
    public partial class FuncpubL_3_18Model
    {
        public string strategy_exec_broker { get; set; }
    }
}
