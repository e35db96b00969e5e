// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class SelectCommandManagerEventArgs
    {
        public string CommandidList { get; set; }
        public int OperatorID { get; set; }
    }
}
