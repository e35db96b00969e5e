/*
 * Two static brushes for buy and sell borders, settable from anywhere and null until assigned.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Component
{
    public partial class LDColor
    {
        public static global::System.Windows.Media.Brush BuyBorderBrush { get; set; }
        public static global::System.Windows.Media.Brush SellBorderBrush { get; set; }
    }
}
