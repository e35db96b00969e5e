// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class PosiSyncConfirmDlgViewModel
    {
        public void ShowConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Info.PosiSyncInfo> posiSyncInfos) { }
    }
}
