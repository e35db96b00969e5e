// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public partial class CombInfoDC
    {
        public static dynamic Ins { get; set; }
    }
}
