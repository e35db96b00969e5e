// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class CapitSyncConfirmDlgViewModel
    {
        public void ShowConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Info.CapitSyncInfo> capitSyncInfos) { }
    }
}
