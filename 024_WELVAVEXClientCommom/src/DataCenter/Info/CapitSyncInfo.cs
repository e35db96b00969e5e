// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class CapitSyncInfo
    {
        public CapitSyncInfo(global::WELVAVEX.Client.DataCenter.Info.AccountInfo accountInfo) { }
        public CapitSyncInfo(object opor_co_no, int product_No, string product_Name, int assetAccoNo, string assetAccoName) { }
        public int AssetAccoNo { get; set; }
    }
}
