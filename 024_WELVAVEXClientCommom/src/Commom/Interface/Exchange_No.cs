/*
 * A settable static SHF that starts at 12, so any assignment changes it for every reader.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class Exchange_No
    {
        public static int SHF { get; set; } = 12;
    }
}
