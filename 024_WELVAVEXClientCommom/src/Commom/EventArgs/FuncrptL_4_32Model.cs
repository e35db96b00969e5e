// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class FuncrptL_4_32Model
    {
        public dynamic exch_group_no { get; set; }
        public dynamic nav_asset { get; set; }
        public dynamic pd_no { get; set; }
    }
}
