// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Connection
{
    public partial class RECT
    {
        public dynamic bottom { get; set; }
        public dynamic left { get; set; }
        public dynamic right { get; set; }
        public dynamic top { get; set; }
    }
}
