// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    public partial class ProductInfoDataCenter
    {
        public static global::WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper.ProductInfoDataCenter Instance { get; set; }
        public event global::System.Action<bool, string> OnProductInfoRecevied;
        public void Init() { }
    }
}
