// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Behavior
{
    public partial class PingYinHelper
    {
        public static string GetFirstSpell(object product_Name) { return default; }
    }
}
