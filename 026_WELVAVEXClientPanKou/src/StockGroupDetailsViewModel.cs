// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.PanKou
{
    public partial class StockGroupDetailsViewModel
    {
        public void DoAddCommand() { }
        public void Init() { }
        public void SetGridView(object grid) { }
    }
}
