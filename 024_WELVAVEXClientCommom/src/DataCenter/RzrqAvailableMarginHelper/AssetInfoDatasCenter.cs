// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    public partial class AssetInfoDatasCenter
    {
        public static global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.AssetInfoDatasCenter Instance { get; set; }
        public event global::System.Action<bool, string> OnAssetInfoRecevied;
        public void Init() { }
    }
}
