/*
 * Event data for an option quote selection: the selected OptionTQuotInfo, whether the order is a
 * buy, and an IsClear flag, all carried on BaseEventArgs.
 */
using TradeBase.Option.Model;
using WELVAVEX.Client.Commom.EventArgs;

namespace TradeBase.Option
{
    public class OptionSelectTInfoEventArgs : BaseEventArgs
    {
        /// <summary>
        /// 订单是否为买入
        /// </summary>
        public bool IsBuy { get; set; }

        /// <summary>
        /// 交易数据
        /// </summary>
        public OptionTQuotInfo TQuotInfo { get; set; }

        public bool IsClear { get; set; }
    }
}
