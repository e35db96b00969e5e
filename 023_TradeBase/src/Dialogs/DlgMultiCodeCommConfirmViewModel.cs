/*
 * View model for a confirmation dialog that shows a list of StockCommandInfoRsp entries.
 * ShowConfirm copies the given list into a new ObservableCollection and swaps it in through the
 * ConfirmList setter. The confirm command only passes true to Close. CallType is the config key
 * the matching view reads focus_type from when it decides whether OK or Cancel gets the initial
 * focus.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TradeBase.Dialogs
{
    public class DlgMultiCodeCommConfirmViewModel : LDWindowViewModel
    {
        /// <summary>
        /// 确认列表
        /// </summary>
        public ObservableCollection<StockCommandInfoRsp> ConfirmList
        {
            get { return _confirmList; }
            set { SetProperty(ref this._confirmList, value); }
        }
        ObservableCollection<StockCommandInfoRsp> _confirmList = new ObservableCollection<StockCommandInfoRsp>();

        public ConfigType CallType = (ConfigType)1003;

        public DlgMultiCodeCommConfirmViewModel()
        {
        }

        /// <summary>
        /// 显示确认订单
        /// </summary>
        /// <param name="confirmList">确认列表</param>
        public void ShowConfirm(List<StockCommandInfoRsp> confirmList)
        {
            // The caller's list is copied, so later changes to it do not show in the dialog; a
            // null list throws here.
            ConfirmList = new ObservableCollection<StockCommandInfoRsp>(confirmList);
        }

        /// <summary>
        /// 确认按钮
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            get
            {
                return new DelegateCommand(
                     new System.Action(DoConfirm));
            }
        }

        /// <summary>
        /// 确定下单
        /// </summary>
        private void DoConfirm()
        {
            this.Close(true);
        }
    }
}
