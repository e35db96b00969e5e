// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class GridParamDlgViewModel
    {
        public GridParamDlgViewModel(string arg0, global::WELVAVEX.Client.DataCenter.RadGridView gridView) { }
        public GridParamDlgViewModel(string arg0, global::WELVAVEX.Client.DataCenter.RadGridView spotGridView, object arg2) { }
        public void DoSave() { }
    }
}
