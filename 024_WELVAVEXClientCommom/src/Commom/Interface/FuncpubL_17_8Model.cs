/*
 * Holds a single reply field, mach_time, as an int with no conversion or checks.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class FuncpubL_17_8Model
    {
        public int mach_time { get; set; }
    }
}
