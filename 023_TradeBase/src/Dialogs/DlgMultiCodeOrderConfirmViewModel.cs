/*
 * View model for an order confirmation dialog. It builds on BaseOrderHintViewModel and adds only a
 * ConfirmList of OrderInfo items and the CallType its view uses to look up focus_type. ShowConfirm
 * copies the given list into a new collection and replaces ConfirmList with it.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TradeBase.Dialogs
{
    public class DlgMultiCodeOrderConfirmViewModel: BaseOrderHintViewModel
    {
        /// <summary>
        /// 确认列表
        /// </summary>
        public ObservableCollection<OrderInfo> ConfirmList
        {
            get { return _confirmList; }
            set { SetProperty(ref this._confirmList, value); }
        }
        ObservableCollection<OrderInfo> _confirmList = new ObservableCollection<OrderInfo>();

        public ConfigType CallType = (ConfigType)1003;

        public DlgMultiCodeOrderConfirmViewModel()
        {
        }

        /// <summary>
        /// 显示确认订单
        /// </summary>
        /// <param name="confirmList">确认列表</param>
        public void ShowConfirm(List<OrderInfo> confirmList)
        {
            ConfirmList = new ObservableCollection<OrderInfo>(confirmList);
        }
    }
}
