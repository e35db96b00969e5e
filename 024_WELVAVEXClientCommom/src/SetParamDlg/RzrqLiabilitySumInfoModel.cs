// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class RzrqLiabilitySumInfoModel
    {
        public RzrqLiabilitySumInfoModel(global::WELVAVEX.Client.SetParamDlg.RzrqPosiLiabilityInfoModel item) { }
        public dynamic AccountNo { get; set; }
        public dynamic ExchangeGroupNo { get; set; }
        public dynamic ExchangeNo { get; set; }
        public global::WELVAVEX.Client.RzrqMessageBox.RzrqType LiabilityType { get; set; }
        public dynamic ProductNo { get; set; }
        public dynamic StockCodeNo { get; set; }
        public void Update(global::WELVAVEX.Client.SetParamDlg.RzrqPosiLiabilityInfoModel item) { }
    }
}
