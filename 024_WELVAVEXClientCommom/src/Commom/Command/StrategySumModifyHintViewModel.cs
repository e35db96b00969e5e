// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Command
{
    public partial class StrategySumModifyHintViewModel
    {
        public void ShowOrderInfoRsps(object arg0) { }
    }
}
