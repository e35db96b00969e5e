// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class CodeData
    {
        public global::WELVAVEX.Client.DataCenter.Data.CodeInfo CodeInfo { get; set; }
        public global::WELVAVEX.Client.DataCenter.Info.StockMarketData Maket { get; set; }
        public dynamic GetPosis() { return default; }
    }
}
