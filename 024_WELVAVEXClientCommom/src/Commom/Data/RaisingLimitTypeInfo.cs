// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Data
{
    public partial class RaisingLimitTypeInfo
    {
        public RaisingLimitTypeInfo(string arg0, string arg1) { }
        public string Limit_type { get; set; }
        public string Name_type { get; set; }
    }
}
