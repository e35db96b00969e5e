// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Message
{
    public partial class DistributeCode
    {
        public static dynamic AccountFalseType { get; set; }
        public const string AllotType = "AllotType";
        public const string QtyType = "QtyType";
        public static dynamic SellZeroMethod { get; set; }
        public const string TraderDir = "TraderDir";
    }
}
