// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.ClientPlugin
{
    public partial class GridViewExportHelper
    {
        public void Export(global::WELVAVEX.Client.DataCenter.RadGridView gridView, object arg1) { }
    }
}
