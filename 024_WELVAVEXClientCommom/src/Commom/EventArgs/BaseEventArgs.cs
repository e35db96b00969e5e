// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class BaseEventArgs
    {
        public global::WELVAVEX.Client.Commom.EventArgs._clientType ClientType { get; set; }
    }
}
