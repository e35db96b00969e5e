// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class CombPosiData
    {
        public dynamic Code { get; set; }
        public bool IsShow { get; set; }
    }
}
