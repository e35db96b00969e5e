// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.MsgDC
{
    public partial class MenuInfo
    {
        public dynamic MenuName { get; set; }
        public dynamic MenuNo { get; set; }
    }
}
