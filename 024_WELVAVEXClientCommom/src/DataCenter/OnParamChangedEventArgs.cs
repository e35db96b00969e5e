// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class OnParamChangedEventArgs
    {
        public global::WELVAVEX.Client.Commom.EventArgs._clientType ClientType { get; set; }
    }
}
