// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public partial class StockGroupPosiTradePosiViewModel
    {
        public event global::System.Action OnGridViewDateChange;
        public void DoRefreshCommand() { }
        public void Init() { }
        public void UnInit() { }
    }
}
