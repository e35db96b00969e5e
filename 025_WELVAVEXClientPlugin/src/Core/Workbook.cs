// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.Core
{
    public partial class Workbook
    {
        public dynamic Worksheets { get; set; }
        public void SaveToFile(string path, object version2010) { }
    }
}
