using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.TradingInfo.DataObject
{
    /// <summary>
    /// A row of the T0 deal serial report: the deal as the server reports it (today's or a past
    /// day's), with the names that the screen looks up.
    /// </summary>
    public partial class DealModel : FunctdsecuL_5_122Model
    {
        public DealModel(object item)
        {
            ReplyRowCopy.Copy(item, this);
        }

        public dynamic asset_acco_name { get; set; }
        public string exch_group_name { get; set; }
        public string pd_name { get; set; }
        public string stock_code { get; set; }
        public dynamic stock_name { get; set; }
    }
}
