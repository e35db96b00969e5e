/*
 * Three values of one command, with the batch number and operator typed dynamic and the id held as
 * a string.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class SwitchCommandInfo
    {
        public dynamic Comm_Batch_No { get; set; }
        public string Command_id_str { get; set; }
        public dynamic Command_operator { get; set; }
    }
}
