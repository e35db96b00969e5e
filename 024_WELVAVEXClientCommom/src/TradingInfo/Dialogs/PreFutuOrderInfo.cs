using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class PreFutuOrderInfo
    {
        public string AssetAccountName { get; set; }
        public int BatchNo { get; set; }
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

        /// <summary>Takes the values of a row built anew from the batch's changed records.</summary>
        public void Update(PreFutuOrderInfo changed)
        {
            AssetAccountName = changed.AssetAccountName;
            BatchNo = changed.BatchNo;
            Code = changed.Code;
            CodeName = changed.CodeName;
            ContrcDir = changed.ContrcDir;
            ExchGroupName = changed.ExchGroupName;
            OrderDir = changed.OrderDir;
            OrderMsg = changed.OrderMsg;
            OrderPrice = changed.OrderPrice;
            OrderQty = changed.OrderQty;
            PreBeginDate = changed.PreBeginDate;
            PreBeginTime = changed.PreBeginTime;
            PreEndDate = changed.PreEndDate;
            PreEndTime = changed.PreEndTime;
            PreOrderMultiParam = changed.PreOrderMultiParam;
            PreOrderStatus = changed.PreOrderStatus;
            ProductName = changed.ProductName;
            SPSLCondition = changed.SPSLCondition;
            TraceCondition = changed.TraceCondition;
            TrigCondition = changed.TrigCondition;
        }
    }
}
