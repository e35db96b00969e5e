// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class PosiSyncInfo
    {
        public PosiSyncInfo(global::WELVAVEX.Client.DataCenter.Info.AccountInfo accountInfo) { }
        public int AssetAccoNo { get; set; }
    }
}
