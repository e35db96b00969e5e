/*
 * Keeps a grid of summary orders from the securities sum-order data center in step with filters,
 * quotations and selection. GetInfo runs on the plugin's work dispatcher: it passes each order
 * through Filter, builds the rows, swaps InfoList on the UI dispatcher, and then batch-subscribes
 * quotations for the codes it kept. Filter checks operation way, strategy child orders, position
 * direction, operator and status toggles, in that order. The direction and strategy settings come
 * from ConfigCenter in the constructor and Init, and again when the parameter or system-parameter
 * events fire. Selection is published as batch numbers; when a selected row is removed, that
 * publish is held in _needPublish until the next OnDataChanged.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class HighNavOrderSumInfoViewModel : BaseOrderViewModelEx<StockOrderSumInfo, SumOrderData>, IQuotaCallBack
    {
        /// <summary>
        /// Direction used by Filter, which shows every direction when the value is 0 or 3 and
        /// otherwise keeps only orders whose OrderDir equals it. It starts at 1 and Init replaces
        /// it from the "Dir" config.
        /// </summary>
        private int _showDir = 1;

        /// <summary>
        /// When false, and OperWayNormalList has entries, Filter drops orders whose operation way
        /// is not in that list.
        /// </summary>
        private bool _showStrategyOrder = true;

        /// <summary>
        /// Quotation codes gathered by the latest GetInfo for the batch subscription. Each run
        /// replaces the list.
        /// </summary>
        private List<SubQuotationCode> _subList = new List<SubQuotationCode>();

        private bool showFilterStrategyOrder = true;

        /// <summary>
        /// Bindable copy of _showStrategyOrder. Filter only applies the strategy-order check when
        /// this and IsFilterStrategyOrderCheck are both true.
        /// </summary>
        public bool ShowFilterStrategyOrder
        {
            get { return showFilterStrategyOrder; }
            set { SetProperty(ref showFilterStrategyOrder, value); }
        }

        public HighNavOrderSumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
            // Read here so that Filter already knows whether direction filtering applies before
            // Init or any event has run.
            _conDirAndOrder = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "con_dir_order");
        }
        /// <summary>
        /// 是否需要 publish 当前选中项，如果当前的选中项被删除时需要置为 true
        /// </summary>
        private bool _needPublish = false;

        /// <summary>
        /// 发布当前选中项
        /// </summary>
        private void PubSelectedInfo()
        {
            // Runs on the plugin's work dispatcher, so it publishes after the caller returns. The
            // event goes out even when nothing is selected, and then carries an empty batch list.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                var arg = new OrderSumSelectionChangedEventArgs();
                arg.ClientType = _clientType;
                if (SelectedInfoList != null && SelectedInfoList.Count() > 0)
                {
                    foreach (var item in SelectedInfoList)
                    {
                        arg.OrderBatchNos.Add(item.Batch_no);
                    }
                }
                EventAggregator.GetEvent<PubSubEvent<OrderSumSelectionChangedEventArgs>>().Publish(arg);
            });
        }

        /// <summary>
        /// A parameter change can switch direction linking on or off, so the flag is read again
        /// before the list is rebuilt.
        /// </summary>
        private void DoUpdateParam(OnParamChangedEventArgs args)
        {
            _conDirAndOrder = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "con_dir_order");
            GetInfo();
        }

        /// <summary>
        /// The new direction is always stored. The list is rebuilt and the selection republished
        /// only when direction is linked to this view; otherwise the new value is first applied by
        /// a later GetInfo.
        /// </summary>
        private void SetShowDir(OrderDirChangedEventArgs args)
        {
            if (args.OrderDir != _showDir)
            {
                this._showDir = args.OrderDir;
            }
            if (!_conDirAndOrder)
                return;
            GetInfo();
            PubSelectedInfo();
        }

        private bool _conDirAndOrder;

        protected override void DoubleClickSelected(object obj)
        {
            if (obj == null)
                return;
            var info = obj as StockOrderSumInfo;
            if (info == null)
                return;
            // Double-click cancels just the clicked row. It passes the same second argument, true,
            // as the toolbar actions below.
            CancelSumOrder(new List<StockOrderSumInfo>() { info }, true);
        }

        public override void DoCancel()
        {
            CancelSumOrder(SelectedInfoList, true);
        }

        public override void DoModify()
        {
            LogHelper.Logger.Debug("点击撤补");
            ModifySumOrder(SelectedInfoList, true);
        }

        public override void DoSupplement()
        {
            LogHelper.Logger.Debug("点击补单");
            AdditionalOrder(SelectedInfoList, true);
        }

        public override void DoOrderOpposite()
        {
            OppositeSumOrder(SelectedInfoList);
        }

        public override void DoStrikeOpposite()
        {
            OppositeSumStrike(SelectedInfoList);
        }

        protected override void DoOrderConvertCommand()
        {
            Order2Command(SelectedInfoList);
        }

        public override void Init()
        {
            // Falls back to direction 1 when there is no "Dir" entry, and to showing strategy
            // orders when the system parameter is missing.
            _showDir = ConfigCenter.Instance.GetConfigInt(FatherConfigType, "Dir", 1);
            _showStrategyOrder = ConfigCenter.Instance.GetConfigBool(ConfigType.SystemParam, "IsCheckIsShowStrategyInOrder", true); ;
            ShowFilterStrategyOrder = _showStrategyOrder;
            base.Init();
        }

        protected override void Subscribe()
        {
            base.Subscribe();

            Subscribe<OrderDirChangedEventArgs>(SetShowDir);
            Subscribe<OnParamChangedEventArgs>(DoUpdateParam);

            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Subscribe(OnSysParamChanged);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
            // Attached to the InfoList instance that exists at this moment. The handler only
            // writes a log line.
            InfoList.CollectionChanged += new NotifyCollectionChangedEventHandler(OrderInfos_CollectionChanged);
        }

        /// <summary>
        /// Logs how many items were added, which is 0 for removals and resets.
        /// </summary>
        void OrderInfos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LogHelper.Logger.Debug((e.NewItems == null ? 0 : e.NewItems.Count).ToString());
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();

            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
            Unsubscribe<OrderDirChangedEventArgs>(SetShowDir);
            Unsubscribe<OnParamChangedEventArgs>(DoUpdateParam);
            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Unsubscribe(OnSysParamChanged);
        }

        /// <summary>
        /// Checking status re-queries the data and publishes the selection again.
        /// </summary>
        protected override void DoCheckStatusCommand()
        {
            GetInfo();
            PubSelectedInfo();
        }

        protected override void SelectionChanged(object obj)
        {
            PubSelectedInfo();
        }

        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // A fresh list, so codes from the previous run are not subscribed again.
                _subList = new List<SubQuotationCode>();
                var tmpList = new List<StockOrderSumInfo>();
                foreach (var item in DC.SumOrderDC.Secu.AllData())
                {
                    if (!Filter(item)) continue;
                    var sumOrder = new StockOrderSumInfo(item);
                    // Starts from the market snapshot. LastPrice is 0 when the code is null or has
                    // no market, until a quotation arrives.
                    sumOrder.LastPrice = item.Code == null ? 0 : (item.Code.Maket.HaveMarket
                            ? item.Code.Maket.Market.LastPrice
                            : 0);
                    tmpList.Add(sumOrder);
                    _subList.Add(new SubQuotationCode
                    {
                        ExchangeNo = sumOrder.Exchange_no,
                        StockCodeNo = sumOrder.StockCodeNo,
                        Code = sumOrder.StockCode
                    });
                }
                Dispatcher.Invoke((() =>
                {
                    // Newest batch first: batches 12, 7 and 30 are shown as 30, 12, 7.
                    InfoList = new ObservableCollectionEx<StockOrderSumInfo>(tmpList.OrderByDescending(p => p.Batch_no));
                }), "GetInfo");
                // Subscribes only when at least one order passed the filter. This object receives
                // the callbacks in OnQuotationRecevied.
                if (_subList != null && _subList.Count > 0)
                {
                    QuotationDC.Instance.SubBatchQuotation(_subList, this);
                }

            });
        }

        /// <summary>
        /// A removed row that was selected can't be published right away, so the flag defers the
        /// publish to OnDataChanged.
        /// </summary>
        protected override void OnRemovedInfoEx(StockOrderSumInfo info)
        {
            if (SelectedInfoList.Contains(info))
                _needPublish = true;
        }

        /// <summary>
        /// The strategy visibility setting may have changed, so it is read again and the list
        /// rebuilt.
        /// </summary>
        private void OnSysParamChanged(SysParamSetArg sysparam)
        {
            _showStrategyOrder = ConfigCenter.Instance.GetConfigBool(ConfigType.SystemParam, "IsCheckIsShowStrategyInOrder", true); ;
            ShowFilterStrategyOrder = _showStrategyOrder;
            GetInfo();
        }

        /// <summary>
        /// A row inserted after GetInfo gets its own quotation subscription, as long as the order
        /// has code info.
        /// </summary>
        protected override void OnInsertedInfoEx(StockOrderSumInfo info, SumOrderData data)
        {
            if (data.Code != null && data.Code.CodeInfo != null)
            {
                QuotationDC.Instance.SubQuotation(data.Code.CodeInfo.CodeNo, this);
            }
        }

        /// <summary>
        /// Only sends a deferred selection publish. The flag is cleared first so that each removal
        /// publishes once.
        /// </summary>
        protected override void OnDataChanged(List<SumOrderData> dataList)
        {

            //发布选中单数据
            if (_needPublish)
            {
                _needPublish = false;
                PubSelectedInfo();
            }
        }

        /// <summary>
        /// Checks are applied in order, and the first failing one returns false, so later checks
        /// never see that order.
        /// </summary>
        protected override bool Filter(SumOrderData orderInfo)
        {
            //下单方式过滤
            if (!OperWayList.Contains(orderInfo.OrderOperWay))
                return false;
            //策略子单过滤
            if (OperWayNormalList != null && OperWayNormalList.Count() != 0)
            {
                // For example, with a normal list {1, 2}, strategy display off and operation way
                // 5, the order is dropped.
                if (!_showStrategyOrder && !OperWayNormalList.Contains(orderInfo.OrderOperWay))
                {
                    LogHelper.Logger.Debug(_clientType + "策略子单不展示");
                    return false;
                }
            }
            //仓位方向过滤
            if (_conDirAndOrder)
            {
                // With _showDir 2, an order with OrderDir 1 is hidden, while with 0 or 3 both are
                // shown.
                if (_showDir != 0 && _showDir != 3)
                {
                    if (orderInfo.OrderDir != _showDir)
                    {
                        LogHelper.Logger.Debug(_clientType + "方向过滤，展示方向" + _showDir + ",订单方向" + orderInfo.OrderDir);
                        return false;
                    }
                }
            }

            //根据操作员号不同过滤
            int[] myOperList = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // With IsShowOrther set, the operator must be in the allowed list; without it, the
            // operator must be the logged-in operator. Orders with operator number 99990001 pass
            // either way.
            if ((ConfigCenter.Instance.IsShowOrther && !myOperList.Contains(orderInfo.OperatorNo)) ||
                (!ConfigCenter.Instance.IsShowOrther && orderInfo.OperatorNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (orderInfo.OperatorNo != 99990001)
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + orderInfo.OperatorNo + "-" + string.Join(",", myOperList));
                    return false;
                }

            }

            //交易未成交已撤销母单资金处理
            if (!IsTradCancelCheck)
            {
                // With the cancel toggle off, status "5" orders are hidden.
                if (orderInfo.Status == "5")
                {
                    return false;
                }

                // Also hidden are orders with some cancelled or wasted quantity whose cancel,
                // waste and execution quantities add up to the order quantity. For example,
                // quantity 1000 with 600 executed and 400 cancelled is hidden, while 1000 fully
                // executed is not caught here.
                if (orderInfo.WasteQty != 0 || orderInfo.CancelQty != 0)
                {
                    //有废单，撤单量时
                    if (orderInfo.CancelQty + orderInfo.WasteQty + orderInfo.ExecutionQty == orderInfo.OrderQty)
                    {
                        LogHelper.Logger.Debug(_clientType + "交易已撤销过滤" + orderInfo.BatchNo);
                        return false;
                    }
                }
            }
            //交易成交过滤
            if (!IsTradDoneCheck)
            {
                // With the done toggle off, status "3" orders are hidden.
                if (orderInfo.Status == "3")
                {
                    return false;
                }
            }

            //过滤触发单
            if (ShowFilterStrategyOrder && IsFilterStrategyOrderCheck)
            {
                // When both strategy flags are on, only normal operation ways remain.
                if (!OperWayNormalList.Contains(orderInfo.OrderOperWay))
                {
                    LogHelper.Logger.Debug(_clientType + "策略子单不展示");
                    return false;
                }
            }


            return true;
        }

        public override void Refresh()
        {
            base.Refresh();

            // Asks the securities sum-order data center to refresh after the base refresh.
            DC.SumOrderDC.Secu.Refresh();
        }

        public void OnQuotationRecevied(QuotationData obj)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // Updates every row with the quoted StockCodeNo, since one code can appear in
                // several summary orders.
                foreach (var info in InfoList)
                {
                    if (info.StockCodeNo == obj.stockCodeNo)
                    {
                        if (obj.stockData.NewPrice != 0)
                        {
                            // The raw price is scaled by PriceUnit: NewPrice 10250 with PriceUnit
                            // 1000 gives 10.25.
                            info.LastPrice = (double)obj.stockData.NewPrice / (double)obj.stockData.PriceUnit;
                        }
                        else
                        {
                            // With no new price, which shows as 0, the previous close is used
                            // instead, scaled the same way.
                            info.LastPrice = (double)obj.stockData.PrevClose / (double)obj.stockData.PriceUnit;
                        }

                    }

                }
            });
        }

        public override void UnInit()
        {
            // Stops quotation callbacks to this object before the base teardown.
            WELVAVEX.Client.DataCenter.QuotationDataCenter.Instance.RemoveSubQuotation(this);
            base.UnInit();
        }
    }
}
