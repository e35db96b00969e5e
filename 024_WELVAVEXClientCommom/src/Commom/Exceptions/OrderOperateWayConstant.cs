using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Exceptions
{
    public partial class OrderOperateWayConstant
    {
        // The order operation way (order_oper_way) of the reverse repo screen's orders: 18, the way
        // that the repurchase order grid (ReverseRepoOrderInfoView) lists and the reverse repo commands carry.
        public static int Back_Opera_Enter { get; set; } = 18;
    }
}
