// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class StockAlgorithmMotherOrderParamDlgViewModel
    {
        public static global::System.Collections.Generic.Dictionary<string, string> GetOrderParamSettingsDict(object stockAlgorithmMotherOrderParamSettings) { return default; }
    }
}
