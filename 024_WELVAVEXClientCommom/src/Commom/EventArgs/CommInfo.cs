/*
 * Holds a command batch number plus executor and operator values typed dynamic, so they are
 * checked only at runtime.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class CommInfo
    {
        public int Comm_Batch_No { get; set; }
        public dynamic Command_executor { get; set; }
        public dynamic Command_operator { get; set; }
    }
}
