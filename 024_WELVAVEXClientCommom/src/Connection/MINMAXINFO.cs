// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Connection
{
    public partial class MINMAXINFO
    {
        public dynamic ptMaxPosition { get; set; }
        public dynamic ptMaxSize { get; set; }
    }
}
