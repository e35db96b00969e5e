/*
 * Open is 1 and Close is 2. Both are static and settable, so any assignment changes the value for
 * every reader in the program.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class PositionOpenClose
    {
        public static int Close { get; set; } = 2;
        public static int Open { get; set; } = 1;
    }
}
