using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.SendOrder
{
    public partial class PendOrderInfo
    {
        public dynamic FunctdsecuL_4_111Model { get; set; }
        public string Order_status { get; set; }
        public ulong ExternalNo { get; set; }
        public string OrderMsg { get; set; }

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
