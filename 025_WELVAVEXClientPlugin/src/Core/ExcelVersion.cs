// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.Core
{
    public partial class ExcelVersion
    {
        public static dynamic Version2010 { get; set; }
    }
}
