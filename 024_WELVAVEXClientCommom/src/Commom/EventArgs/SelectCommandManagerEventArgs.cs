using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class SelectCommandManagerEventArgs
    {
        public string CommandidList { get; set; }
        public int OperatorID { get; set; }
    }
}
