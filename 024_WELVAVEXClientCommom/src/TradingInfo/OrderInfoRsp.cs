using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// An order as a send or result dialog lists it with the outcome of its request (OrderMsg,
    /// ReturnFlag): an order row (OrderInfo) made, as OrderInfo(object) makes one, from an order
    /// record, another order row or a row with same-named members.
    /// </summary>
    public partial class OrderInfoRsp : global::WELVAVEX.Client.DataCenter.OrderInfo
    {
        public OrderInfoRsp(object arg0)
            : base(arg0)
        {
        }

        public OrderInfoRsp()
            : base(null)
        {
        }

        /// <summary>The order's command, as the dialogs' callers write it (a signed number); the row's Command_id.</summary>
        public new long Command_id
        {
            get { return (long)base.Command_id; }
            set { base.Command_id = (ulong)value; }
        }

        public dynamic ComboPart { get; set; }
        public int ComboPosiId { get; set; }
        public dynamic ImpawnCode { get; set; }
        public dynamic ImpawnCodeNo { get; set; }
        public object StockAccount { get; set; }
    }
}
