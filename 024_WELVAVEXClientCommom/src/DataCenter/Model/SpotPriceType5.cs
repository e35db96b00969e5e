/*
 * Static, settable numbers for eleven price kinds: the sale levels count down from VSale5 at 1 to
 * VSale at 5, the last price is 6, and the purchase levels run from VPurchase at 7 to VPurchase5
 * at 11.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class SpotPriceType5
    {
        public static int VLast { get; set; } = 6;
        public static int VPurchase { get; set; } = 7;
        public static int VPurchase2 { get; set; } = 8;
        public static int VPurchase3 { get; set; } = 9;
        public static int VPurchase4 { get; set; } = 10;
        public static int VPurchase5 { get; set; } = 11;
        public static int VSale { get; set; } = 5;
        public static int VSale2 { get; set; } = 4;
        public static int VSale3 { get; set; } = 3;
        public static int VSale4 { get; set; } = 2;
        public static int VSale5 { get; set; } = 1;
    }
}
