// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class GridFieldManager
    {
        public static void InitGridField(string arg0, global::Telerik.Windows.Controls.RadGridView gridView) { }
    }
}
