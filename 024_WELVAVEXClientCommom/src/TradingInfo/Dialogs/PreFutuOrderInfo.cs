// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class PreFutuOrderInfo
    {
        public string AssetAccountName { get; set; }
        public dynamic BatchNo { get; set; }
        public string Code { get; set; }
        public string CodeName { get; set; }
        public int ContrcDir { get; set; }
        public string ExchGroupName { get; set; }
        public int OrderDir { get; set; }
        public string OrderMsg { get; set; }
        public dynamic OrderPrice { get; set; }
        public dynamic OrderQty { get; set; }
        public dynamic PreBeginDate { get; set; }
        public dynamic PreBeginTime { get; set; }
        public dynamic PreEndDate { get; set; }
        public dynamic PreEndTime { get; set; }
        public string PreOrderMultiParam { get; set; }
        public string PreOrderStatus { get; set; }
        public string ProductName { get; set; }
        public string SPSLCondition { get; set; }
        public string TraceCondition { get; set; }
        public string TrigCondition { get; set; }
        public void Create(object item) { }
    }
}
