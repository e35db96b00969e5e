using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EntityEnum
{
    public partial class DealOperEntity
    {
        // The order operation way of the Hong Kong leasing-member order screen: 93, the way its
        // orders are sent with (MulitOrderHKLGViewModel), which its order grids list.
        public static int FundMerge { get; set; } = 93;
    }
}
