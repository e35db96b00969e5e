// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class PreFutuOrderData
    {
        public dynamic AssetAccoNo { get; set; }
        public dynamic AssetAccountName { get; set; }
        public int BatchNo { get; set; }
        public dynamic Code { get; set; }
        public dynamic ContrcDir { get; set; }
        public dynamic ExchGroupName { get; set; }
        public dynamic ExchGroupNo { get; set; }
        public dynamic OrderDir { get; set; }
        public dynamic OrderPrice { get; set; }
        public dynamic OrderQty { get; set; }
        public dynamic PreBeginDate { get; set; }
        public dynamic PreBeginTime { get; set; }
        public dynamic PreEndDate { get; set; }
        public dynamic PreEndTime { get; set; }
        public string PreOrderMultiParam { get; set; }
        public string PreOrderStatus { get; set; }
        public dynamic ProductName { get; set; }
        public dynamic ProductNo { get; set; }
    }
}
