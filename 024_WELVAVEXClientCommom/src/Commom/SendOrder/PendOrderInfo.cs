using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.Resources;

namespace WELVAVEX.Client.Commom.SendOrder
{
    /// <summary>
    /// The pend-order grid's row: the pending order's server row (FunctdsecuL_4_111Model), the
    /// sending state of its order (Order_status: 1 not sent, 2 refused, 3 sent) and the execution
    /// message (OrderMsg, from ExecPendOrder).
    /// </summary>
    public partial class PendOrderInfo
    {
        public dynamic FunctdsecuL_4_111Model { get; set; }
        public string Order_status { get; set; }
        public ulong ExternalNo { get; set; }
        public string OrderMsg { get; set; }

        public override void Create(PendOrderData data)
        {
            Update(data);
        }

        public override void Update(PendOrderData data)
        {
            if (data == null)
            {
                return;
            }
            ExternalNo = data.ExternalNo;
            FunctdsecuL_4_111Model = data.FunctdsecuL_4_111Model;
            Order_status = data.FunctdsecuL_4_111Model == null ? null : data.FunctdsecuL_4_111Model.order_status;
            OnPropertyChanged("FunctdsecuL_4_111Model");
            OnPropertyChanged("Order_status");
        }

        public override bool Compare(PendOrderData data)
        {
            return data != null && data.ExternalNo == ExternalNo;
        }

        /// <summary>Takes the status and the query row of a changed pend order (the pushed one).</summary>
        public void Update(PendOrderInfo changed)
        {
            if (changed == null)
            {
                return;
            }
            Order_status = changed.Order_status;
            if (changed.FunctdsecuL_4_111Model != null)
            {
                FunctdsecuL_4_111Model = changed.FunctdsecuL_4_111Model;
            }
            OrderMsg = changed.OrderMsg;
            OnPropertyChanged("FunctdsecuL_4_111Model");
            OnPropertyChanged("Order_status");
            OnPropertyChanged("OrderMsg");
        }

        /// <summary>Takes the execution message of the order sent for this pend order, if any.</summary>
        public void Update(WELVAVEX.Client.TradingInfo.NewPendOrderInfo executed)
        {
            if (executed != null)
            {
                OrderMsg = executed.OrderMsg;
            }
        }
    }
}
