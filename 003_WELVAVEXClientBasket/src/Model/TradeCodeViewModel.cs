/*
 * Holds one securities account attached to a fund account and is filled by
 * AccountInfoViewModel.CopyFromAccountModel. Its auto-properties have no base class and do not
 * call SetProperty.
 */
namespace WELVAVEX.Client.Basket.Model
{
    public class TradeCodeViewModel
    {
        public int stock_acco_no { get; set; }
        public int exch_no { get; set; }
        public string stock_acco { get; set; }
        public string stock_acco_name { get; set; }
        public string stock_acco_status { get; set; }
        ///<summary>
        /// 预约状态
        ///</summary>       
        public string stock_acco_apoint_status { get; set; }
        ///<summary>
        /// 可交易证券品种
        ///</summary>       
        public string allow_stock_type { get; set; }
        ///<summary>
        /// 交易权限，请查看字段定义
        ///</summary>       
        public string busi_limit_str { get; set; }
    }
}
