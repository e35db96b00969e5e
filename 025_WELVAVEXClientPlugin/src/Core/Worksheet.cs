// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.Core
{
    public partial class Worksheet
    {
        public dynamic AllocatedRange { get; set; }
        public string Name { get; set; }
        public dynamic Range { get; set; }
    }
}
