// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom
{
    public partial class LDStyle
    {
        public static global::System.Windows.Style BuyBorderStock { get; set; }
        public static global::System.Windows.Style EmptyBorderStock { get; set; }
        public static global::System.Windows.Style SellBorderStock { get; set; }
        public static global::System.Windows.Style TargetBorderStock { get; set; }
    }
}
