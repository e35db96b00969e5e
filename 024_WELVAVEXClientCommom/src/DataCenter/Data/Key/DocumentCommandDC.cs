// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Key
{
    public partial class DocumentCommandDC
    {
        public static dynamic Ins { get; set; }
    }
}
