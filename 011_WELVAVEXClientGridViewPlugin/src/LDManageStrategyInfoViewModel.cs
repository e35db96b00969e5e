/*
 * Builds and maintains a grid of parent strategy orders, shows per-status counts, and broadcasts
 * the current selection to other views. GetInfo builds rows on a worker dispatcher from the live
 * strategy data centre. When history is switched on, it also pages through a day-by-day server
 * query, passing both sources through the same operator, origin and batch filters. It then hands
 * the sorted list to the UI dispatcher and restores the previous selection there. Selection
 * changes recompute the tri-state select-all box and publish the selected strategy ids, while
 * batch-selection events from another view narrow the batches shown and trigger a reload. Toolbar
 * actions forward the selected rows to the inherited start, stop, cancel and supplement
 * operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Threading;
using Microsoft.Practices.Prism.Mvvm;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom.Enums;
using Telerik.Windows.Data;
using WELVAVEX.Client.SetParamDlg;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.Commom.Command;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// 策略视图
    /// </summary>
    public class LDManageStrategyInfoViewModel : BaseStrategyViewModel<MotherOrderModel, StrategyData>
    {
        /// <summary>
        /// Batch numbers received from the last matching batch-selection event; null means no batch
        /// restriction in either Filter overload, while an empty list filters every row out.
        /// </summary>
        protected List<int> _strategyBatchNos;
        /// <summary>
        /// Earliest date from the same event as a yyyyMMdd integer; 0 disables the history query in
        /// GetInfo.
        /// </summary>
        protected int _minDate;

        private bool _isShowHis;
        public bool IsShowHis
        {
            get { return _isShowHis; }
            set
            {
                // The reload runs whether or not the value actually changed, because the result of
                // SetProperty is not checked.
                SetProperty(ref _isShowHis, value);
                GetInfo();
            }
        }

        /// <summary>
        /// Rebuilds every status counter from scratch, so it can be called repeatedly without
        /// accumulating; with no argument it counts a snapshot of the current InfoList.
        /// </summary>
        protected void StatusSumNum(List<MotherOrderModel> list = null)
        {
            Total_1or2 = 0;
            Total_3 = 0;
            Total_4 = 0;
            Total_5 = 0;
            Total_6 = 0;
            Total_7 = 0;
            Total_8 = 0;
            Total_9 = 0;
            Total_a = 0;
            Total_b = 0;
            Total_c = 0;
            // ToList copies InfoList so that the loop does not enumerate the collection while it
            // may be replaced.
            foreach (var item in list ?? InfoList.ToList())
            {
                switch (item.strategy_status)
                {
                    // Only code "2" increments Total_1or2; rows with "1" are matched but counted
                    // nowhere, and any code not listed here is ignored.
                    case "2":
                        Total_1or2++;
                        break;
                    case "3":
                        Total_3++;
                        break;
                    case "4":
                        Total_4++;
                        break;
                    case "5":
                        Total_5++;
                        break;
                    case "6":
                        Total_6++;
                        break;
                    case "7":
                        Total_7++;
                        break;
                    case "8":
                        Total_8++;
                        break;
                    case "9":
                        Total_9++;
                        break;
                    case "a":
                        Total_a++;
                        break;
                    case "b":
                        Total_b++;
                        break;
                    case "c":
                        Total_c++;
                        break;
                    case "1":
                        break;
                }
            }
        }

        private int _total_1or2;
        public int Total_1or2
        {
            get { return _total_1or2; }
            set { SetProperty(ref _total_1or2, value); }
        }

        private int _total_3;
        public int Total_3
        {
            get { return _total_3; }
            set { SetProperty(ref _total_3, value); }
        }

        private int _total_4;
        public int Total_4
        {
            get { return _total_4; }
            set { SetProperty(ref _total_4, value); }
        }

        private int _total_5;
        public int Total_5
        {
            get { return _total_5; }
            set { SetProperty(ref _total_5, value); }
        }

        private int _total_6;
        public int Total_6
        {
            get { return _total_6; }
            set { SetProperty(ref _total_6, value); }
        }

        private int _total_7;
        public int Total_7
        {
            get { return _total_7; }
            set { SetProperty(ref _total_7, value); }
        }

        private int _total_8;
        public int Total_8
        {
            get { return _total_8; }
            set { SetProperty(ref _total_8, value); }
        }

        private int _total_9;
        public int Total_9
        {
            get { return _total_9; }
            set { SetProperty(ref _total_9, value); }
        }

        private int _total_a;
        public int Total_a
        {
            get { return _total_a; }
            set { SetProperty(ref _total_a, value); }
        }

        private int _total_b;
        public int Total_b
        {
            get { return _total_b; }
            set { SetProperty(ref _total_b, value); }
        }

        private int _total_c;
        public int Total_c
        {
            get { return _total_c; }
            set { SetProperty(ref _total_c, value); }
        }

        public LDManageStrategyInfoViewModel(BaseGridViewModelInitParam param) : base(param)
        {
        }

        /// <summary>
        /// Rebuilds the whole list off the UI thread and then swaps it in on the UI thread. The
        /// previous selection is carried across by strategy_id in DealCommandSelectionChanged.
        /// </summary>
        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // Detaches the old rows first so that selection changes on discarded models no
                // longer call InfoIsSelectedChanged.
                if (InfoList != null && InfoList.Count > 0)
                {
                    foreach (var item in InfoList)
                    {
                        item.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                    }
                }
                var strategyDatas = StrategyDC.Ins.AllData();
                List<MotherOrderModel> templist = new List<MotherOrderModel>();
                foreach (var data in strategyDatas)
                {
                    if (!Filter(data))
                        continue;
                    MotherOrderModel model = new MotherOrderModel();
                    model.Create(data);
                    model.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                    templist.Add(model);
                }
                // History is loaded only when a batch-selection event has supplied a date and the
                // history toggle is on.
                if (_minDate != 0 && IsShowHis)
                {
                    bool is_over_query = false;
                    ulong row_id = 0;
                    // Splits the yyyyMMdd integer: dividing by 10000 gives the year, /100 % 100
                    // gives the month, and % 100 gives the day.
                    DateTime start = new DateTime(_minDate / 10000, _minDate / 100 % 100, _minDate % 100);

                    // The operator's initialisation date is the last day queried.
                    int initDate = OperatorManager.Instance.GetOperatorInfo().InitDate;
                    DateTime end = new DateTime(initDate / 10000, initDate / 100 % 100, initDate % 100);
                    // Each loop queries a single day, because begin_date and end_date are both
                    // taken from start. A full page of 10000 rows repeats the same day from the
                    // last strategy_id. A shorter page moves to the next day, and the loop stops
                    // after a short page on the end day. For example, with start one day before
                    // end, the loop queries day one, advances, queries day two, and then stops.
                    while (!is_over_query)
                    {
                        RequesttdsecuL_11_107 request = new RequesttdsecuL_11_107(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                        request.row_id = row_id;
                        request.row_count = 10000;

                        request.begin_date = int.Parse(start.ToString("yyyyMMdd"));
                        request.end_date = int.Parse(start.ToString("yyyyMMdd"));

                        var result = CommServiceHelper.Ins[Channel.MsgCenter].SyncExecute(request);
                        if (!result.IsSuccess)
                        {
                            LogHelper.Logger.Error("查询历史策略信息报错，" + result.ErrorInfo);
                            MessageManager.MessageLogCenter.Instance.AddErrorMessage("查询历史策略信息报错，" + result.ErrorInfo, 0);
                            // A failed page abandons the whole reload, so the UI keeps its current
                            // list and counts.
                            return;
                        }
                        if (result != null && result.DataList.Count > 0)
                        {
                            foreach (var data in result.DataList)
                            {
                                if (!Filter(data))
                                    continue;
                                MotherOrderModel model = new MotherOrderModel();
                                model.Create(data);
                                model.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                                templist.Add(model);
                            }
                        }
                        // Paging continues from the last row's strategy_id, so the server is
                        // expected to return rows ordered by that id.
                        if (result.DataList.Count >= 10000)
                        {
                            row_id = result.DataList[result.DataList.Count - 1].strategy_id;
                        }
                        else if (start < end)
                        {
                            start = start.AddDays(1);
                            row_id = 0;
                        }
                        else
                        {
                            is_over_query = true;
                        }
                    }
                }
                // Live and historical rows are merged into one list with the newest strategy_id
                // first.
                templist = templist.OrderByDescending(x => x.strategy_id).ToList();
                Dispatcher.BeginInvoke(() =>
                {
                    // The selection is captured on the UI thread just before InfoList is replaced,
                    // so it reflects the rows that are about to be discarded.
                    _last = SelectedInfoListEx.ToList();
                    LogHelper.Logger.Debug("点击策略列表获取" + templist.Count);
                    InfoList = new ObservableCollectionEx<MotherOrderModel>(templist);
                    DealCommandSelectionChanged();
                }, "GetInfo");
                // This runs on the worker right after the UI update is queued, so the counts may
                // change before the new list is shown.
                StatusSumNum(templist);
            });
        }

        /// <summary>
        /// Selection snapshot taken in GetInfo and consumed once by DealCommandSelectionChanged.
        /// </summary>
        private List<MotherOrderModel> _last;
        /// <summary>
        ///  清单选中操作
        /// </summary>
        private void DealCommandSelectionChanged()
        {
            // The previous selection is restored only for a user refresh or a business refresh;
            // any other refresh kind leaves the new list unselected.
            if (_currentFresh == FreshEnum.RefreshClick || _currentFresh == FreshEnum.BusinessRefresh)
            {
                if (_last != null && _last.Count > 0)
                {
                    foreach (var lastitem in _last)
                    {
                        foreach (var item in InfoList)
                        {
                            if (item.strategy_id == lastitem.strategy_id)
                            {
                                // Rows are matched by strategy_id, so a strategy that disappeared
                                // from the new list simply stays unselected.
                                item.MultiChangeIsSelected(true);
                            }
                        }
                    }
                }
            }
            // The snapshot is cleared so that a later call cannot reapply a stale selection.
            _last = null;
            SetCheckBoxState();
        }

        private void SetCheckBoxState()
        {
            // Sets a tri-state value: false for an empty list or no selection, null for a partial
            // selection, and true when every row is selected. For example, three rows with one
            // selected gives null.
            if (InfoList.Count == 0 || InfoList.Where(o => o.IsSelected).Count() == 0)
                IsAllSelected = false;
            else if (InfoList.Where(o => o.IsSelected).Count() != InfoList.Count)
                IsAllSelected = null;
            else if (InfoList.Where(o => o.IsSelected).Count() == InfoList.Count)
                IsAllSelected = true;
        }

        public override void Init()
        {
            base.Init();
        }

        public override void UnInit()
        {
            base.UnInit();
        }

        /// <summary>
        /// Asks the strategy data centre to refresh, then recomputes position data on each row
        /// currently shown; the list itself is not rebuilt here.
        /// </summary>
        public override void Refresh()
        {
            LogHelper.Logger.Debug("点击策略刷新");
            StrategyDC.Ins.Refresh();
            foreach (var item in InfoList)
            {
                item.SetPosiNav();
            }
        }

        protected override void ReSetSelect()
        {
            base.ReSetSelect();
            // Marks the change as a system refresh before publishing, so that listeners receive
            // the reset selection.
            _currentFresh = FreshEnum.SystemRefresh;
            PushMsg();
        }

        /// <summary>
        /// Publishes the selected strategy ids for this client type; an empty selection publishes
        /// an empty id list with MinDate 0.
        /// </summary>
        protected override void PushMsg()
        {
            StrategySelectionChangedEventArgs arg = new StrategySelectionChangedEventArgs();
            arg.ClientType = _clientType;
            if (SelectedInfoListEx != null && SelectedInfoListEx.Count > 0)
            {
                foreach (var item in SelectedInfoListEx)
                {
                    arg.StrategyIds.Add(item.strategy_id);
                    if (IsShowHis)
                    {
                        // MinDate treats 0 as unset and keeps the earliest strategy_date among the
                        // selected rows; it is filled only while history is shown.
                        if (arg.MinDate == 0 || arg.MinDate > item.strategy_date)
                        {
                            arg.MinDate = item.strategy_date;
                        }
                    }
                }
            }
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StrategySelectionChangedEventArgs>>().Publish(arg);
        }

        /// <summary>
        /// Single-click selection keeps only rows of the clicked row's StrategyBatchNo selected, so
        /// a click never leaves rows from two batches selected.
        /// </summary>
        protected override void ClickSelected(object obj)
        {
            if (obj == null)
                return;
            var model = obj as MotherOrderModel;
            if (model == null)
                return;
            foreach (var item in InfoList)
            {
                if (item.IsSelected && item.StrategyBatchNo != model.StrategyBatchNo)
                {
                    item.MultiChangeIsSelected(false);
                }
            }
            // Setting SystemRefresh makes sure that the InfoIsSelectedChanged call below publishes
            // the selection.
            _currentFresh = FreshEnum.SystemRefresh;
            if (!model.IsSelected)
                model.MultiChangeIsSelected(true);
            // Called once here after all row changes, with a null sender, so the check box state
            // and the broadcast reflect the final selection.
            InfoIsSelectedChanged(null, false);
        }

        /// <summary>
        /// Recomputes the same tri-state select-all value as SetCheckBoxState, then broadcasts the
        /// selection.
        /// </summary>
        protected override void InfoIsSelectedChanged(object sender, bool isFresh)
        {
            if (InfoList.Count == 0 || InfoList.Where(o => o.IsSelected).Count() == 0)
                IsAllSelected = false;
            else if (InfoList.Where(o => o.IsSelected).Count() != InfoList.Count)
                IsAllSelected = null;
            else if (InfoList.Where(o => o.IsSelected).Count() == InfoList.Count)
                IsAllSelected = true;
            // During a business refresh, selection changes are not broadcast.
            if (_currentFresh != FreshEnum.BusinessRefresh)
            {
                PushMsg();
            }
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            Subscribe<StrategySumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            Unsubscribe<StrategySumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        /// <summary>
        /// Events for other client types are ignored; a matching event replaces the batch filter
        /// and history start date and reloads the list.
        /// </summary>
        void DoUpdateBySelected(StrategySumSelectionChangedEventArgs args)
        {
            if (args.ClientType == _clientType)
            {
                _strategyBatchNos = args.StrategyBatchNos;
                _minDate = args.MinDate;
                GetInfo();
            }
        }

        /// <summary>
        /// Applies the base filter first and then the same rules as the history overload, using the
        /// live data's field names.
        /// </summary>
        protected override bool Filter(StrategyData data)
        {
            if (!base.Filter(data))
                return false;
            var list = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // When showing other operators is enabled, the row's operator must be in the allowed
            // list; otherwise it must be the logged-in operator. System operator numbers pass
            // either way.
            if ((ConfigCenter.Instance.IsShowOrther && !list.Contains(data.OperatorNo)) ||
                (!ConfigCenter.Instance.IsShowOrther && data.OperatorNo !=
                OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (!WELVAVEX.Client.Commom.Utility.SystemOperateNo.isSystemOpNo(data.OperatorNo))
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + data.OperatorNo + "-" + string.Join(",", list));
                    return false;
                }
            }
            // Rows with a non-zero OrigStrategyId are always excluded.
            if (data.OrigStrategyId != 0)
                return false;
            if (_strategyBatchNos != null && !_strategyBatchNos.Contains(data.StrategyBatchNo))
                return false;
            return true;
        }
        /// <summary>
        /// 过滤历史订单 
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected bool Filter(FunctdsecuL_11_107Model data)
        {
            var list = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            if ((ConfigCenter.Instance.IsShowOrther && !list.Contains(data.opor_no)) ||
                (!ConfigCenter.Instance.IsShowOrther && data.opor_no !=
                OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                if (!WELVAVEX.Client.Commom.Utility.SystemOperateNo.isSystemOpNo(data.opor_no))
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + data.opor_no + "-" + string.Join(",", list));
                    return false;
                }
            }
            if (data.orig_strategy_id != 0)
                return false;
            if (_strategyBatchNos != null && !_strategyBatchNos.Contains(data.strategy_batch_no))
                return false;
            return true;
        }

        /// <summary>
        /// Only the status counts are recomputed from the current InfoList; rows are not added or
        /// removed here.
        /// </summary>
        protected override void OnDataChanged(List<StrategyData> dataList)
        {
            StatusSumNum();
        }

        public override void DoStop()
        {
            LogHelper.Logger.Debug("点击策略停止");
            Stop(SelectedInfoListEx);
        }

        public override void DoStart()
        {
            LogHelper.Logger.Debug("点击策略启动");
            Start(SelectedInfoListEx);
        }

        public override void DoStopAndCancel()
        {
            LogHelper.Logger.Debug("点击策略停止并撤销");
            StopAndCancel(SelectedInfoListEx);
        }

        public override void DoModify()
        {
            LogHelper.Logger.Debug("点击策略撤补");
            // canjh is true only when every selected row has exch_no 3 or 4, and it is passed as 1
            // or 0. An empty selection also yields true, because All holds on no items.
            var canjh = SelectedInfoListEx.All(o => o.exch_no == 3 || o.exch_no == 4);
            CancelAndSupplement(SelectedInfoListEx, canjh ? 1 : 0);
        }

        public override void DoCancel()
        {
            LogHelper.Logger.Debug("点击策略撤销");
            Cancel(SelectedInfoListEx);
        }

        public override void DoSupplement()
        {
            LogHelper.Logger.Debug("点击策略补单");
            // Count() walks the selection; both null and empty stop here with an alert.
            if (SelectedInfoListEx == null || SelectedInfoListEx.Count() == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }

            // If any selected strategy is dated before the operator's init date, the whole
            // selection goes through the manual path below instead of Supplement.
            if (SelectedInfoListEx.Min(o => o.strategy_date) < OperatorManager.Instance.GetOperatorInfo().InitDate)
            {
                List<ModifyStrategyModel> sobs = new List<ModifyStrategyModel>();

                var list = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
                foreach (var s in SelectedInfoListEx)
                {
                    // Only rows with status b, c, 9 or 8 are resent; rows with other statuses in
                    // the selection are skipped silently.
                    if (s.strategy_status == "b" || s.strategy_status == "c" || s.strategy_status == "9" || s.strategy_status == "8")
                    {
                        // When ordering for others is disabled, the operator must be in the
                        // allowed list and also be the logged-in operator. When it is enabled,
                        // every row with a qualifying status is kept.
                        if (!ConfigCenter.Instance.CanOrderOrther && !list.Contains(s.opor_no))
                            continue;
                        if (ConfigCenter.Instance.CanOrderOrther
                            || s.opor_no == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                        {
                            ModifyStrategyModel msm = new ModifyStrategyModel(s, null);
                            // The quantity to resend is the withdrawn quantity plus the failed
                            // quantity; for example, 300 withdrawn and 200 failed gives 500.
                            msm.StrategyQty = s.strategy_wtdraw_qty + s.strategy_fail_qty;
                            msm.OrderMsg = "补单发送中...";
                            msm.Acco_concat_info = s.Acco_concat_info;
                            sobs.Add(msm);
                        }

                    }
                }
                // The list may be empty if no row qualified, and it is still passed on.
                SendSupplement(sobs, 0, false);
            }
            else
                Supplement(SelectedInfoListEx);
        }

        public override void DoOrderSupplement()
        {
            LogHelper.Logger.Debug("点击策略补订单");
            // The client type is passed so the operation is tied to this view's client.
            OrderSupplement(SelectedInfoListEx, _clientType);
        }

        public override void DoManualOrderSupplement()
        {
            LogHelper.Logger.Debug("点击人工干预补订单");
            ManualOrderSupplement(SelectedInfoListEx, _clientType);
        }
    }
}
