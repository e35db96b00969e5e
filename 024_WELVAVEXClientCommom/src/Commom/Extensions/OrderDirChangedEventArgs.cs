// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public partial class OrderDirChangedEventArgs
    {
        public global::WELVAVEX.Client.Commom.EventArgs._clientType ClientType { get; set; }
        public int OrderDir { get; set; }
    }
}
