// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.EventArgs
{
    public partial class T0StockRealTimeBinding
    {
        public bool IsBlackBackGroud { get; set; }
    }
}
