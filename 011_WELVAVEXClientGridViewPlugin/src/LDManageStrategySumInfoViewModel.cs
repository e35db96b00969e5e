/*
 * Shows strategy summary rows in a grid, one per SumStrategyData record that passes Filter, and
 * keeps them in step with strategy detail changes and live quotes. GetInfo rebuilds the rows on
 * the plugin's work dispatcher and adds per-batch details from DC.StrategyDC. It also collects
 * each row's quotation code into _subList and subscribes to the whole list, so OnQuotationRecevied
 * can update LastPrice. Selection changes go through InfoIsSelectedChanged to PushMsg, which
 * publishes a StrategySumSelectionChangedEventArgs to other views. Button actions pass
 * SelectedInfoListEx to base-class helpers, and DoSupplement builds supplement orders from live
 * strategy data or from history queried one day at a time.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Command;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Utility;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract.NewResponse;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.ClientPlugin;
using DC = WELVAVEX.Client.DataCenter.DC;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using ViewModelBase = WELVAVEX.ClientPlugin.ViewModelBase;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// Implementing IQuotaCallBack lets this instance be passed to SubBatchQuotation, so quotes for
    /// the subscribed codes arrive in OnQuotationRecevied.
    /// </summary>
    public class LDManageStrategySumInfoViewModel : BaseStrategyViewModel<StrategySumInfo, SumStrategyData>, IQuotaCallBack
    {
        /// <summary>
        /// Token returned by Subscribe; UnSubscribe needs the same token to remove the StrategyData
        /// handler.
        /// </summary>
        private SubscriptionToken _subsriTokenStrategy;
        /// <summary>
        /// Quotation codes collected from rows, kept unique by exchange number and code number;
        /// entries are only added in this class, and the whole list is resubscribed each time.
        /// </summary>
        private List<SubQuotationCode> _subList = new List<SubQuotationCode>();

        /// <summary>
        /// Backing field for ModifyDateCommand, created on first read.
        /// </summary>
        private System.Windows.Input.ICommand _modifyDateCommand;

        public LDManageStrategySumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }
        /// <summary>
        /// Rebuilds the whole row list; the work runs off the UI thread and only the final InfoList
        /// assignment goes back to the Dispatcher.
        /// </summary>
        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, new Action(() =>
                {
                    if (InfoList != null && InfoList.Count > 0)
                    {
                        // Old rows are unhooked before being replaced, so rows dropped from the
                        // list stop calling InfoIsSelectedChanged.
                        foreach (StrategySumInfo item in InfoList)
                        {
                            item.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                        }
                    }
                    IList<SumStrategyData> allDataList = DC.SumStrategyDC.Ins.AllData();
                    List<StrategySumInfo> tempList = new List<StrategySumInfo>();
                    if (allDataList != null && allDataList.Count > 0)
                    {
                        foreach (SumStrategyData data in allDataList)
                        {
                            if (Filter(data))
                            {
                                StrategySumInfo info = new StrategySumInfo();
                                info.Create(data);
                                info.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                                // LastPrice is 0 when the record has no code or its market has no
                                // data; live quotes overwrite it later.
                                info.LastPrice = data.Code == null ? 0 : data.Code.Maket.HaveMarket ? data.Code.Maket.Market.LastPrice : 0;
                                // All detail strategies that share this summary's batch number;
                                // the checks below use them to tell whether a batch is uniform.
                                IList<StrategyData> currentList = DC.StrategyDC.Ins.FindAll(o => o.StrategyBatchNo == info.StrategyBatchNo);
                                // With more than one detail and price_type 2, the single price
                                // text is blanked instead of showing one detail's price.
                                if (currentList != null && currentList.Count > 1 && info.price_type == 2)
                                {
                                    info.strategy_price_str = "";
                                }
                                if (currentList != null && currentList.Count > 0)
                                {
                                    // Distinct detail types are joined with '-', and the trailing
                                    // '-' is cut off; for example types A, B, A give "A-B". A
                                    // batch with a single type keeps the value set by Create.
                                    var strategies = currentList.Select(p => p.TargetStrategyType).Distinct();
                                    if (strategies.Count() > 1)
                                    {
                                        string target_strategy_type = "";
                                        foreach (var item in strategies)
                                        {
                                            target_strategy_type = target_strategy_type + item + "-";
                                        }
                                        info.target_strategy_type = target_strategy_type.Substring(0, target_strategy_type.Length - 1);
                                    }
                                    // When the details use more than one execution broker, the row
                                    // shows a fixed label instead of a broker.
                                    if (currentList.Select(p => p.StrategyExecBroker).Distinct().Count() > 1)
                                    {
                                        info.strategy_exec_broker ="混合";
                                    }
                                }

                                tempList.Add(info);

                                // A code is added only if no entry has the same code number and
                                // exchange number, so rows on the same instrument share one
                                // subscription.
                                if (data.Code != null && data.Code.CodeInfo != null && _subList.FirstOrDefault(o => o.StockCodeNo == data.Code.CodeInfo.CodeNo && o.ExchangeNo == data.Code.CodeInfo.ExchangeNo) == null)
                                {
                                    _subList.Add(new SubQuotationCode()
                                    {
                                        ExchangeNo = data.Code.CodeInfo.ExchangeNo,
                                        StockCodeNo = data.Code.CodeInfo.CodeNo,
                                        Code = data.Code.CodeInfo.Code,
                                    });
                                }
                            }
                        }
                    }
                    // Replaces InfoList on the UI thread with the newest batch numbers first; the
                    // subscription below does not wait for this assignment.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            InfoList = new ObservableCollectionEx<StrategySumInfo>(tempList.OrderByDescending(o => o.StrategyBatchNo));
                        }));
                    if (_subList != null && _subList.Count > 0)
                    {
                        // The whole accumulated list is sent, including codes added by earlier
                        // calls.
                        DC.QuotationDC.Instance.SubBatchQuotation(_subList, this);
                    }
                }));
        }

        /// <summary>
        /// Called for a newly inserted row; it asks the quotation center for a starting price and
        /// records the code, but it does not subscribe here. The subscription is issued by
        /// OnDataChanged or GetInfo.
        /// </summary>
        protected override void OnInsertedInfoEx(StrategySumInfo info, SumStrategyData data)
        {
            if (data.Code != null && data.Code.CodeInfo != null)
            {
                info.LastPrice = DC.QuotationDC.Instance.GetLastPrice(info.exch_no, info.StockCode, 5000);
            }
            if (data.Code != null && data.Code.CodeInfo != null && _subList.FirstOrDefault(o => o.StockCodeNo == data.Code.CodeInfo.CodeNo && o.ExchangeNo == data.Code.CodeInfo.ExchangeNo) == null)
            {
                _subList.Add(new SubQuotationCode()
                {
                    ExchangeNo = data.Code.CodeInfo.ExchangeNo,
                    StockCodeNo = data.Code.CodeInfo.CodeNo,
                    Code = data.Code.CodeInfo.Code,
                });
            }

        }

        /// <summary>
        /// On each data change the accumulated codes are resubscribed, so codes added by
        /// OnInsertedInfoEx start receiving quotes. Grid aggregates are then recomputed on the UI
        /// thread.
        /// </summary>
        protected override void OnDataChanged(List<SumStrategyData> dataList)
        {
            if (_subList != null && _subList.Count > 0)
            {
                DC.QuotationDC.Instance.SubBatchQuotation(_subList, this);
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ViewModelBase.UpdateAggregates(_gridView, PluginID, this);
            }));
        }

        /// <summary>
        /// The status check command reloads every row through GetInfo.
        /// </summary>
        protected override void DoCheckStatusCommand()
        {
            GetInfo();
        }

        /// <summary>
        /// Sets _currentFresh to something other than Selection before publishing, so the cleared
        /// selection reaches listeners.
        /// </summary>
        protected override void ReSetSelect()
        {
            base.ReSetSelect();
            _currentFresh = FreshEnum.Others;
            PushMsg();
        }
        /// <summary>
        /// Builds the selection message. Batch and order numbers are set only when something is
        /// selected, and MinDate is the earliest strategy_date among the selected rows.
        /// </summary>
        protected override void PushMsg()
        {
            StrategySumSelectionChangedEventArgs args = new StrategySumSelectionChangedEventArgs();
            args.ClientType = _clientType;
            if (SelectedInfoListEx != null && SelectedInfoListEx.Count > 0)
            {
                args.StrategyBatchNos = SelectedInfoListEx.Select(o => o.StrategyBatchNo).ToList();
                args.OrderBatchNos = SelectedInfoListEx.Select(o => o.order_batch_no).ToList();
            }
            foreach (var item in SelectedInfoListEx)
            {
                item.SetPosiNav();
                // MinDate starts at 0, so the first row always sets it; for rows dated 5 and 2 the
                // result is 2.
                if (args.MinDate == 0 || args.MinDate > item.strategy_date)
                {
                    args.MinDate = item.strategy_date;
                }
            }
            EventAggregator.GetEvent<PubSubEvent<StrategySumSelectionChangedEventArgs>>().Publish(args);
        }

        /// <summary>
        /// Gives single-select behaviour on click: every other selected row is cleared, the clicked
        /// row is selected, and then the select-all state and the message are updated once.
        /// </summary>
        protected override void ClickSelected(object obj)
        {
            if (obj == null) return;
            StrategySumInfo info = obj as StrategySumInfo;
            if (info == null) return;

            foreach (var item in InfoList)
            {
                if (item.IsSelected && item.StrategyBatchNo != info.StrategyBatchNo)
                {
                    item.MultiChangeIsSelected(false);
                }
            }
            // Set before the selection calls below, so the final InfoIsSelectedChanged publishes.
            _currentFresh = FreshEnum.Others;
            if (!info.IsSelected)
            {
                info.MultiChangeIsSelected(true);
            }
            // Called directly because MultiChangeIsSelected changes the rows in bulk, and the
            // select-all state and message still need one update.
            InfoIsSelectedChanged(null, false);
        }

        /// <summary>
        /// Keeps the three-state select-all box: false when none are selected or the list is empty,
        /// null when some are, and true when all are. For example, 1 selected out of 3 gives null.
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
            else if (InfoList.Where(o => o.IsSelected).Count() == InfoList.Count)
            {
                IsAllSelected = true;
            }
            // Publishing is skipped while _currentFresh is Selection, so bulk selection changes do
            // not send one message per row.
            if (_currentFresh != FreshEnum.Selection)
            {
                PushMsg();
            }
        }
        /// <summary>
        /// Handles changed detail strategies. Only rows already in InfoList are updated, and the
        /// batch-level fields are recomputed from the full detail set, not just from the changed
        /// item.
        /// </summary>
        private void OnDataStrategyChanged(DataChangedEventArgs<StrategyData> obj)
        {
            if (obj == null || obj.Datas == null || obj.Datas.Count == 0)
            {
                return;
            }
            LogHelper.Logger.Debug(GetType().FullName + "OnDataChanged" + obj.Datas.Count);
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, new Action(() =>
                {
                    foreach (StrategyData strategy in obj.Datas)
                    {
                        // Batch number 0 is ignored, because it cannot be matched to a summary
                        // row.
                        if (strategy != null && strategy.StrategyBatchNo != 0)
                        {
                            var currentInfo = InfoList.FirstOrDefault(o => o.StrategyBatchNo == strategy.StrategyBatchNo);
                            if (currentInfo != null)
                            {
                                IList<StrategyData> currentList = DC.StrategyDC.Ins.FindAll(o => o.StrategyBatchNo == strategy.StrategyBatchNo);
                                if (currentList != null  && currentList.Count>0)
                                {
                                    // Details are grouped by exchange group, asset account,
                                    // product, exchange, code and comm id, and the first detail's
                                    // participation rate in each group is summed. For example,
                                    // rates 0.1 and 0.2 under one key and 0.3 under another give
                                    // 0.1 + 0.3 = 0.4.
                                    double ParticipationRateAll = currentList.GroupBy(p =>
                                        new
                                        {
                                            p.ExchGroupNo,
                                            p.AssetAccoNo,
                                            p.ProductNo,
                                            p.ExchNo,
                                            p.StockCode,
                                            p.CommId
                                        }).Sum(o => new StrategyParam(o.First().TargetStrategyParam).ParticipationRate);
                                    currentInfo.TargetStrategyParam.ParticipationRateAll = ParticipationRateAll;
                                }
                                // Same price, type and broker rules as GetInfo, so updated rows
                                // match freshly built ones.
                                if (currentList != null && currentList.Count > 1 && currentInfo.price_type == 2)
                                {
                                    currentInfo.strategy_price_str = "";
                                }
                                if (currentList != null && currentList.Count>0)
                                {
                                    var strategies = currentList.Select(p => p.TargetStrategyType).Distinct();
                                    if (strategies.Count() > 1)
                                    {
                                        string target_strategy_type = "";
                                        foreach (var item in strategies)
                                        {
                                            target_strategy_type = target_strategy_type + item + "-";
                                        }
                                        currentInfo.target_strategy_type = target_strategy_type.Substring(0, target_strategy_type.Length - 1);
                                    }
                                }
                                if (currentList.Select(p => p.StrategyExecBroker).Distinct().Count()> 1)
                                {
                                    currentInfo.strategy_exec_broker = "混合";
                                }
                            }
                        }
                    }
                }));
        }
        /// <summary>
        /// Adds a StrategyData change handler and a stop-work handler that saves the config, on top
        /// of the base subscriptions.
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();
            _subsriTokenStrategy = DataChangedHelper.Subscribe<StrategyData>(FilterData.Event, OnDataStrategyChanged);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(SaveConfig);
        }
        /// <summary>
        /// Removes exactly what Subscribe added; the stored token identifies the StrategyData
        /// handler.
        /// </summary>
        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            DataChangedHelper.Unsubscribe<StrategyData>(_subsriTokenStrategy);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(this.SaveConfig);
        }
        /// <summary>
        /// Decides which summary records become rows. A record must pass the base filter and must
        /// not have operation way "91". It must also pass the operator check, and it must not be
        /// finished unless IsTradDoneCheck is set.
        /// </summary>
        protected override bool Filter(SumStrategyData data)
        {
            if (!base.Filter(data)) return false;
            if (data.StrategyOperWay == "91")
            {
                return false;
            }
            int[] allowAddOpers = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // With IsShowOrther on, the operator must be in the allowed list; with it off, the
            // operator must be the logged-in one. Either way, records from system operator numbers
            // pass through.
            if ((ConfigCenter.Instance.IsShowOrther && !(allowAddOpers != null && allowAddOpers.Contains(data.OperatorNo))) || (!ConfigCenter.Instance.IsShowOrther && data.OperatorNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (!SystemOperateNo.isSystemOpNo(data.OperatorNo))
                {
                    if (allowAddOpers != null)
                    {
                        LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + data.OperatorNo + "-" + string.Join(",", allowAddOpers));
                    }
                    else
                    {
                        LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + data.OperatorNo + "-");
                    }
                    return false;
                }
            }
            // Without IsTradDoneCheck, statuses 3, 5, 6 and 7 are excluded and a warning is
            // logged.
            if (!IsTradDoneCheck)
            {
                if (data.StrategyStatus == "3"
                    || data.StrategyStatus == "5"
                    || data.StrategyStatus == "6"
                    || data.StrategyStatus == "7")
                {
                    LogHelper.Logger.Warn("未勾选已完成按钮，已完成的策略将会被过滤！策略批号为：" + data.StrategyBatchNo);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Quote callback. Rows are matched by stock_code_no only, and the update runs on the work
        /// dispatcher.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        { 
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, new Action(() =>
                {
                    foreach (StrategySumInfo item in InfoList)
                    {
                        if (item.stock_code_no == obj.stockCodeNo)
                        {
                            if (obj.stockData.NewPrice != 0)
                            {
                                // The price is scaled by PriceUnit; for example NewPrice 12345
                                // with PriceUnit 1000 gives 12.345. When NewPrice is 0, PrevClose
                                // is used instead.
                                item.LastPrice = (double)obj.stockData.NewPrice / obj.stockData.PriceUnit;
                            }
                            else
                            {
                                item.LastPrice = (double)obj.stockData.PrevClose / obj.stockData.PriceUnit;
                            }
                        }
                    }
                }));
        }

        #region 按钮功能处理
        /// <summary>
        /// Each button handler below passes the current selection to the matching base-class
        /// helper.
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
            // The flag is 1 only when every selected row has exch_no 3 or 4; All also returns true
            // for an empty selection.
            bool isMarket = SelectedInfoListEx.All(o => o.exch_no == 3 || o.exch_no == 4);
            CancelAndSupplement(SelectedInfoListEx, isMarket ? 1 : 0);
        }

        /// <summary>
        /// Builds supplement orders for the selected batches. Rows from the current init date use
        /// live strategy data, and older rows are first collected from the history query and then
        /// matched against live data where it exists.
        /// </summary>
        public override void DoSupplement()
        {
            if (SelectedInfoListEx == null || SelectedInfoListEx.Count() == 0)
            {
                this.Alert("请选择策略再操作!");
                return;
            }
            List<ModifyStrategyModel> source = new List<ModifyStrategyModel>();
            List<FunctdsecuL_11_107Model> hisDatas = new List<FunctdsecuL_11_107Model>();
            // History is fetched only when some selected row is older than the operator's init
            // date.
            int minDate = SelectedInfoListEx.Min(o => o.strategy_date);
            if (minDate < OperatorManager.Instance.GetOperatorInfo().InitDate)
            {
                bool isEnd = false;
                ulong strategy_id = 0;
                // Dates are yyyyMMdd integers, split into year, month and day with /10000,
                // /100%100 and %100.
                DateTime dateBegin = new DateTime(minDate / 10000, minDate / 100 % 100, minDate % 100);
                int i = OperatorManager.Instance.GetOperatorInfo().InitDate;
                DateTime dateEnd = new DateTime(i / 10000, i / 100 % 100, i % 100);
                // Each request covers a single day, because begin and end are both dateBegin. A
                // full page continues the same day from the last strategy_id. A shorter page moves
                // to the next day with the cursor reset, and the loop stops after the init-date
                // day has been read.
                while (!isEnd)
                {
                    RequesttdsecuL_11_107 rq = new RequesttdsecuL_11_107(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                    rq.row_id = strategy_id; rq.row_count = 10000;
                    rq.begin_date = int.Parse(dateBegin.ToString("yyyyMMdd"));
                    rq.end_date = int.Parse(dateBegin.ToString("yyyyMMdd"));
                    ResponsetdsecuL_11_107 re = CommServiceHelper.Ins[Channel.Hua].SyncExecute(rq);
                    // Any failed page aborts the whole operation, so nothing is sent.
                    if (!re.IsSuccess)
                    {
                        LogHelper.Logger.Error("查询历史策略信息报错，" + re.ErrorInfo);
                        MessageLogCenter.Instance.AddErrorMessage("查询历史策略信息报错，" + re.ErrorInfo);
                        return;
                    }
                    ResponsetdsecuL_11_107 furew = re;
                    if (furew != null && furew.DataList.Count > 0)
                    {
                        foreach (FunctdsecuL_11_107Model model in furew.DataList)
                        {
                            // Only history rows with orig_strategy_id 0 that belong to a selected
                            // batch are kept.
                            if ((model.orig_strategy_id == 0L) && SelectedInfoListEx.FirstOrDefault(o => o.StrategyBatchNo == model.strategy_batch_no) != null)
                            {
                                hisDatas.Add(model);
                            }
                        }
                    }
                    // 0x2710 equals the row_count of 10000, so this test means the page came back
                    // full.
                    if (furew.DataList.Count >= 0x2710)
                    {
                        strategy_id = furew.DataList[furew.DataList.Count - 1].strategy_id;
                    }
                    else
                    {
                        if (dateBegin < dateEnd)
                        {
                            dateBegin = dateBegin.AddDays(1D);
                            strategy_id = 0;
                        }
                        else
                        {
                            isEnd = true;
                        }
                    }
                }
            }
            int[] allowAddOpers = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            foreach (var strategy in SelectedInfoListEx)
            {
                // A current-day row uses live strategy data only, and the continue below skips the
                // history path for it.
                if (strategy.strategy_date == OperatorManager.Instance.GetOperatorInfo().InitDate)
                {
                    // One entry per asset account, code and exchange, keeping the detail with the
                    // highest RowId.
                    var newDatas = DC.StrategyDC.Ins.GetStrategyDatas().Where(p => p.StrategyBatchNo == strategy.StrategyBatchNo)
                                        .GroupBy(x => new { x.AssetAccoNo, x.StockCode, x.ExchNo })
                                        .ToList();
                    List<StrategyData> merges = new List<StrategyData>();
                    foreach (var item in newDatas)
                    {
                        var last = item.OrderBy(x => x.RowId).Last();
                        merges.Add(last);
                    }
                    foreach (var item in merges)
                    {
                        // Permission check mirroring Filter but driven by CanOrderOrther:
                        // allowed-list operators when it is on, only the logged-in operator when
                        // it is off.
                        if (!(ConfigCenter.Instance.CanOrderOrther && allowAddOpers.Contains(item.OperatorNo) || !ConfigCenter.Instance.CanOrderOrther && item.OperatorNo == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
                        {
                            LogHelper.Logger.Debug(GetType().FullName + "BaseStrategyViewModel不可操作" + item.PrimaryKey);
                            continue;
                        }
                        else if (item.StrategyStatus == "b"
                            || item.StrategyStatus == "c"
                            || item.StrategyStatus == "9"
                            || item.StrategyStatus == "8")
                        {
                            ModifyStrategyModel model = new ModifyStrategyModel(item, false);
                            // Statuses b, c, 9 and 8 qualify; the quantity to resend is the
                            // withdrawn plus the failed quantity.
                            model.StrategyQty = item.StrategyWtdrawQty + item.StrategyFaildQty;
                            model.OrderMsg = "补单发送中...";
                            model.Acco_concat_info = strategy.Acco_concat_info;
                            source.Add(model);
                        }
                    }
                        continue;
                }
                // History rows for the same batch and date, grouped like the live data, keeping
                // the highest strategy_id per group.
                var groups = hisDatas.FindAll(o => o.strategy_batch_no == strategy.StrategyBatchNo
                                                    && o.strategy_date == strategy.strategy_date)
                                    .OrderBy(p => p.strategy_time)
                                    .GroupBy(x => new { x.asset_acco_no, x.stock_code_no,x.exch_no });
                List<FunctdsecuL_11_107Model> hisMerges = new List<FunctdsecuL_11_107Model>();
                foreach (var group in groups)
                {
                    var last = group.OrderBy(x => x.strategy_id).Last();
                    hisMerges.Add(last);
                }

                foreach (FunctdsecuL_11_107Model item in hisMerges)
                {
                    // Skips keys already in source, so the same product, group, account, exchange
                    // and code is not added twice.
                    if (source.FirstOrDefault(o => o.StrategyBatchNo == item.strategy_batch_no && o.pd_no == item.pd_no && o.exch_group_no == item.exch_group_no && o.asset_acco_no == item.asset_acco_no && o.exch_no == item.exch_no && o.stock_code == item.stock_code) == null)
                    {
                        // Live data for the same key takes precedence over the history row when it
                        // exists.
                        var result = DC.StrategyDC.Ins.GetStrategyDatas().Where(p => p.StrategyBatchNo == item.strategy_batch_no && p.ProductNo == item.pd_no && p.ExchGroupNo == item.exch_group_no && p.AssetAccoNo == item.asset_acco_no && p.ExchNo == item.exch_no && p.Code.CodeInfo.StockCode == item.stock_code).ToList();
                        if (result != null && result.Count>0)
                        {
                            var lastStrategy = result.OrderBy(x => x.RowId).Last();
                            if (lastStrategy != null && (lastStrategy.StrategyStatus == "b"
                            || lastStrategy.StrategyStatus == "c"
                            || lastStrategy.StrategyStatus == "9"
                            || lastStrategy.StrategyStatus == "8"))
                            {
                                ModifyStrategyModel model = new ModifyStrategyModel(item);
                                // The remaining quantity is the live strategy quantity minus the
                                // executed quantity, under the same status rule as the current-day
                                // path.
                                model.StrategyQty = lastStrategy.StrategyQty - lastStrategy.ExecutionQty;
                                model.strike_qty = lastStrategy.ExecutionQty;

                                model.OrderMsg = "补单发送中...";
                                model.Acco_concat_info = strategy.Acco_concat_info;
                                source.Add(model);
                            }
                        }
                        else if ((item.strategy_qty - item.strike_qty) > 0.000001)
                        {
                            ModifyStrategyModel model = new ModifyStrategyModel(item);
                            model.StrategyQty = item.strategy_qty - item.strike_qty;
                            model.strike_qty = item.strike_qty;

                            model.OrderMsg = "补单发送中...";
                            model.Acco_concat_info = strategy.Acco_concat_info;
                            source.Add(model);
                        }
                        
                    }
                }
            }

            SendSupplement(source,0,true);
        }

        public override void DoOrderOpposite()
        {
            bool isMarket = SelectedInfoListEx.All(o => o.exch_no == 3 || o.exch_no == 4);
            OppositeSumStrategy(SelectedInfoListEx, isMarket ? 1 : 0);
        }

        public override void DoStrikeOpposite()
        {
            bool isMarket = SelectedInfoListEx.All(o => o.exch_no == 3 || o.exch_no == 4);
            OppositeSumStrike(SelectedInfoListEx, isMarket ? 1 : 0);
        }

        public override void DoOrderSupplement()
        {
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

        #region 批量改单
        /// <summary>
        /// The command is created on first read and then reused.
        /// </summary>
        public System.Windows.Input.ICommand ModifyDateCommand
        {
            get
            {
                if (_modifyDateCommand == null)
                {
                    _modifyDateCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoModifyDateCommand);
                }
                return _modifyDateCommand;
            }
        }

        /// <summary>
        /// Two-step batch date change: the hint dialog opens only when the edit dialog returns
        /// true, and it receives the new values from the edit dialog's view model.
        /// </summary>
        public void DoModifyDateCommand()
        {
            StrategySumModifyDateViewModel module = new TradingInfo.StrategySumModifyDateViewModel();
            module.ShowOrderInfoRsps(SelectedInfoListEx.ToList());
            bool? baseWindowRe = ShowDialog<StrategySumModifyDateView>(module);
            if (baseWindowRe != true)
            {
                return;
            }
            StrategySumModifyHintViewModel viewModel = new StrategySumModifyHintViewModel();
            viewModel.ShowOrderInfoRsps(module.GetNewOrderInfo());
            var ret = ShowDialog<WELVAVEX.Client.SetParamDlg.StrategyOptHintView>(viewModel);
        }
        #endregion 批量改单
        #endregion

        /// <summary>
        /// Refreshes the summary data center rather than InfoList directly.
        /// </summary>
        public override void Refresh()
        {
            DC.SumStrategyDC.Ins.Refresh();
        }
    }
}
