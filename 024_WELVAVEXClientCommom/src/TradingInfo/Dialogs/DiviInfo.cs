// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class DiviInfo
    {
        public DiviInfo(object item) { }
        public DiviInfo(global::WELVAVEX.Client.DataCenter.Model.FuncclsecuL_3_4Model arg0, global::WELVAVEX.Client.DataCenter.Data.AccountKey key, double value, string dateTypeStr) { }
        public string Opor { get; set; }
        public int GetKey() { return default; }
        public void Update(object cache_item) { }
    }
}
