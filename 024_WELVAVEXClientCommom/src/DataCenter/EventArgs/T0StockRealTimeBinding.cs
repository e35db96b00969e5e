using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.EventArgs
{
    /// <summary>The T0 order window's quote binding (its colour scheme); no view binds its quote.</summary>
    public partial class T0StockRealTimeBinding
    {
        public bool IsBlackBackGroud { get; set; }
        public void Update(global::WELVAVEX.Client.DataCenter.StockRealTime realTimeData) { }
    }
}
