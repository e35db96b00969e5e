using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Framework.Attribute
{
    /// <summary>
    /// A row of the T0 order detail report: the order as the server reports it (today's or a past
    /// day's), with the names and the stock's trading units that the screen looks up.
    /// </summary>
    public partial class OrderModel : FunctdsecuL_4_101Model
    {
        public OrderModel(object o)
        {
            ReplyRowCopy.Copy(o, this);
        }

        public dynamic asset_acco_name { get; set; }
        public dynamic comm_executor_name { get; set; }
        public dynamic comm_opor_name { get; set; }
        public string exch_group_name { get; set; }
        public dynamic MinQty { get; set; }
        public dynamic MinUnit { get; set; }
        public string pd_name { get; set; }
        public dynamic Precision { get; set; }
        public dynamic Qty_Unit { get; set; }
        public dynamic Step_price { get; set; }
        public dynamic stock_acco { get; set; }
        public string stock_code { get; set; }
        public dynamic stock_name { get; set; }
    }
}
