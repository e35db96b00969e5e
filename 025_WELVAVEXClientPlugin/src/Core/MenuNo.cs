/*
 * One settable static menu number, Aggregatecommand, left at the int default 0.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.Core
{
    public partial class MenuNo
    {
        public static int Aggregatecommand { get; set; }
    }
}
