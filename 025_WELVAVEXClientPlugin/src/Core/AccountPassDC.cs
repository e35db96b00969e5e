// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.Core
{
    public partial class AccountPassDC
    {
        public static dynamic Ins { get; set; }
    }
}
