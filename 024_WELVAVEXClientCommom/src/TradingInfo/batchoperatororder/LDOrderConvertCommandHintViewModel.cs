// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.batchoperatororder
{
    public partial class LDOrderConvertCommandHintViewModel
    {
        public void ShowOrderInfoRsps(object operaRecords, int arg1, int arg2) { }
        public void ShowOrderInfoRsps(object convertOrderInfos) { }
    }
}
