using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.MessageBox
{
    public partial class CurrentCommandDistributeSumEventArgs
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.EventArgs.CommInfo> CommInfos { get; set; }
        public int OperatorID { get; set; }
    }
}
