// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Data
{
    public partial class CommonData
    {
        public static dynamic LDPassivePriceTypes { get; set; }
    }
}
