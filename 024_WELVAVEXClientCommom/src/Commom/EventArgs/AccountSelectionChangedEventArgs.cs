// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class AccountSelectionChangedEventArgs
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.Commom.EventArgs.AccountBaseInfo> AccountInfoList { get; set; }
        public global::WELVAVEX.Client.Commom.EventArgs._clientType ClientType { get; set; }
    }
}
