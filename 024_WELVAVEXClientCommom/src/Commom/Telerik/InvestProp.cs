/*
 * Exposes Normal as a settable static value that starts at 1.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Telerik
{
    public partial class InvestProp
    {
        public static int Normal { get; set; } = 1;
    }
}
