// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class AccountData
    {
        public dynamic AssetAccount { get; set; }
        public dynamic Capital { get; set; }
        public dynamic ExchGroup { get; set; }
        public dynamic Product { get; set; }
        public bool IsFrozen { get; set; }
        public dynamic GetPosis() { return default; }
    }
}
