using System;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A pending order (an order kept to be executed later) as the trading server keeps it: a row of
    /// its reply to tdsecuL.4.111 (the pending orders), to tdsecuL.4.16 (a new one) and to
    /// tdsecuL.4.17 (a changed one), as Connection.MessageMapping.Parse reads it. The external
    /// number is the client's own number of the pending order, which the order sent for it carries.
    /// pend_order_status: 1 waiting, 2 cancelled, 3 executed (its order sent), 4 traded, 5 deleted.
    /// order_status, the sending of its order: 1 not sent, 2 refused, 3 sent (order_id).
    /// </summary>
    public class FunctdsecuL_4_111Model
    {
        public ulong external_no { get; set; }
        public ulong pend_order_id { get; set; }
        public ulong comm_id { get; set; }
        public int comm_batch_no { get; set; }
        public int pd_no { get; set; }
        public int asset_acco_no { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public string stock_code { get; set; }
        public int order_dir { get; set; }
        public int price_type { get; set; }
        public double order_price { get; set; }
        public double order_qty { get; set; }
        public double wtdraw_qty { get; set; }
        public int order_batch_no { get; set; }
        public string order_oper_way { get; set; }
        public string pend_order_status { get; set; }
        public string order_status { get; set; }
        public ulong order_id { get; set; }
    }
}
