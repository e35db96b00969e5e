/*
 * Holds one process-wide static int, Rzrq, which defaults to 0.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.CommandCommon
{
    public partial class MyKeyCode
    {
        public static int Rzrq { get; set; }
    }
}
