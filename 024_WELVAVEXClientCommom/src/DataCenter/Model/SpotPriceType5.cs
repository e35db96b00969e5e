// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class SpotPriceType5
    {
        public static int VLast { get; set; }
        public static int VPurchase { get; set; }
        public static int VPurchase2 { get; set; }
        public static int VPurchase3 { get; set; }
        public static int VPurchase4 { get; set; }
        public static int VPurchase5 { get; set; }
        public static int VSale { get; set; }
        public static int VSale2 { get; set; }
        public static int VSale3 { get; set; }
        public static int VSale4 { get; set; }
        public static int VSale5 { get; set; }
    }
}
