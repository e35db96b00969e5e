/*
 * Holds one dynamic field, strategy_exec_broker, typed only at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Data
{
    public partial class FuncpubL_3_323Model
    {
        public dynamic strategy_exec_broker { get; set; }
    }
}
