/*
 * Holds the choice of trade summary mode for a basket. Init fills four options and selects the
 * first (none, value "0"). The constructor does nothing, so the list stays empty until Init is
 * called.
 */
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.Basket.EventArgs;
using WELVAVEX.Client.Basket.View;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class TradeOfBasketCommandExeTraderSumViewModel : LDWindowViewModel
    {
        #region 字段、属性

        /// <summary>
        /// 成交汇总方式集合下拉框数据
        /// </summary>
        public ObservableCollection<ParamNameValue> SummaryWayInfos
        {
            get { return summaryWayInfos; }
            set
            {
                SetProperty<ObservableCollection<ParamNameValue>>(ref this.summaryWayInfos, value, "SummaryWayInfos");
            }
        }



        public ParamNameValue SummaryWayInfo
        {
            get { return summaryWayInfo; }
            set
            {
                SetProperty<ParamNameValue>(ref this.summaryWayInfo, value, "SummaryWayInfo");
            }
        }


        #endregion

        public TradeOfBasketCommandExeTraderSumViewModel()
        {
        }
        /// <summary>
        /// Runs synchronously on the UI thread through Dispatcher.Invoke, so it can be called from
        /// another thread. Clearing first means repeated calls never duplicate the options.
        /// </summary>
        public void Init()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                SummaryWayInfos.Clear();
                SummaryWayInfos.Add(new ParamNameValue("无", "0"));
                SummaryWayInfos.Add(new ParamNameValue("账户+证券代码", "1"));
                SummaryWayInfos.Add(new ParamNameValue("订单编号", "2"));
                SummaryWayInfos.Add(new ParamNameValue("证券代码", "3"));
                SummaryWayInfo = SummaryWayInfos.FirstOrDefault();
            }));
        }

        private ObservableCollection<ParamNameValue> summaryWayInfos = new ObservableCollection<ParamNameValue>();

        /// <summary>
        /// Placeholder that Init replaces with the first option.
        /// </summary>
        private ParamNameValue summaryWayInfo = new ParamNameValue();
    }
}
