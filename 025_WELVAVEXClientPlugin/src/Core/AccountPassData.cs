/*
 * A trading pass: its number and display name, as AccountPassDC fills them.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.Core
{
    public partial class AccountPassData
    {
        public string PassName { get; set; }
        public int PassNo { get; set; }
    }
}
