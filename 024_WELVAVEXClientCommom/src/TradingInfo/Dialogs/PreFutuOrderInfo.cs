/*
 * Grid row for a futures pre-order, filled from a PreFutuOrderData record. Create(object) copies
 * the record and turns the dynamic Code and direction fields into plain strings and ints. Both
 * overrides, Create and Update, go through Create(object), and Update then raises a change for
 * every property. Compare matches a record to a row by PreOrderId, and Update(PreFutuOrderInfo)
 * copies another row's display values into this one.
 */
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
        /// <summary>The pre-order of this row (the record it was made from).</summary>
        public ulong PreOrderId { get; set; }

        /// <summary>Fills the row from a futures pre-order record (PreFutuOrderData); other items leave it as it is.</summary>
        public void Create(object item)
        {
            // A null item or any type other than PreFutuOrderData changes nothing. OrderMsg and
            // the three condition texts are never set below, so they keep their earlier values.
            PreFutuOrderData data = item as PreFutuOrderData;
            if (data == null)
            {
                return;
            }
            PreOrderId = data.PreOrderId;
            AssetAccountName = data.AssetAccountName;
            BatchNo = data.BatchNo;
            // Code and CodeInfo are dynamic and bound at run time; if either is null, both Code
            // and CodeName become null.
            Code = data.Code == null || data.Code.CodeInfo == null ? null : (string)data.Code.CodeInfo.Code;
            CodeName = data.Code == null || data.Code.CodeInfo == null ? null : (string)data.Code.CodeInfo.Name;
            // A null direction becomes 0; otherwise Convert.ToInt32 turns, for example, a stored 2
            // or "2" into 2.
            ContrcDir = Convert.ToInt32((object)data.ContrcDir ?? 0);
            ExchGroupName = data.ExchGroupName;
            OrderDir = Convert.ToInt32((object)data.OrderDir ?? 0);
            OrderPrice = data.OrderPrice;
            OrderQty = data.OrderQty;
            PreBeginDate = data.PreBeginDate;
            PreBeginTime = data.PreBeginTime;
            PreEndDate = data.PreEndDate;
            PreEndTime = data.PreEndTime;
            PreOrderMultiParam = data.PreOrderMultiParam;
            PreOrderStatus = data.PreOrderStatus;
            ProductName = data.ProductName;
        }

        public override void Create(PreFutuOrderData data)
        {
            Create((object)data);
        }

        /// <summary>Takes a changed record of this row's pre-order.</summary>
        public override void Update(PreFutuOrderData data)
        {
            Create((object)data);
            // An empty property name tells bindings that every property may have changed, because
            // the auto-properties above raise nothing themselves.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// A null record never matches; otherwise only PreOrderId decides.
        /// </summary>
        public override bool Compare(PreFutuOrderData data)
        {
            return data != null && data.PreOrderId == PreOrderId;
        }

        /// <summary>Takes the values of a row built anew from the batch's changed records.</summary>
        public void Update(PreFutuOrderInfo changed)
        {
            // Copies every display field, OrderMsg and the condition texts included, but not
            // PreOrderId, so the row keeps its identity; no change notification is raised.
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
