// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.BaseDataTypes
{
    public partial class LDStockOppositeHintViewModel
    {
        public void ShowOrderInfoRsps(object conditionOrderInfo, int arg1, int arg2, object stock_Opposite) { }
    }
}
