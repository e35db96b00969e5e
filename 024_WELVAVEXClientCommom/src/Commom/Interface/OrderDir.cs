/*
 * Direction codes kept as settable statics, buy 1 and sell 2, so changing one changes it
 * everywhere.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class OrderDir
    {
        public static int eDir_Buy { get; set; } = 1;
        public static int eDir_Sell { get; set; } = 2;
    }
}
