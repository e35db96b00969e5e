// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.LogHelper
{
    public partial class FutuOrderSumInfo
    {
        public FutuOrderSumInfo(global::WELVAVEX.Client.SetParamDlg.FutuOrderSumInfoModel obj) { }
        public int OperatorID { get; set; }
        public int order_batch_no { get; set; }
        public void Update(global::WELVAVEX.Client.SetParamDlg.FutuOrderSumInfoModel obj) { }
    }
}
