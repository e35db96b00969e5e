// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Exceptions
{
    public partial class OrderOperateWayConstant
    {
        public static int Back_Opera_Enter { get; set; }
    }
}
