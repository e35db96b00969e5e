// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class AccountGroupEvent
    {
        public dynamic GroupInfo { get; set; }
    }
}
