// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Templete
{
    public partial class QtyType_EnumInt
    {
        public static int QtyType_Amount { get; set; }
        public static int QtyType_Volume { get; set; }
    }
}
