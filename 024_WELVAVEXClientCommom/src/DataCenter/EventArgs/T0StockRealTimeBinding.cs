// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.EventArgs
{
    public partial class T0StockRealTimeBinding
    {
        public bool IsBlackBackGroud { get; set; }
        public void Update(global::WELVAVEX.Client.DataCenter.StockRealTime realTimeData) { }
    }
}
