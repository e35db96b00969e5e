/*
 * Shows one grid row per strategy batch by turning SumStrategyData records into StrategySumInfo
 * rows. GetInfo rebuilds the rows on the plugin work dispatcher through Filter and the price
 * filter. Every row that passes Filter is kept in _realStrategySumInfos, while InfoList holds only
 * the rows that also pass the price filter. Each stock code seen is collected into _subList and
 * subscribed for quotations with this object as the callback. OnQuotationRecevied then updates
 * last prices and adds rows to InfoList or removes them. Selection changes publish a
 * StrategySumSelectionChangedEventArgs, and the commands pass the selected rows to base-class
 * operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Interface;
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom.EventArgs;
using System.Windows.Input;
using WELVAVEX.Client.DataCenter.Data;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.Commom.Utility;
using System.Windows;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using System.Diagnostics;
using WELVAVEX.Client.DataCenter.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Runtime.ConstrainedExecution;
using Telerik.Windows.Controls.GridView;
using System.Collections;
using WELVAVEX.Client.TradingInfo;
using DC = WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Commom.Command;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// Implements IQuotaCallBack because this instance is passed to QuotationDC.SubBatchQuotation,
    /// which is what routes quotations to OnQuotationRecevied.
    /// </summary>
    public class LDStrategySumInfoViewModel : BaseStrategyViewModel<StrategySumInfo, SumStrategyData>, IQuotaCallBack
    {
        #region 订阅报盘
        /// <summary>
        /// Kept so UnSubscribe can release the StrategyData change subscription made in Subscribe.
        /// </summary>
        private SubscriptionToken _subsriTokenStrategy;
        /// <summary>
        /// Direction filter that Filter reads. UpdateByParam sets it, and 0 means rows of every
        /// direction are shown.
        /// </summary>
        private int _showDir = 0;

        /// <summary>
        /// Set in the constructor from ConfigType and refreshed from FatherConfigType whenever a
        /// global parameter change arrives.
        /// </summary>
        private bool _canCopyStrategyCommand = false;

        public bool CanCopyStrategyCommand
        {
            get
            {
                return _canCopyStrategyCommand;
            }
            set
            {
                SetProperty(ref _canCopyStrategyCommand, value);
            }
        }
        #endregion
        //行情随着策略走

        List<SubQuotationCode> _subList = new List<SubQuotationCode>();
        /// <summary>
        /// Holds every row that passed Filter, whether or not the price filter hides it, so later
        /// price ticks can bring a hidden row back into InfoList.
        /// </summary>
        List<StrategySumInfo> _realStrategySumInfos = new List<StrategySumInfo>();//有缓存行情基础信息数据
        private PriceFilterViewModel _priceFilterVM = new PriceFilterViewModel();

        public LDStrategySumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
            // The flag stays false when the config key is absent.
            CanCopyStrategyCommand = ConfigCenter.Instance.GetConfigBool(ConfigType, "is_enable_order_copy", false);
        }


        /// <summary>
        /// Holds the con_dir_order value as of the last rebuild in UpdateByParam, so the first
        /// event after the setting is turned off still triggers one rebuild.
        /// </summary>
        private bool initset = false;
        /// <summary>
        /// Stays false until UpdateByParam has handled its first direction event. Until then that
        /// method never returns early.
        /// </summary>
        private bool isfirst = false;
        /// <summary>
        /// Rebuilds both the cache and InfoList from the full SumStrategyDC data set. This is also
        /// the handler for status checks and for direction changes.
        /// </summary>
        public override void GetInfo()
        {

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                {
                    // Detaches handlers from the previous rows before the cache is cleared, so
                    // discarded rows stop raising selection callbacks into this view model.
                    foreach (var infoObj in _realStrategySumInfos)
                    {
                        infoObj.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                        infoObj.Before_IsSelected_ChangedHandler -= Before_IsSelected_ChangedHandler;
                    }

                    var sourceInfoList = DC.SumStrategyDC.Ins.AllData();


                    var tempList = new List<StrategySumInfo>();
                    _realStrategySumInfos.Clear();
                    if (sourceInfoList.Count > 0)
                    {
                        foreach (var data in sourceInfoList)
                        {
                            if (Filter(data))
                            {
                                var infoObj = new StrategySumInfo();
                                infoObj.Create(data);
                                infoObj.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                                infoObj.Before_IsSelected_ChangedHandler += Before_IsSelected_ChangedHandler;
                                // Uses the cached market last price when the code has one, and 0
                                // when Code is null or has no market.
                                infoObj.LastPrice = data.Code == null ? 0 : data.Code.Maket.HaveMarket ? data.Code.Maket.Market.LastPrice : 0;
                                // Finds the child StrategyData records that share this batch
                                // number. Their count and values drive the summary overrides
                                // below.
                                var sintegals = DC.StrategyDC.Ins.FindAll(o => o.StrategyBatchNo == infoObj.StrategyBatchNo);

                                // When a batch has more than one child strategy and price_type is
                                // 2, the price text is blanked.
                                if (sintegals != null && sintegals.Count > 1 && (infoObj.price_type == 2))
                                {
                                    infoObj.strategy_price_str = "";
                                }
                                if (sintegals != null && sintegals.Count > 0)
                                {
                                    // When the child strategies differ in type, the distinct types
                                    // are joined with "-". For example, types A and B give "A-B",
                                    // and the Substring drops the trailing dash. With a single
                                    // type, the value set by Create stays.
                                    var ltyp = sintegals.Select(p => p.TargetStrategyType).Distinct();

                                    if (ltyp.Count() > 1)
                                    {
                                        var ltyps = "";
                                        foreach (var item in ltyp)
                                        {
                                            ltyps += item + "-";
                                        }
                                        infoObj.target_strategy_type = ltyps.Substring(0, ltyps.Length - 1);
                                    }
                                    // Child strategies that use different brokers get a fixed
                                    // marker string in place of a single broker name.
                                    if (sintegals.Select(p => p.StrategyExecBroker).Distinct().Count() > 1)
                                    {
                                        infoObj.strategy_exec_broker = "混合";
                                    }
                                }
                                // ViewFitler only decides whether the row is displayed. The row
                                // still goes into the cache below so that quotation updates can
                                // show it later.
                                if (ViewFitler(infoObj))
                                {
                                    tempList.Add(infoObj);
                                }
                                _realStrategySumInfos.Add(infoObj);

                                //行情处理
                                if (data.Code != null && data.Code.CodeInfo != null &&
                                 _subList.FirstOrDefault(o => o.StockCodeNo == data.Code.CodeInfo.CodeNo && o.ExchangeNo == data.Code.CodeInfo.ExchangeNo) == null)
                                {
                                    // Each exchange/code pair is added only once. This class never
                                    // removes entries, so the list grows across rebuilds.
                                    _subList.Add(new SubQuotationCode()
                                    {
                                        ExchangeNo = data.Code.CodeInfo.ExchangeNo,
                                        StockCodeNo = data.Code.CodeInfo.CodeNo,
                                        Code = data.Code.CodeInfo.Code
                                    });

                                }
                            }
                        }
                    }
                    // InfoList must be replaced on the UI dispatcher. Rows are sorted by batch
                    // number descending, so batches 12, 30 and 7 show as 30, 12, 7. The select-all
                    // state is then recomputed for the new list.
                    Dispatcher.BeginInvoke(() =>
                    {
                        InfoList = new ObservableCollectionEx<StrategySumInfo>(tempList.OrderByDescending(o => o.StrategyBatchNo));
                        DealCommandSelectionChanged();
                    });
                    // Sends the whole accumulated list again each time, with this object as the
                    // quotation callback.
                    if (_subList != null && _subList.Count > 0)
                        DC.QuotationDC.Instance.SubBatchQuotation(_subList, this);
                }
            });
        }

        /// <summary>
        /// Hooks the price filter before base initialisation runs, and UnInit unhooks it in the
        /// same order.
        /// </summary>
        public override void Init()
        {
            PriceFilterVM.OnPriceFilter += OnPriceFilter;
            base.Init();
        }


        public override void UnInit()
        {
            PriceFilterVM.OnPriceFilter -= OnPriceFilter;
            base.UnInit();
        }

        /// <summary>
        /// Reapplies the price filter to the cached rows after the filter settings change. InfoList
        /// is rebuilt in cache order, not in the descending batch order that GetInfo uses.
        /// </summary>
        void OnPriceFilter()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                var orders = new List<StrategySumInfo>();
                for (int i = 0; i < _realStrategySumInfos.Count; i++)
                {
                    // Refreshes the last price before comparing, so the filter sees a current
                    // value.
                    _realStrategySumInfos[i].GetLastPrice();

                    if (PriceFilterVM.ComparePrice(_realStrategySumInfos[i].strategy_price, _realStrategySumInfos[i].exch_no, _realStrategySumInfos[i].stock_code))
                        orders.Add(_realStrategySumInfos[i]);
                }
                InfoList = new ObservableCollectionEx<StrategySumInfo>(orders);
            });
        }

        /// <summary>
        /// Rows with a blank stock code or exch_no 0 are always shown because there is no price to
        /// compare. Other rows get a fresh last price and are then checked by the price filter.
        /// </summary>
        private bool ViewFitler(StrategySumInfo Model)
        {
            if (String.IsNullOrWhiteSpace(Model.StockCode) || Model.exch_no == 0)
            {
                return true;
            }
            Model.GetLastPrice();
            return PriceFilterVM.ComparePrice(Model.strategy_price, Model.exch_no, Model.StockCode);
        }



        /// <summary>
        /// Base hook for a newly inserted record. A batch that is already cached is updated in
        /// place instead of being added a second time, which keeps one cache entry per batch
        /// number.
        /// </summary>
        protected override void OnInsertedInfoEx(StrategySumInfo info, SumStrategyData data)
        {
            var record = _realStrategySumInfos.FirstOrDefault(p => p.StrategyBatchNo == data.StrategyBatchNo);
            if (record == null)
            {
                _realStrategySumInfos.Add(info);
            }
            else
            {
                record.Update(data);
            }



            if (data.Code != null && data.Code.CodeInfo != null)
            {
                // Fetches the row's last price from QuotationDC by exchange and stock code.
                info.LastPrice = DC.QuotationDC.Instance.GetLastPrice(info.exch_no, info.StockCode, 5000);
            }

            //行情处理
            if (data.Code != null && data.Code.CodeInfo != null && _subList.FirstOrDefault(o => o.StockCodeNo == data.Code.CodeInfo.CodeNo && o.ExchangeNo == data.Code.CodeInfo.ExchangeNo) == null)
            {
                // The new code is only recorded here. The subscription request itself is sent from
                // OnDataChanged.
                _subList.Add(new SubQuotationCode()
                {
                    ExchangeNo = data.Code.CodeInfo.ExchangeNo,
                    StockCodeNo = data.Code.CodeInfo.CodeNo,
                    Code = data.Code.CodeInfo.Code
                });

            }
        }

        /// <summary>
        /// Drops the row from the cache so later quotations and price-filter passes no longer touch
        /// it.
        /// </summary>
        protected override void OnRemovedInfoEx(StrategySumInfo info)
        {
            if (_realStrategySumInfos.Contains(info))
                _realStrategySumInfos.Remove(info);
        }

        /// <summary>
        /// Finds the cached row with the base CompareInfo match instead of by reference, and
        /// updates that cached object.
        /// </summary>
        protected override void OnUpdatedInfoEx(StrategySumInfo info, SumStrategyData data)
        {
            var lastInfo = _realStrategySumInfos.FirstOrDefault(p => CompareInfo(p, data));
            if (lastInfo != null)
            {
                lastInfo.Update(data);
            }
        }
        /// <summary>
        /// Base price-filter hook. It runs the same comparison as ViewFitler but has no blank-code
        /// shortcut and does not refresh the price first.
        /// </summary>
        protected override bool OnPriceFilter(StrategySumInfo info, SumStrategyData data)
        {
            return PriceFilterVM.ComparePrice(info.strategy_price, info.exch_no, info.StockCode);
        }


        /// <summary>
        /// Resends the subscription after base data changes, so codes collected by OnInsertedInfoEx
        /// get subscribed.
        /// </summary>
        protected override void OnDataChanged(List<SumStrategyData> dataList)
        {
            //行情处理
            if (_subList != null && _subList.Count > 0)
                DC.QuotationDC.Instance.SubBatchQuotation(_subList, this);
        }

        /// <summary>
        /// A status check triggers a full rebuild through GetInfo.
        /// </summary>
        protected override void DoCheckStatusCommand()
        {
            GetInfo();
        }

        /// <summary>
        /// Recomputes summary fields when child StrategyData records change, working on the plugin
        /// work dispatcher.
        /// </summary>
        private void OnDataStrategyChanged(DataChangedEventArgs<StrategyData> obj)
        {
            if (obj == null || obj.Datas == null || obj.Datas.Count == 0)
                return;
            LogHelper.Logger.Debug(GetType().FullName + "OnDataChanged" + obj.Datas.Count);
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (StrategyData strategy in obj.Datas)
                {

                    // Records with batch number 0 are skipped.
                    if (strategy != null && strategy.StrategyBatchNo != 0)
                    {

                        // Looks up only rows currently in InfoList, so cached rows hidden by the
                        // price filter are not updated here.
                        StrategySumInfo strategysum = InfoList.FirstOrDefault(o => o.StrategyBatchNo == strategy.StrategyBatchNo);

                        if (strategysum != null)
                        {

                            IList<StrategyData> sintegals = DC.StrategyDC.Ins.FindAll(o => o.StrategyBatchNo == strategy.StrategyBatchNo);
                            if (sintegals != null && sintegals.Count > 0)
                            {
                                // Each distinct combination of group, account, product, exchange,
                                // code and comm id contributes the participation rate of its first
                                // record. For example, two records sharing one key with rate 0.1,
                                // plus one other record with rate 0.2, give 0.3.
                                double totalParticipationRate = sintegals.GroupBy(p => new { p.ExchGroupNo, p.AssetAccoNo, p.ProductNo, p.ExchNo, p.StockCode, p.CommId }).Sum(o => new StrategyParam(o.First().TargetStrategyParam).ParticipationRate);
                                strategysum.TargetStrategyParam.ParticipationRateAll = totalParticipationRate;
                            }

                            // Applies the same price-text, strategy-type and broker rules that
                            // GetInfo uses, so the two paths give the same summary.
                            if (sintegals != null && sintegals.Count > 1 && (strategysum.price_type == 2))
                            {
                                strategysum.strategy_price_str = "";
                            }
                            if (sintegals != null && sintegals.Count > 0)
                            {
                                var ltyp = sintegals.Select(p => p.TargetStrategyType).Distinct();

                                if (ltyp.Count() > 1)
                                {
                                    var ltyps = "";
                                    foreach (var item in ltyp)
                                    {
                                        ltyps += item + "-";
                                    }
                                    strategysum.target_strategy_type = ltyps.Substring(0, ltyps.Length - 1);
                                }
                            }
                            if (sintegals.Select(p => p.StrategyExecBroker).Distinct().Count() > 1)
                            {
                                strategysum.strategy_exec_broker = "混合";
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Registers for global parameter changes, order direction changes, StrategyData changes
        /// and the stop-work event.
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();

            //参数变更的全局加载器
            this.Subscribe<OnParamChangedEventArgs>(DoUpdateParam);
            this.Subscribe<OrderDirChangedEventArgs>(UpdateByParam);


            //有策略有更新，刷新
            this._subsriTokenStrategy = DataChangedHelper.Subscribe<StrategyData>(FilterData.ClearSystem, OnDataStrategyChanged);

            // SaveConfig runs when the stop-work event is published.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
        }

        /// <summary>
        /// Removes every subscription made in Subscribe. The two methods must be changed together.
        /// </summary>
        protected override void UnSubscribe()
        {
            base.UnSubscribe();

            this.Unsubscribe<OrderDirChangedEventArgs>(UpdateByParam);
            this.Unsubscribe<OnParamChangedEventArgs>(DoUpdateParam);
            DataChangedHelper.Unsubscribe<StrategyData>(this._subsriTokenStrategy);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(SaveConfig);
        }

        #region 全局加载参数变更
        /// <summary>
        /// Reads the flag from FatherConfigType, whereas the constructor reads it from ConfigType.
        /// </summary>
        void DoUpdateParam(OnParamChangedEventArgs args)
        {

            CanCopyStrategyCommand = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "is_enable_order_copy", false);
        }
        #endregion
        /// <summary>
        /// Example with con_dir_order on and _showDir 0: a direction-1 event sets _showDir to 1 and
        /// rebuilds, and a second direction-1 event does nothing. If the setting is then turned
        /// off, the next event still passes because initset is true. It resets _showDir to 0,
        /// clears initset and rebuilds, and later events return early.
        /// </summary>
        void UpdateByParam(OrderDirChangedEventArgs args)
        {
            var cons = ConfigCenter.Instance.GetConfigBool(FatherConfigType, "con_dir_order", false);
            if (isfirst && !initset && !cons)
            {
                return;
            }
            isfirst = true;
            if ((cons && _showDir != args.OrderDir))
            {
                initset = cons;
                _showDir = args.OrderDir;
                GetInfo();
            }
            else if (!cons)
            {
                initset = cons;
                _showDir = 0;
                GetInfo();
            }
        }

        /// <summary>
        /// Checks are applied in this order: base filter, operator, operation way, direction,
        /// finished status, then the client-type exchange rules.
        /// </summary>
        protected override bool Filter(SumStrategyData data)
        {
            if (!base.Filter(data))
                return false;
            int[] opers = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();

            // With IsShowOrther set, records from operators outside the allowed list are dropped.
            // Without it, only the current operator's records are kept. System operator numbers
            // are exempt in both cases.
            if ((ConfigCenter.Instance.IsShowOrther == true && !opers.Contains(data.OperatorNo))
                || (ConfigCenter.Instance.IsShowOrther == false && data.OperatorNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (!SystemOperateNo.isSystemOpNo(data.OperatorNo))
                {
                    if (opers != null)
                        LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + data.OperatorNo + "-" + string.Join<int>(",", opers));
                    else
                        LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + data.OperatorNo + "-");
                    return false;
                }
            }


            // Only records whose operation way appears in the base OperWayList are kept.
            if (!OperWayList.Contains(data.StrategyOperWay))
                return false;

            // Direction filtering applies only when con_dir_order is on and a nonzero direction
            // has been chosen.
            if (ConfigCenter.Instance.GetConfigBool(FatherConfigType, "con_dir_order", false))
            {
                if (_showDir != 0)
                {
                    if (data.StrategyDir != _showDir)
                    {
                        return false;
                    }
                }

            }
            // Unless IsTradDoneCheck is set, records with status 3, 5, 6 or 7 are dropped, and a
            // warning is logged for each batch.
            if (!IsTradDoneCheck)
            {
                if (data.StrategyStatus == "3" || data.StrategyStatus == "5" || data.StrategyStatus == "6" || data.StrategyStatus == "7")
                {
                    LogHelper.Logger.Warn("未勾选已完成按钮，已完成的策略将会被过滤！策略批号为：" + data.StrategyBatchNo);
                    return false;
                }
            }

            // Per client type, certain exchange numbers are excluded. Rows without
            // data.Code.CodeInfo skip this exchange check.
            if (_clientType == ClientType.Client_Hk && data.Code != null && data.Code.CodeInfo != null)
            {
                // For Client_Hk, exchanges 3 and 4 are excluded.
                if (data.Code.CodeInfo.ExchangeNo == 3)
                    return false;
                if (data.Code.CodeInfo.ExchangeNo == 4)
                    return false;
            }
            if (_clientType == ClientType.Client_SZHKHB && data.Code != null && data.Code.CodeInfo != null)
            {
                // For Client_SZHKHB, exchanges 1, 2 and 6 are always excluded. Exchanges 3 and 4
                // are kept only when their menu number is present.
                if (data.Code.CodeInfo.ExchangeNo == 1)
                    return false;
                if (data.Code.CodeInfo.ExchangeNo == 2)
                    return false;
                if (data.Code.CodeInfo.ExchangeNo == 6)
                    return false;
                if (data.Code.CodeInfo.ExchangeNo == 3 && !SystemFunctionCenter.Instance.IsExistMenuNo(11015021))
                    return false;
                if (data.Code.CodeInfo.ExchangeNo == 4 && !SystemFunctionCenter.Instance.IsExistMenuNo(11015022))
                    return false;
            }
            return true;
        }

        #region IQuotaCallBack Members

        /// <summary>
        /// Matches cached rows by stock_code_no. The price is NewPrice divided by PriceUnit,
        /// falling back to PrevClose when NewPrice is 0; for example, 12345 with unit 1000 gives
        /// 12.345. The row is then added to InfoList or removed from it according to the price
        /// filter.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            // Returns early when the cache is empty, so no work item is queued.
            if (_realStrategySumInfos.Count == 0)
                return;

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                for (int i = 0; i < _realStrategySumInfos.Count; i++)
                {
                    var tmpInfo = _realStrategySumInfos[i];
                    if (tmpInfo.stock_code_no == obj.stockCodeNo)
                    {
                        if (obj.stockData.NewPrice != 0)
                            tmpInfo.LastPrice = (double)obj.stockData.NewPrice / obj.stockData.PriceUnit;
                        else
                            tmpInfo.LastPrice = (double)obj.stockData.PrevClose / obj.stockData.PriceUnit;

                        if (!PriceFilterVM.ComparePrice(tmpInfo.strategy_price, tmpInfo.exch_no, tmpInfo.stock_code))
                        {
                            // Invoke blocks the work thread until the UI change is done, so later
                            // iterations see the updated InfoList.
                            Dispatcher.Invoke(() =>
                            {
                                if (InfoList.Contains(tmpInfo))
                                {
                                    InfoList.Remove(tmpInfo);
                                }
                            });
                        }
                        else
                        {
                            Dispatcher.Invoke(() =>
                            {
                                if (!InfoList.Contains(tmpInfo))
                                {
                                    // Rows that come back are appended at the end, not placed in
                                    // batch order.
                                    InfoList.Add(tmpInfo);
                                }
                            });
                        }
                    }
                }
            });
        }

        #endregion


        #region ViewModel
        public PriceFilterViewModel PriceFilterVM
        {
            get { return _priceFilterVM; }
            set
            {
                SetProperty(ref _priceFilterVM, value);
            }
        }
        #endregion

        #region base_method
        /// <summary>
        /// Sets the select-all state: false when nothing is selected or the list is empty, null for
        /// a partial selection, and true when every row is selected. With three rows and one
        /// selected, it is null.
        /// </summary>
        protected virtual void DealCommandSelectionChanged()
        {
            if (InfoList.Count == 0 || InfoList.Where(o => o.IsSelected).Count() == 0)
            {
                IsAllSelected = false;
            }
            else if (InfoList.Where(o => o.IsSelected).Count() != InfoList.Count)
            {
                IsAllSelected = null;
            }
            else
            {
                if (InfoList.Where(o => o.IsSelected).Count() == InfoList.Count)
                    IsAllSelected = true;
            }

        }

        /// <summary>
        /// Sets the refresh mode to MoreForOne before publishing, so the published selection
        /// reflects the reset.
        /// </summary>
        protected override void ReSetSelect()
        {
            base.ReSetSelect();
            _currentFresh = FreshEnum.MoreForOne;
            PushMsg();
        }

        /// <summary>
        /// Publishes the selection for other views. StrategyIds are the RowIds of all child
        /// StrategyData records in the selected batches. AllStrategyBatchNos covers the whole of
        /// InfoList even when nothing is selected. SetPosiNav runs on each selected row before the
        /// event is published.
        /// </summary>
        protected override void PushMsg()
        {
            var selArg = new StrategySumSelectionChangedEventArgs();
            selArg.ClientType = _clientType;
            if (SelectedInfoListEx != null && SelectedInfoListEx.Count > 0)
            {
                var tempList = DC.StrategyDC.Ins.FindAll(p => SelectedInfoListEx.Select(o => o.StrategyBatchNo).Contains(p.StrategyBatchNo));
                selArg.StrategyIds = tempList.Select(x => x.RowId).ToList();
                selArg.StrategyBatchNos = SelectedInfoListEx.Select(o => o.StrategyBatchNo).ToList();
                selArg.OrderBatchNos = SelectedInfoListEx.Select(o => o.order_batch_no).ToList();


            }
            selArg.AllStrategyBatchNos = InfoList.Select(o => o.StrategyBatchNo).ToList();
            foreach (StrategySumInfo selInfo in SelectedInfoListEx)
            {
                selInfo.SetPosiNav();
            }
            EventAggregator.GetEvent<PubSubEvent<StrategySumSelectionChangedEventArgs>>().Publish(selArg);

        }
        /// <summary>
        /// Recomputes the tri-state flag the same way DealCommandSelectionChanged does. It
        /// publishes unless the refresh mode is ManyForOne or OneForMany, which prevents one event
        /// per row during bulk changes.
        /// </summary>
        protected override void InfoIsSelectedChanged(object sender, bool isFresh)
        {

            if (InfoList.Count == 0 || InfoList.Where(o => o.IsSelected).Count() == 0)
            {
                IsAllSelected = false;
            }
            else if (InfoList.Where(o => o.IsSelected).Count() != InfoList.Count)
            {
                IsAllSelected = null;
            }
            else
            {
                if (InfoList.Where(o => o.IsSelected).Count() == InfoList.Count)
                    IsAllSelected = true;
            }
            if (_currentFresh != FreshEnum.ManyForOne && _currentFresh != FreshEnum.OneForMany)
            {
                PushMsg();
            }

        }
        /// <summary>
        /// Runs before a row's IsSelected changes and sets OneForAll, so the change that follows
        /// publishes.
        /// </summary>
        protected virtual void Before_IsSelected_ChangedHandler(object sender, object obj)
        {
            _currentFresh = FreshEnum.OneForAll;
        }

        /// <summary>
        /// Single-selects the clicked row. Other selected rows are cleared with
        /// MultiChangeIsSelected, and then one explicit InfoIsSelectedChanged call recomputes the
        /// tri-state and publishes once.
        /// </summary>
        protected override void ClickSelected(object obj)
        {
            if (obj == null)
                return;
            var selObj = obj as StrategySumInfo;
            if (selObj != null)
            {
                foreach (StrategySumInfo infoObj in InfoList)
                {
                    if (infoObj.IsSelected && infoObj.StrategyBatchNo != selObj.StrategyBatchNo)
                        infoObj.MultiChangeIsSelected(false);
                }

                _currentFresh = FreshEnum.MoreForOne;
                if (!selObj.IsSelected)
                    selObj.MultiChangeIsSelected(true);

                InfoIsSelectedChanged(null, false);
            }
        }
        #endregion
        #region Command
        /// <summary>
        /// Each command works on SelectedInfoListEx, the rows currently selected.
        /// </summary>
        public override void DoStop()
        {
            Stop(SelectedInfoListEx);
        }
        public override void DoStopAndCancel()
        {
            StopAndCancel(SelectedInfoListEx);
        }
        public override void DoStart()
        {
            Start(SelectedInfoListEx);
        }
        public override void DoCancel()
        {
            Cancel(SelectedInfoListEx);
        }
        public override void DoModify()
        {
            LogHelper.Logger.Debug("点击策略撤补");
            // Passes 1 only when every selected row has exch_no 3 or 4. An empty selection also
            // gives 1, because All is true on an empty sequence.
            bool isHK = SelectedInfoListEx.All(o => o.exch_no == 3 || o.exch_no == 4);
            CancelAndSupplement(SelectedInfoListEx, isHK ? 1 : 0);
        }
        public override void DoSupplement()
        {
            // Uses the same all-rows exchange test as DoModify.
            bool isHK = SelectedInfoListEx.All(o => o.exch_no == 3 || o.exch_no == 4);
            Supplement(SelectedInfoListEx, isHK ? 1 : 0);
        }
        public override void DoOrderOpposite()
        {

            // Uses the same all-rows exchange test as DoModify.
            bool isHK = SelectedInfoListEx.All(o => o.exch_no == 3 || o.exch_no == 4);
            OppositeSumStrategy(SelectedInfoListEx, isHK ? 1 : 0);
        }
        public override void DoStrikeOpposite()
        {
            // Uses the same all-rows exchange test as DoModify.
            bool isHK = SelectedInfoListEx.All(o => o.exch_no == 3 || o.exch_no == 4);
            OppositeSumStrike(SelectedInfoListEx, isHK ? 1 : 0);
        }
        public override void DoOrderSupplement()
        {
            // Passes the client type instead of an exchange flag.
            OrderSupplement(SelectedInfoListEx, _clientType);
        }
        public override void DoManualOrderSupplement()
        {
            ManualOrderSupplement(SelectedInfoListEx, _clientType);
        }
        public override void DoStrategyConvertCommand()
        {
            Strategy2ConvertCommand(SelectedInfoListEx);
        }
        public override void Refresh()
        {
            // Only asks SumStrategyDC to refresh. This method does not rebuild the rows itself.
            DC.SumStrategyDC.Ins.Refresh();
        }
        #endregion

        #region 复制策略下单
        ICommand _copyStrategySendCMD = null;

        /// <summary>
        /// The command is created on first access and the same instance is returned afterwards.
        /// </summary>
        public ICommand CopyStrategySendCMD
        {
            get
            {
                if (_copyStrategySendCMD == null)
                {
                    _copyStrategySendCMD = new DelegateCommand<StrategySumInfo>(DoCopyStrategySendCMD);
                }
                return _copyStrategySendCMD;
            }
        }

        /// <summary>
        /// Copies a row into a new order. SelectedInfo is set to the InfoList row with the same
        /// batch number. Rows whose broker equals the fixed value tested below are refused with an
        /// alert.
        /// </summary>
        void DoCopyStrategySendCMD(StrategySumInfo baseOrderInfo)
        {
            if (baseOrderInfo == null)
                return;



            SelectedInfo = InfoList.FirstOrDefault(o => o.StrategyBatchNo == baseOrderInfo.StrategyBatchNo);

            if (SelectedInfo.strategy_exec_broker == "hengtouPB01")
            {
                Alert("恒投PB算法暂不支持复制。");
                return;
            }

            string errorStr = "";
            // Rows with exch_no 3 or 4 build and publish the HK copy arguments and stop there. All
            // other rows use the general copy path below.
            if (baseOrderInfo.exch_no == 3
                || baseOrderInfo.exch_no == 4)
            {
                CopyStockSumHKStrategyToDoHKOrderArgs arg = baseOrderInfo.NewGetCopyHKStrategyInfo(ref errorStr);
                if (arg == null)
                {
                    Alert(errorStr);
                    return;
                }

                arg.ClientType = _clientType;
                EventAggregator.GetEvent<PubSubEvent<CopyStockSumHKStrategyToDoHKOrderArgs>>().Publish(arg);
                return;
            }

            // When the builder returns null, the message it wrote into errorStr is shown instead.
            var arg1 = baseOrderInfo.NewGetCopyStrategyInfo(ref errorStr);
            if (arg1 == null)
            {
                Alert(errorStr);
                return;
            }

            arg1.ClientType = _clientType;
            EventAggregator.GetEvent<PubSubEvent<CopySumStrategyDoOrderEventArgs>>().Publish(arg1);
            return;

        }


        #endregion

    }
}
