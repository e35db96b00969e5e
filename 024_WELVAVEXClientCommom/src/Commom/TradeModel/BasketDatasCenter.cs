// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.TradeModel
{
    public partial class BasketDatasCenter
    {
        public dynamic AllStockCodeInfos { get; set; }
        public static global::WELVAVEX.Client.Commom.TradeModel.BasketDatasCenter Instance { get; set; }
    }
}
