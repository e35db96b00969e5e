using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom
{
    /// <summary>The basket screens' direction styles; no view shows them (their views bind no BackgroundBrush), so they stay null.</summary>
    public partial class LDStyle
    {
        public static global::System.Windows.Style BuyBorderStock { get; set; }
        public static global::System.Windows.Style EmptyBorderStock { get; set; }
        public static global::System.Windows.Style SellBorderStock { get; set; }
        public static global::System.Windows.Style TargetBorderStock { get; set; }
    }
}
