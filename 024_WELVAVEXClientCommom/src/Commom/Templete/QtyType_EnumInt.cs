using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Templete
{
    public partial class QtyType_EnumInt
    {
        // The order inputs' quantity types (ORDERQTYTYPE): 1 absolute quantity, 2 absolute amount.
        public static int QtyType_Amount { get; set; } = 2;
        public static int QtyType_Volume { get; set; } = 1;
    }
}
