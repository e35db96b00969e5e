// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class GridParamDlgViewModel
    {
        public GridParamDlgViewModel(string arg0, global::Telerik.Windows.Controls.RadGridView gridView) { }
        public GridParamDlgViewModel(string arg0, global::Telerik.Windows.Controls.RadGridView spotGridView, object arg2) { }
        public void DoSave() { }
    }
}
