using System;
using System.Collections.Generic;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.Commom.Resources
{
    /// <summary>
    /// A pending order of PendOrderDC, made from the server's row (tdsecuL.4.111), which the grid's
    /// row shows (PendOrderInfo.FunctdsecuL_4_111Model).
    /// </summary>
    public partial class PendOrderData
    {
        public PendOrderData()
        {
        }

        public PendOrderData(FunctdsecuL_4_111Model row)
        {
            FunctdsecuL_4_111Model = row;
            ExternalNo = row.external_no;
            CommBatchNo = row.comm_batch_no;
            OrderOperWay = row.order_oper_way;
            PendOrderStatus = row.pend_order_status;
        }

        public int CommBatchNo { get; set; }
        public string OrderOperWay { get; set; }
        public string PendOrderStatus { get; set; }
        public ulong ExternalNo { get; set; }
        public FunctdsecuL_4_111Model FunctdsecuL_4_111Model { get; set; }
    }
}
