/*
 * Holds one IsActive flag, false by default until set.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class ParentRadPaneContainer
    {
        public bool IsActive { get; set; }
    }
}
