// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class DcManager
    {
        public static dynamic GetInstance() { return default; }
    }
}
