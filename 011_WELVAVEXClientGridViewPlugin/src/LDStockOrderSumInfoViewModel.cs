/*
 * Shows summary (batch) orders in a grid, filters them, and keeps their last prices current from
 * quotation pushes. GetInfo rebuilds everything on the plugin's work dispatcher. It reads all
 * SumOrderData from the data center and runs each item through Filter. Passing orders are kept in
 * _realOrderInfos, and only those that also pass the price filter are shown in InfoList, newest
 * Batch_no first. The order codes are then subscribed for quotations with this object as the
 * callback. Base-class insert, update and remove hooks keep _realOrderInfos in step, and selection
 * changes publish the selected batch numbers through the EventAggregator.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.Specialized;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDStockOrderSumInfoViewModel : BaseOrderViewModelEx<StockOrderSumInfo, SumOrderData>, IQuotaCallBack
    {
       
        /// <summary>
        /// Order direction to show, read from the "Dir" setting (default 1) in Init and replaced by
        /// OrderDirChangedEventArgs. Filter applies it only when _conDirAndOrder is set, and the
        /// values 0 and 3 let every direction through.
        /// </summary>
        private int _showDir = 1;

        /// <summary>
        /// From the ExLib "IsCheckIsShowStrategyInOrder" setting. When false and OperWayNormalList
        /// is non-empty, Filter drops orders whose operation way is not in that list.
        /// </summary>
        private bool _showStrategyOrder = true;
        #region Fields
        /// <summary>
        /// Set when a removed row was selected. OnDataChanged clears it and republishes the
        /// selection, so there is one publish per data change rather than one per removal.
        /// </summary>
        private bool _needPublish;

        /// <summary>
        /// The "con_dir_order" setting. It gates the direction check in Filter and decides whether
        /// a direction change reloads the grid.
        /// </summary>
        private bool _conDirAndOrder;
        #endregion

        #region 可复制订单
        private bool _canCopyOrderCommand;

        /// <summary>
        /// Bound flag from "is_enable_order_copy" (default false), read in the constructor and
        /// again on every parameter change.
        /// </summary>
        public bool CanCopyOrderCommand
        {
            get
            {
                return _canCopyOrderCommand;
            }
            set
            {
                this.SetProperty(ref _canCopyOrderCommand, value, "CanCopyOrderCommand");
            }
        }
        #endregion
        #region 筛选界面配置

        /// <summary>
        /// Every order that passed Filter, unique by Batch_no, whether or not it passes the price
        /// filter. InfoList is its price-filtered subset, so rows hidden by price can come back on
        /// a later quotation or filter change.
        /// </summary>
        protected List<StockOrderSumInfo> _realOrderInfos = new List<StockOrderSumInfo>();

        /// <summary>
        /// Quotation codes gathered by the last GetInfo, one entry per passing order, so a code
        /// with several orders appears several times.
        /// </summary>
        protected List<SubQuotationCode> _subList = new List<SubQuotationCode>();

        /// <summary>
        /// Its OnPriceFilter event is hooked in Init and unhooked in UnInit.
        /// </summary>
        private PriceFilterViewModel _priceFilterVM = new PriceFilterViewModel();

        public PriceFilterViewModel PriceFilterVM
        {
            get
            {
                return _priceFilterVM;
            }
            set
            {
                this.SetProperty(ref _priceFilterVM, value, "PriceFilterVM");
            }
        }

        // <summary>
        // 是否展示策略子订单过滤框
        // </summary>
        private bool showFilterStrategyOrder = true;

        /// <summary>
        /// Mirrors _showStrategyOrder. When true and IsFilterStrategyOrderCheck is set, the last
        /// step of Filter hides orders whose operation way is not in OperWayNormalList.
        /// </summary>
        public bool ShowFilterStrategyOrder
        {
            get
            {
                return showFilterStrategyOrder;
            }
            set
            {
                this.SetProperty(ref showFilterStrategyOrder, value, "ShowFilterStrategyOrder");
            }
        }
        #endregion
        #region Class Constructor
        /// <summary>
        /// Reads the copy and direction-link flags here, so both hold values before Init and the
        /// first load run.
        /// </summary>
        public LDStockOrderSumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
            CanCopyOrderCommand = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "is_enable_order_copy", false);

            _conDirAndOrder = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "con_dir_order", false);
        }
        // <summary>
        // 过滤回调函数
        // </summary>
        private void OnPriceFilter()
        {
            // Re-applies only the price filter, to the cached _realOrderInfos, without querying
            // the data center or re-running Filter. The result replaces InfoList, sorted by
            // Batch_no descending.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
             {
                 List<StockOrderSumInfo> tmpList = new List<StockOrderSumInfo>();
                 for (int i = 0; i < this._realOrderInfos.Count; i++)
                 {
                     if (PriceFilterVM.ComparePrice(this._realOrderInfos[i].Order_price, this._realOrderInfos[i].Exchange_no, this._realOrderInfos[i].StockCode))
                     {
                         tmpList.Add(this._realOrderInfos[i]);
                     }
                 }
                 InfoList = new ObservableCollectionEx<StockOrderSumInfo>(tmpList.OrderByDescending(o => o.Batch_no));
             });
        }
        #endregion
        #region Method
        private void PubSelectedInfo()
        {
            // Collects the Batch_no of each selected row. It publishes even when nothing is
            // selected, so listeners receive an empty list.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                OrderSumSelectionChangedEventArgs args = new OrderSumSelectionChangedEventArgs();
                args.ClientType = this._clientType;
                if (SelectedInfoList != null && SelectedInfoList.Count() > 0)
                {
                    foreach (StockOrderSumInfo info in SelectedInfoList)
                    {
                        args.OrderBatchNos.Add(info.Batch_no);
                    }
                }
                EventAggregator.GetEvent<PubSubEvent<OrderSumSelectionChangedEventArgs>>().Publish(args);
            });
        }
        //配置发生变化
        private void DoUpdateParam(OnParamChangedEventArgs args)
        {
            // Re-reads both flags before reloading, so the reload uses the new direction rule.
            CanCopyOrderCommand = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "is_enable_order_copy", false);

            _conDirAndOrder = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "con_dir_order", false);

            GetInfo();
        }

        private void SetShowDir(OrderDirChangedEventArgs args)
        {
            // The direction is always stored, but it only takes effect through Filter when
            // _conDirAndOrder is set. For example, with the flag on, changing from 1 to 2 reloads
            // the grid with only direction-2 orders and republishes the selection.
            if (args.OrderDir != _showDir)
            {
                _showDir = args.OrderDir;
            }

            if (!_conDirAndOrder)
                return;
            //改变成时重新载入订单
            GetInfo();
            PubSelectedInfo();
        }

        #endregion
        #region Command & Actions

        protected override void DoubleClickSelected(object obj)
        {
            // Double-clicking a row cancels just that one order; any other object is ignored.
            if (obj == null) return;
            StockOrderSumInfo info = obj as StockOrderSumInfo;
            if (info == null) return;
            CancelSumOrder(new List<StockOrderSumInfo> { info }, true);
        }
        public override void DoCancel()
        {
            // Cancel, modify, supplement, opposite and convert actions all act on the whole
            // current selection.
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
        #endregion

        #region Init & UnInit

        public override void Init()
        {
            // The settings must be loaded before base.Init, because Filter reads _showDir and
            // _showStrategyOrder.
            _showDir = ConfigCenter.Instance.GetConfigInt(FatherConfigType, "Dir", 1);
            _showStrategyOrder = ConfigCenter.Instance.GetConfigBool(ConfigType.ExLib, "IsCheckIsShowStrategyInOrder", true);
            ShowFilterStrategyOrder = _showStrategyOrder;
            PriceFilterVM.OnPriceFilter += OnPriceFilter;
            base.Init();
            
        }


        protected override void Subscribe()
        {
            // Adds direction, parameter, system-parameter and stop-work handlers on top of the
            // base subscriptions.
            base.Subscribe();
            this.Subscribe<OrderDirChangedEventArgs>(SetShowDir);
            this.Subscribe<OnParamChangedEventArgs>(DoUpdateParam);
            this.EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Subscribe(OnSysParamChanged);
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
            this.InfoList.CollectionChanged += OrderInfos_CollectionChanged;
        }
        private void OrderInfos_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only logs how many items were added to the collection; it changes no state.
            if (e.NewItems != null)
                LogHelper.Logger.Debug(e.NewItems.Count.ToString());
        }
        protected override void UnSubscribe()
        {
            // Removes the event-aggregator subscriptions added in Subscribe.
            base.UnSubscribe();
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
            this.Unsubscribe<OrderDirChangedEventArgs>(SetShowDir);
            this.Unsubscribe<OnParamChangedEventArgs>(DoUpdateParam);

            this.EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Unsubscribe(OnSysParamChanged);
        }

        protected override void DoCheckStatusCommand()
        {
            // A status-check command reloads the orders and republishes the selection.
            GetInfo();
            PubSelectedInfo();
        }

        protected override void SelectionChanged(object obj)
        {
            PubSelectedInfo();
        }
        #endregion

        #region Pravite Method : 加载显示订单
        public override void GetInfo()
        {
            // Both caches are replaced, not cleared, before the rebuild. Each passing order goes
            // into _realOrderInfos and _subList, but into tmpList only if it also passes the price
            // filter.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
             {
                 this._realOrderInfos = new List<StockOrderSumInfo>();

                 this._subList = new List<SubQuotationCode>();

                 List<StockOrderSumInfo> tmpList = new List<StockOrderSumInfo>();
                 foreach (SumOrderData data in DC.SumOrderDC.Secu.AllData())
                 {
                     if (Filter(data))
                     {
                         StockOrderSumInfo sumOrder = new StockOrderSumInfo(data, true);
                         // LastPrice is 0 when the order has no code or no market snapshot.
                         // OnQuotationRecevied replaces it later.
                         sumOrder.LastPrice = data.Code == null ? 0 : (data.Code.Maket.HaveMarket ? data.Code.Maket.Market.LastPrice : 0);
                         if (PriceFilterVM.ComparePrice(sumOrder.Order_price, sumOrder.Exchange_no, sumOrder.StockCode))
                         {
                             tmpList.Add(sumOrder);
                         }
                         // Keeps _realOrderInfos unique per batch. tmpList is not de-duplicated.
                         if (_realOrderInfos.FirstOrDefault(p => p.Batch_no == sumOrder.Batch_no) == null)
                             _realOrderInfos.Add(sumOrder);

                         _subList.Add(new SubQuotationCode
                         {
                             ExchangeNo = sumOrder.Exchange_no,
                             StockCodeNo = sumOrder.StockCodeNo,
                             Code = sumOrder.StockCode
                         });
                     }
                 }
                 // InfoList is replaced through a blocking Invoke on the base Dispatcher, and the
                 // batch subscription below runs only after that returns.
                 base.Dispatcher.Invoke(new Action(() =>
                 {
                     InfoList = new ObservableCollectionEx<StockOrderSumInfo>(tmpList.OrderByDescending(p => p.Batch_no));
                 }));

                 if (_subList != null && _subList.Count > 0)
                 {
                     // Passing this as the IQuotaCallBack routes pushes for these codes to
                     // OnQuotationRecevied.
                     DC.QuotationDC.Instance.SubBatchQuotation(_subList, this);
                 }
             });
        }
        #endregion

        #region Override Method


        protected override void OnRemovedInfoEx(StockOrderSumInfo info)
        {
            // Removing a selected row changes the selection. The publish is deferred to
            // OnDataChanged through _needPublish.
            if (SelectedInfoList.Contains(info))
            {
                _needPublish = true;
            }

            if (_realOrderInfos.Contains(info))
                _realOrderInfos.Remove(info);
        }

        private void OnSysParamChanged(SysParamSetArg sysparam)
        {
            _showStrategyOrder = ConfigCenter.Instance.GetConfigBool(ConfigType.ExLib, "IsCheckIsShowStrategyInOrder", true);
            ShowFilterStrategyOrder = _showStrategyOrder;
            GetInfo();
        }

        protected override void OnInsertedInfoEx(StockOrderSumInfo info, SumOrderData data)
        {
            // An insert for a Batch_no already cached updates the cached object in place, so
            // references held in InfoList stay valid. The order's code is then subscribed on its
            // own.
            StockOrderSumInfo tmpInfo = _realOrderInfos.FirstOrDefault(p => p.Batch_no == info.Batch_no);
            if (tmpInfo == null)
            {
                _realOrderInfos.Add(info);
            }
            else
            {
                tmpInfo.Update(data);
            }
            if (data.Code != null && data.Code.CodeInfo != null)
                DC.QuotationDC.Instance.SubQuotation(data.Code.CodeInfo.CodeNo, this);
        }

        protected override void OnUpdatedInfoEx(StockOrderSumInfo info, SumOrderData data)
        {
            // Finds the cached row with CompareInfo against the incoming data, not by the info
            // reference. When nothing matches, the update is dropped here.
            StockOrderSumInfo tmpInfo = _realOrderInfos.FirstOrDefault(p => CompareInfo(p, data));
            if (tmpInfo != null)
                tmpInfo.Update(data);
        }

        protected override bool OnPriceFilter(StockOrderSumInfo info, SumOrderData data)
        {
            // Price-filter hook for the base class, using the same ComparePrice test as GetInfo.
            return PriceFilterVM.ComparePrice(info.Order_price, info.Exchange_no, info.StockCode);
        }

        protected override void OnDataChanged(List<SumOrderData> dataList)
        {
            if (_needPublish)
            {
                _needPublish = false;
                PubSelectedInfo();
            }
        }

        

        /// <summary>
        /// A chain of rejection rules applied in order; an order is shown only if it survives every
        /// one of them. The first rule requires its operation way to be in OperWayList.
        /// </summary>
        protected override bool Filter(SumOrderData orderInfo)
        {
            //交易方向筛选
            if (!this.OperWayList.Contains(orderInfo.OrderOperWay))
                return false;
            //策略状态下如果显示策略子订单，以或运算
            if (OperWayNormalList != null && OperWayNormalList.Count() != 0)
            {
                // Strategy child orders are hidden only when the setting is off and a non-empty
                // normal list exists to test against.
                if (this._showStrategyOrder == false)
                {
                    if (!this.OperWayNormalList.Contains(orderInfo.OrderOperWay))
                    {
                        LogHelper.Logger.Debug(string.Format("{0}策略子单不展示", this._clientType));
                        return false;
                    }
                }
            }

            //买卖方向过滤
            if (this._conDirAndOrder)
            {
                // For example, with _showDir 1 an order with OrderDir 2 is rejected, while with
                // _showDir 0 or 3 it passes.
                if (_showDir != 0 && _showDir != 3)
                {
                    if (orderInfo.OrderDir != this._showDir)
                    {
                        LogHelper.Logger.Debug(String.Format("{0}方向过滤，展示方向{1},订单方向{2}", this._clientType, this._showDir, orderInfo.OrderDir));
                        return false;
                    }
                }
            }

            //根据配置筛选订单
            int[] otherid = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();

            //筛选非本地操作员
            if ((ConfigCenter.Instance.IsShowOrther && !otherid.Contains(orderInfo.OperatorNo)) ||
                (!ConfigCenter.Instance.IsShowOrther && orderInfo.OperatorNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                //创新产品交易的订单不过滤
                if (orderInfo.OperatorNo != (int)DataDicConst.OperatorChannel.OperatorChannel_Creative)
                {
                    // Reached when the operator test failed for an order not from the creative
                    // channel. With IsShowOrther on, its operator is not in the allowed list; with
                    // it off, the order is not from the logged-in operator.
                    LogHelper.Logger.Debug($"过滤非本地操作员下达的订单:{orderInfo.OperatorNo}-{string.Join(",", otherid)}");
                    return false;
                }
            }
            // With IsTradCancelCheck off, status "5" orders are hidden. So are orders with some
            // cancelled or wasted quantity whose cancel, waste and execution add up to the order
            // quantity. For example, qty 1000 with 600 executed and 400 cancelled is hidden, but
            // with 300 cancelled it is still shown.
            if (!IsTradCancelCheck)
            {
                if (orderInfo.Status == "5")
                    return false;
                else if (orderInfo.WasteQty != 0 || orderInfo.CancelQty != 0)
                {

                    if ((orderInfo.CancelQty + orderInfo.WasteQty + orderInfo.ExecutionQty) == orderInfo.OrderQty)
                    {
                        LogHelper.Logger.Debug(string.Format("{0}交易已撤销过滤{1}", this._clientType, orderInfo.BatchNo));
                        return false;
                    }

                }
            }
            // With IsTradDoneCheck off, status "3" orders are hidden.
            if (!IsTradDoneCheck)
            {
                if (orderInfo.Status == "3")
                    return false;
            }
            // For the STKOPT client, exchange 3 orders need the SH sum-order menu and exchange 4
            // orders need the SZ one; without the menu those orders are hidden.
            if (this._clientType == ClientType.ClientType_STKOPT && orderInfo.Code?.CodeInfo != null)
            {
                if (!SystemFunctionCenter.Instance.IsExistMenuNo((int)MenuType.ClientMenu_TradingPannerSHSumOrder))
                {
                    if (orderInfo.Code.CodeInfo.ExchangeNo == 3)
                    {
                        return false;
                    }
                }
                if (!SystemFunctionCenter.Instance.IsExistMenuNo((int)MenuType.ClientMenu_TradingPannerSZSumOrder))
                {
                    if (orderInfo.Code.CodeInfo.ExchangeNo == 4)
                    {
                        return false;
                    }
                }
            }
            // For the STDARB client, exchange 3 and 4 orders are always hidden.
            if (this._clientType == ClientType.ClientType_STDARB && orderInfo.Code?.CodeInfo != null)
            {
                if (orderInfo.Code.CodeInfo.ExchangeNo == 3)
                {
                    return false;
                }
                if (orderInfo.Code.CodeInfo.ExchangeNo == 4)
                {
                    return false;
                }
            }
            // For the pledge client, exchanges 1, 2 and 6 are always hidden. Exchanges 3 and 4 are
            // checked against different menus depending on whether the operation way is in
            // OperWayNormalList, and that check runs only when the list is non-empty.
            if (this._clientType == ClientType.Client_PLEDGE_TD && orderInfo.Code?.CodeInfo != null)
            {
                //沪A股质押式报价回购
                if (orderInfo.Code.CodeInfo.ExchangeNo == 1)
                {
                    return false;
                }
                //沪B股质押式报价回购
                if (orderInfo.Code.CodeInfo.ExchangeNo == 2)
                {
                    return false;
                }
                //深B股质押式报价回购
                if (orderInfo.Code.CodeInfo.ExchangeNo == 6)
                {
                    return false;
                }
                if (OperWayNormalList != null && OperWayNormalList.Count() != 0)
                {
                    //沪市GCBJ
                    //深市GCBJ
                    if (OperWayNormalList.Contains(orderInfo.OrderOperWay))
                    {
                        if (orderInfo.Code.CodeInfo.ExchangeNo == 3 && !SystemFunctionCenter.Instance.IsExistMenuNo((int)MenuType.ClientMenu_TradingPannerSHGC))
                        {
                            //没有沪市功能
                            return false;
                        }
                        if (orderInfo.Code.CodeInfo.ExchangeNo == 4 && !SystemFunctionCenter.Instance.IsExistMenuNo((int)MenuType.ClientMenu_TradingPannerSZGc))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        //沪A股交易委托
                        //深A股交易委托
                        if (orderInfo.Code.CodeInfo.ExchangeNo == 3 && !SystemFunctionCenter.Instance.IsExistMenuNo((int)MenuType.ClientMenu_TradingPannerSHA))
                        {
                            //没有沪市功能
                            return false;
                        }
                        if (orderInfo.Code.CodeInfo.ExchangeNo == 4 && !SystemFunctionCenter.Instance.IsExistMenuNo((int)MenuType.ClientMenu_TradingPannerSZA))
                        {
                            return false;
                        }
                    }
                }

            }
            // The strategy child-order box only applies while the box itself is shown.
            if (ShowFilterStrategyOrder)
            {
                if (IsFilterStrategyOrderCheck)
                {
                    if (!this.OperWayNormalList.Contains(orderInfo.OrderOperWay))
                    {
                        LogHelper.Logger.Debug(string.Format("{0}策略子单不展示", this._clientType));
                        return false;
                    }
                }
            }            
            return true;
        }
        #endregion


        #region Override Method
        /// <summary>
        /// Re-applies the price filter to the cached rows first, then asks the data center to
        /// refresh, so changes arrive later through the insert and update hooks.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            OnPriceFilter();
            DC.SumOrderDC.Secu.Refresh();
        } 

        /// <summary>
        /// Returns early when nothing is cached. Otherwise it updates every cached row with the
        /// pushed StockCodeNo.
        /// </summary>
        public virtual void OnQuotationRecevied(QuotationData obj)
        {
            if (this._realOrderInfos.Count == 0)
                return;

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
             {
                 for (int i = 0; i < this._realOrderInfos.Count; i++)
                 {
                     StockOrderSumInfo tmpInfo = this._realOrderInfos[i];
                     if (tmpInfo.StockCodeNo == obj.stockCodeNo)
                     {
                         if (obj.stockData.NewPrice != 0)
                         {
                             // The price is scaled by PriceUnit; for example, NewPrice 12345 with
                             // PriceUnit 1000 gives 12.345. A zero NewPrice falls back to
                             // PrevClose.
                             tmpInfo.LastPrice = (double)obj.stockData.NewPrice / obj.stockData.PriceUnit;
                         }
                         else
                         {
                             tmpInfo.LastPrice = (double)obj.stockData.PrevClose / obj.stockData.PriceUnit;
                         }
                         // The price filter is re-run after the price change, and the row is
                         // removed or added on the UI Dispatcher to match.
                         if (!PriceFilterVM.ComparePrice(tmpInfo.Order_price, tmpInfo.Exchange_no, tmpInfo.StockCode))
                         {
                             //判断这里不满足过滤条件，就从源数据中移除
                             base.Dispatcher.Invoke(new Action(() =>
                             {
                                 if (InfoList.Contains(tmpInfo))
                                 {
                                     InfoList.Remove(tmpInfo);
                                 }
                             }));
                         }
                         else
                         {
                             base.Dispatcher.Invoke(new Action(() =>
                             {
                                 if (!this.InfoList.Contains(tmpInfo))
                                 {
                                     // A row coming back is appended at the end rather than in
                                     // Batch_no order, until the next full reload re-sorts.
                                     this.InfoList.Add(tmpInfo);
                                 }
                             }));

                         }
                     }
                 }
             });
        }

        public override void UnInit()
        {
            // Unhooks the filter event and drops every quotation subscription registered with this
            // callback before the base teardown.
            PriceFilterVM.OnPriceFilter -= OnPriceFilter;
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            base.UnInit();
        }

        #endregion
    }
}
