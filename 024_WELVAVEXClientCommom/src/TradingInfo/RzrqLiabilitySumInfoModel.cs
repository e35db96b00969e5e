// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class RzrqLiabilitySumInfoModel
    {
        public RzrqLiabilitySumInfoModel(object item) { }
        public dynamic AccountNo { get; set; }
        public dynamic ExchangeGroupNo { get; set; }
        public dynamic ExchangeNo { get; set; }
        public dynamic LiabilityType { get; set; }
        public dynamic ProductNo { get; set; }
        public dynamic StockCodeNo { get; set; }
        public void Update(object item) { }
    }
}
