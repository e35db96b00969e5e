// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public partial class GridViewExportHelper
    {
        public void Export(global::Telerik.Windows.Controls.RadGridView gridView, object arg1) { }
    }
}
