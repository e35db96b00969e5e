/*
 * Holds one shared, settable static number, Rzrq, starting at 4.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class MenuBackColor
    {
        public static int Rzrq { get; set; } = 4;
    }
}
