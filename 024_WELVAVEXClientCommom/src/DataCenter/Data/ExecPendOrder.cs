// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class ExecPendOrder
    {
        public static dynamic Ins { get; set; }
    }
}
