/*
 * Holds AStock as a settable static starting at 1, so one value is shared by all callers.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Enums
{
    public partial class Stocktype
    {
        public static int AStock { get; set; } = 1;
    }
}
