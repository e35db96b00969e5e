/*
 * Keeps a sorted, filtered list of option order summaries built from the Futu sum-order data
 * centre, lets the user cancel them, and broadcasts the batch numbers of the selected rows;
 * OptionOrderSumInfoView hosts it as a MEF plugin. Rebuilding the list and building the selection
 * event are queued on the WorkDispatcher under the plugin's id, and the finished list is assigned
 * on the UI dispatcher. Parameter and system-parameter events, status checks and Refresh paths
 * call GetInfo, which runs each record through Filter. When a selected row is removed, a flag
 * defers republishing the selection until the next data change.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Controls;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helpers;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDOptionOrderSumInfoViewModel : BaseOrderViewModelEx<StockOrderSumInfo, DataCenter.Data.SumOrderData>
    {
        /// <summary>
        /// Set when a removed row is still in the selection. OnDataChanged clears it and then
        /// republishes the selection once.
        /// </summary>
        private bool _needPublish;

        public LDOptionOrderSumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        private void PubSelectedInfo()
        {
            // Queued on the work dispatcher for this plugin. The event carries the client type and
            // the Batch_no of each selected row, so a null or empty selection publishes an event
            // with no batch numbers added.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(
                PluginID,
                () =>
                    {
                        var e = new OrderSumSelectionChangedEventArgs {ClientType = _clientType};
                        if (SelectedInfoList != null && SelectedInfoList.Count() > 0)
                        {
                            foreach (var info in SelectedInfoList)
                            {
                                e.OrderBatchNos.Add(info.Batch_no);
                            }
                        }

                        EventAggregator.GetEvent<PubSubEvent<OrderSumSelectionChangedEventArgs>>().Publish(e);
                    });
        }

        private void DoUpdateParam(OnParamChangedEventArgs args)
        {
            GetInfo();
        }

        /// <summary>
        /// A double-click cancels only the clicked row. A null argument, or anything that is not a
        /// StockOrderSumInfo, is ignored.
        /// </summary>
        protected override void DoubleClickSelected(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var rowInfo = obj as StockOrderSumInfo;
            if (rowInfo == null)
            {
                return;
            }

            CancelSumOrder(new List<StockOrderSumInfo> { rowInfo }, false);
        }

        public override void DoCancel()
        {
            // Cancels every selected row at once, passing the same false flag as a double-click.
            CancelSumOrder(SelectedInfoList, false);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Subscribe()
        {
            // Each subscription here has a matching unsubscribe in UnSubscribe. Parameter and
            // system-parameter changes rebuild the list, and a stop-work event saves the config.
            base.Subscribe();
            Subscribe<OnParamChangedEventArgs>(DoUpdateParam);
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Subscribe(OnSysParamChanged);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
            Unsubscribe<OnParamChangedEventArgs>(DoUpdateParam);
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Unsubscribe(OnSysParamChanged);
        }

        protected override void DoCheckStatusCommand()
        {
            // The rebuild is queued on the work dispatcher before the selection publish.
            GetInfo();
            PubSelectedInfo();
        }

        protected override void SelectionChanged(object obj)
        {
            PubSelectedInfo();
        }

        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(
                PluginID,
                () =>
                {
                    // New rows are built off the UI thread, and InfoList is then replaced in one
                    // assignment rather than edited item by item.
                    var tmpList = new List<StockOrderSumInfo>();
                    foreach (var orderInfo in DC.SumOrderDC.Futu.AllData())
                    {
                        if (Filter(orderInfo))
                        {
                            var sumInfo = new StockOrderSumInfo(orderInfo, true);
                            // LastPrice falls back to 0 when the record has no code or its market
                            // has no quote.
                            sumInfo.LastPrice = orderInfo.Code == null ? 0 : orderInfo.Code.Maket.HaveMarket ? orderInfo.Code.Maket.Market.LastPrice : 0;
                            tmpList.Add(sumInfo);
                        }
                    }

                    Dispatcher.Invoke(() =>
                    {
                        // Rows are ordered by Batch_no, highest first.
                        InfoList =
                            new ObservableCollectionEx<StockOrderSumInfo>(
                                tmpList.OrderByDescending(p => p.Batch_no));
                    }, "GetInfo");
                });
        }

        protected override void OnRemovedInfoEx(StockOrderSumInfo info)
        {
            // Only removals that hit the current selection need a new selection event, and that
            // publish waits for OnDataChanged.
            if (SelectedInfoList.Contains(info))
            {
                _needPublish = true;
            }
        }

        private void OnSysParamChanged(SysParamSetArg sysparam)
        {
            GetInfo();
        }

        #region 数据处理
        protected override void OnDataChanged(List<DataCenter.Data.SumOrderData> dataList)
        {
            // Republishes once per flagged removal, and only when a data change arrives after it.
            if (this._needPublish)
            {
                this._needPublish = false;
                this.PubSelectedInfo();
            }
        }
        #endregion

        #region 过滤
        /// <summary>
        /// A record is rejected at the first failed check, in this order: operation way, operator,
        /// cancelled state, then done state. A record that passes all four is shown.
        /// </summary>
        protected override bool Filter(WELVAVEX.Client.DataCenter.Data.SumOrderData orderInfo)
        {
            // OperWayList comes from the init param; the option view below supplies only "97".
            if (!OperWayList.Contains(orderInfo.OrderOperWay)) //参数控制
            {
                return false;
            }

            var allowOper = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // With IsShowOrther on, the operator must be in the allowed operator list; with it
            // off, the operator must be the logged-in operator. A record that fails this test is
            // still kept when its OperatorNo is 99990001.
            if ((ConfigCenter.Instance.IsShowOrther && !allowOper.Contains(orderInfo.OperatorNo)) ||
                (!ConfigCenter.Instance.IsShowOrther && orderInfo.OperatorNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (orderInfo.OperatorNo != 99990001)
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + orderInfo.OperatorNo + "-" + string.Join(",", allowOper));
                    return false;
                }
            }

            // When IsTradCancelCheck is off, records with status "5" are hidden, as are fully
            // closed records with some cancel or waste. Example: OrderQty 100, ExecutionQty 60,
            // CancelQty 40 and WasteQty 0 sum to 100 == 100, so the record is dropped. With
            // ExecutionQty 100 and no cancel or waste, the sum is never checked.
            if (!IsTradCancelCheck)
            {
                if (orderInfo.Status == "5")
                {
                    return false;
                }
                if (orderInfo.WasteQty != 0 || orderInfo.CancelQty != 0)
                {
                    if (orderInfo.CancelQty + orderInfo.WasteQty + orderInfo.ExecutionQty == orderInfo.OrderQty)
                    {
                        LogHelper.Logger.Debug(this._clientType + "交易已撤销过滤" + orderInfo.BatchNo);
                        return false;
                    }
                }
            }

            // When IsTradDoneCheck is off, records with status "3" are hidden.
            if (!IsTradDoneCheck)
            {
                if (orderInfo.Status == "3")
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        public override void Refresh()
        {
            // The base view model refreshes first, then the Futu sum-order data centre is asked to
            // refresh.
            base.Refresh();
            DC.SumOrderDC.Futu.Refresh();
        }

        public override void UnInit()
        {
            base.UnInit();
        }
    }

    [System.ComponentModel.Composition.Export(typeof(WELVAVEX.ClientPlugin.PluginBase)), System.ComponentModel.Composition.ExportMetadata("PluginName", "OptionOrderSumInfoView"), System.ComponentModel.Composition.ExportMetadata("MenuNo", 0), System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class OptionOrderSumInfoView
    {
        #region 成员变量
        LDOptionOrderSumInfoViewModel _newViewModel;
        #endregion

        #region 构造方法
        public OptionOrderSumInfoView()
        {
            this.InitializeComponent();

            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            Title = "订单汇总";
        }
        #endregion

        #region 接口方法
        public override bool Init()
        {
            // Only the operation way "97" is set, with no normal list, and filtering is per
            // account and per market.
            this._newViewModel = new LDOptionOrderSumInfoViewModel(new BaseGridViewModelInitParam()
                {
                    ClientType = Commom.Enums.ClientType.期权下单框,
                    ConfigType = ConfigType.OptionOrderSumInfoView,
                    FatherConfigType = ConfigType.OptionOrderSumInfoView,
                    GridParentName = "OptionOrderSumInfoView",
                    OperWayList = new string[] { "97" },//设置多操作员状态
                    FilterType = FilterData.分账户分市场过滤
                });

            this.DataContext = this._newViewModel;
            // The grid is handed to the view model before its Init runs.
            this._newViewModel.SetRadGridView(commandDataGrid);
            this._newViewModel.Init();

            return base.Init();
        }

        public override void F5Refresh()
        {
            this._newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            this._newViewModel.UnInit();
            return true;
        }
        #endregion

        private void Getfocus(ChangeTab obj)
        {
            // A matching ChangeTab event makes the parent pane inactive when IsOrder is true and
            // active otherwise.
            if (obj.ClieneType == (int)this.ClientType)
            {
                var pan = this.ParentRadPaneContainer;
                if (obj.IsOrder)
                {
                    pan.IsActive = false;
                }
                else
                    pan.IsActive = true;
            }
        }

    }
}
