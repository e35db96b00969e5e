/*
 * Turns the strategy records held by StrategyDC into a selectable grid of MotherOrderModel rows
 * and keeps per-status counters for them. DoUpdateBySelected receives a batch selection from the
 * summary grid, stores the batch numbers and the refresh mode, and calls GetInfo. GetInfo then
 * filters and rebuilds the rows on the work dispatcher and swaps them in on the UI dispatcher.
 * After the swap, DealCommandSelectionChanged reapplies row selection according to that stored
 * mode. Every selection change ends in PushMsg, which publishes the selected strategy ids; the Do*
 * actions pass the current selection to the base class operations.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Utility;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDStrategyInfoViewModel : BaseStrategyViewModel<MotherOrderModel, StrategyData>
    {
        /// <summary>
        /// _strategyBatchNos is set only by DoUpdateBySelected. Null means Filter applies no batch
        /// restriction, while an empty list makes Filter reject every record.
        /// </summary>
        protected List<int> _commandBatchNos = null;
        protected List<int> _strategyBatchNos = null;
        protected List<int> _allStrategyBatchNos = null;
        protected bool? _isSumAllSelected = null;
        /// <summary>
        /// This holds a snapshot of the selection, taken just before GetInfo replaces InfoList, so
        /// the selection can be restored by strategy_id. DealCommandSelectionChanged clears it
        /// afterwards.
        /// </summary>
        protected List<MotherOrderModel> _last = null;

        /// <summary>
        /// These are backing fields for the per-status counters that StatusSumNum recomputes from
        /// scratch on each call.
        /// </summary>
        private int _total_1or2;
        private int _total_3;
        private int _total_4;
        private int _total_5;
        private int _total_6;
        private int _total_7;
        private int _total_8;
        private int _total_9;
        private int _total_a;
        private int _total_b;
        private int _total_c;

        /// <summary>
        /// All counters are reset to zero first, then each row increments the counter matching its
        /// strategy_status code. Status "2" is counted in Total_1or2, and any status not listed in
        /// the switch is skipped. With no argument, the current InfoList is copied and counted; for
        /// example, rows with statuses "3", "3", "c" and "x" give Total_3 = 2, Total_c = 1 and
        /// every other counter 0.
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
            foreach (var item in list ?? InfoList.ToList())
            {
                switch (item.strategy_status)
                {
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
                }
            }
        }

        public int Total_1or2
        {
            get { return _total_1or2; }
            set { SetProperty(ref _total_1or2, value); }
        }

        public int Total_3
        {
            get { return _total_3; }
            set { SetProperty(ref _total_3, value); }
        }

        public int Total_4
        {
            get { return _total_4; }
            set { SetProperty(ref _total_4, value); }
        }

        public int Total_5
        {
            get { return _total_5; }
            set { SetProperty(ref _total_5, value); }
        }

        public int Total_6
        {
            get { return _total_6; }
            set { SetProperty(ref _total_6, value); }
        }

        public int Total_7
        {
            get { return _total_7; }
            set { SetProperty(ref _total_7, value); }
        }

        public int Total_8
        {
            get { return _total_8; }
            set { SetProperty(ref _total_8, value); }
        }

        public int Total_9
        {
            get { return _total_9; }
            set { SetProperty(ref _total_9, value); }
        }

        public int Total_a
        {
            get { return _total_a; }
            set { SetProperty(ref _total_a, value); }
        }

        public int Total_b
        {
            get { return _total_b; }
            set { SetProperty(ref _total_b, value); }
        }

        public int Total_c
        {
            get { return _total_c; }
            set { SetProperty(ref _total_c, value); }
        }

        public LDStrategyInfoViewModel(BaseGridViewModelInitParam param) : base(param)
        {
        }

        /// <summary>
        /// The whole rebuild is queued on the work dispatcher under this plugin's id. Only the swap
        /// of InfoList happens on the UI dispatcher.
        /// </summary>
        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                if (InfoList != null && InfoList.Count > 0)
                {
                    foreach (var item in InfoList)
                    {
                        // Handlers are detached from the outgoing rows so that they can no longer
                        // call InfoIsSelectedChanged.
                        item.IsSelected_ChangedHandler -= InfoIsSelectedChanged;
                    }
                    InfoList.Clear();
                }
                IList<StrategyData> allDatas = StrategyDC.Ins.AllData();
                List<MotherOrderModel> templist = new List<MotherOrderModel>();
                foreach (var bindDetailModel in allDatas)
                {
                    // Only records that pass the overridden Filter become rows. Each new row is
                    // wired to InfoIsSelectedChanged before Create copies the record in.
                    if (Filter(bindDetailModel))
                    {
                        var model = new MotherOrderModel();
                        model.IsSelected_ChangedHandler += InfoIsSelectedChanged;
                        model.Create(bindDetailModel);
                        templist.Add(model);
                    }
                }
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // The old selection must be captured before InfoList is replaced, because
                    // DealCommandSelectionChanged matches it against the new rows.
                    _last = SelectedInfoListEx.ToList();
                    LogHelper.Logger.Debug("点击策略列表获取" + templist.Count);
                    InfoList = new ObservableCollectionEx<MotherOrderModel>(templist);
                    DealCommandSelectionChanged();
                }), "GetInfo", 180);
                // The counters are computed from templist, the freshly filtered set, on the
                // work-dispatcher side. The UI swap above is only queued, so this runs without
                // waiting for it.
                StatusSumNum(templist);
            });
        }

        /// <summary>
        /// The strategy ids are gathered immediately, so the published message reflects the
        /// selection at the moment of the call even though publishing is queued. With no selection,
        /// an empty id list is still published.
        /// </summary>
        protected override void PushMsg()
        {
            var argsOrder = new StrategySelectionChangedEventArgs();
            argsOrder.ClientType = _clientType;
            if (SelectedInfoListEx != null && SelectedInfoListEx.Count > 0)
            {
                foreach (var item in SelectedInfoListEx)
                {
                    argsOrder.StrategyIds.Add(item.strategy_id);
                }
            }
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                EventAggregator.GetEvent<PubSubEvent<StrategySelectionChangedEventArgs>>().Publish(argsOrder);
            });
        }

        protected override void ReSetSelect()
        {
            base.ReSetSelect();
            PushMsg();
        }

        protected override void InfoIsSelectedChanged(object sender, bool noUse)
        {
            // IsAllSelected acts as a tri-state flag: false when no row is selected, null when
            // only some are, and true when all are. For example, 2 selected out of 5 gives null.
            if (InfoList.Count == 0 || InfoList.Where(o => o.IsSelected).Count() == 0)
            {
                IsAllSelected = false;
            }
            else if (InfoList.Where(o => o.IsSelected).Count() != InfoList.Count)
            {
                IsAllSelected = null;
            }
            if (InfoList.Where(o => o.IsSelected).Count() == InfoList.Count)
            {
                IsAllSelected = true;
            }
            // During a RecordChanged refresh, publishing is skipped here;
            // DealCommandSelectionChanged publishes once through SetCheckBoxState after restoring
            // the selection.
            if (_currentFresh != FreshEnum.RecordChanged)
            {
                PushMsg();
            }
        }

        /// <summary>
        /// This enforces single selection. Every other selected row is cleared through
        /// MultiChangeIsSelected(false), the mode becomes Mutex, and the clicked row ends up
        /// selected.
        /// </summary>
        protected override void ClickSelected(object obj)
        {
            if (obj == null)
            {
                return;
            }
            var item = obj as MotherOrderModel;
            if (item == null)
            {
                return;
            }

            foreach (var info in InfoList)
            {
                if (info.IsSelected && info.strategy_id != item.strategy_id)
                {
                    info.MultiChangeIsSelected(false);
                }
            }
            _currentFresh = FreshEnum.Mutex;
            if (!item.IsSelected)
            {
                item.IsSelected = true;
            }
            else
            {
                // If the clicked row was already selected, assigning IsSelected again is skipped.
                // The handler is called directly instead, so IsAllSelected is recomputed and,
                // because the mode is now Mutex, the selection is published.
                InfoIsSelectedChanged(null, true);
            }
        }

        /// <summary>
        /// Reapplies the selection after a rebuild, based on _currentFresh. SelectAllChanged
        /// selects every row, and RecordChanged or Order restores the rows captured in _last. Mutex
        /// or Filter selects all rows when batch numbers are present and clears them all otherwise.
        /// Any other mode changes no row and publishes nothing, although _last is still cleared.
        /// </summary>
        protected virtual void DealCommandSelectionChanged()
        {
            if (_currentFresh == FreshEnum.SelectAllChanged)
            {
                foreach (var info in InfoList)
                {
                    info.MultiChangeIsSelected(true);
                }
                SetCheckBoxState();
            }
            else if (_currentFresh == FreshEnum.RecordChanged || _currentFresh == FreshEnum.Order)
            {
                // Matching is by strategy_id. If _last holds ids 7 and 9 and the new rows are 9
                // and 12, only row 9 is reselected.
                if (_last != null && _last.Count > 0)
                {
                    foreach (var item in _last)
                    {
                        foreach (var info in InfoList)
                        {
                            if (info.strategy_id == item.strategy_id)
                            {
                                info.MultiChangeIsSelected(true);
                            }
                        }
                    }
                }
                SetCheckBoxState();
            }
            else if (_currentFresh == FreshEnum.Mutex || _currentFresh == FreshEnum.Filter)
            {
                if (_strategyBatchNos == null || _strategyBatchNos.Count == 0)
                {
                    foreach (var info in InfoList)
                    {
                        info.MultiChangeIsSelected(false);
                    }
                }
                else
                {
                    foreach (var info in InfoList)
                    {
                        info.MultiChangeIsSelected(true);
                    }
                }
                SetCheckBoxState();
            }
            _last = null;
        }

        /// <summary>
        /// Uses the same tri-state rules as InfoIsSelectedChanged but with exclusive branches, and
        /// it always publishes the resulting selection.
        /// </summary>
        private void SetCheckBoxState()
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
            PushMsg();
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
        /// Asks StrategyDC to refresh and then calls SetPosiNav on the rows currently shown. The
        /// row list itself is not rebuilt here.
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

        /// <summary>
        /// The handler subscribed here must be the same method UnSubscribe removes, so both refer
        /// to DoUpdateBySelected.
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();
            this.Subscribe<StrategySumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            this.Unsubscribe<StrategySumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        /// <summary>
        /// The batch numbers and the mode are stored before GetInfo, because both Filter and
        /// DealCommandSelectionChanged read them during the rebuild.
        /// </summary>
        private void DoUpdateBySelected(StrategySumSelectionChangedEventArgs args)
        {
            _strategyBatchNos = args.StrategyBatchNos;
            _allStrategyBatchNos = args.AllStrategyBatchNos;
            _currentFresh = args.Fresh;
            GetInfo();
        }

        /// <summary>
        /// A record is kept only if it passes every check in turn: the base filter, the operator
        /// scope, not being a child order, an allowed operation way, the batch selection, and the
        /// exchange rules for the query client types. Records from system operator numbers are
        /// exempt from the operator check.
        /// </summary>
        protected override bool Filter(StrategyData data)
        {
            if (!base.Filter(data))
            {
                return false;
            }
            var list = AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            // When IsShowOrther is true, the record's operator must appear in the allowed-operator
            // list. Otherwise it must equal the logged-in operator's operator_no.
            if (
                (ConfigCenter.Instance.IsShowOrther && !list.Contains(data.OperatorNo))
                ||
                (!ConfigCenter.Instance.IsShowOrther && data.OperatorNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                )
            {
                if (!SystemOperateNo.isSystemOpNo(data.OperatorNo))
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + data.OperatorNo + "-" + string.Join(",", list));
                    return false;
                }
            }
            //催订单子单不显示
            if (data.OrigStrategyId != 0)
            {
                return false;
            }
            if (!OperWayList.Contains(data.StrategyOperWay))
            {
                return false;
            }
            // For every client type except PCStrategyQuery, a non-null batch list must contain the
            // record's StrategyBatchNo. For example, with [3, 5] a record from batch 4 is dropped.
            if (_clientType != ClientType.PCStrategyQuery && _strategyBatchNos != null && !_strategyBatchNos.Contains(data.StrategyBatchNo))
            {
                return false;
            }
            // Exchange numbers 3 and 4 are excluded only when the client type is
            // CentralizedStrategyQuery.
            if (_clientType == ClientType.CentralizedStrategyQuery)
            {
                if (data.Code.CodeInfo.ExchangeNo == 3)
                {
                    return false;
                }
                if (data.Code.CodeInfo.ExchangeNo == 4)
                {
                    return false;
                }
            }
            // For HighNavStrategyQuery, exchanges 1, 2 and 6 are always dropped. Exchanges 3 and 4
            // are dropped unless the matching menu number is present.
            if (_clientType == ClientType.HighNavStrategyQuery)
            {
                if (data.Code.CodeInfo.ExchangeNo == 1)
                {
                    return false;
                }
                if (data.Code.CodeInfo.ExchangeNo == 2)
                {
                    return false;
                }
                if (data.Code.CodeInfo.ExchangeNo == 6)
                {
                    return false;
                }
                if (data.Code.CodeInfo.ExchangeNo == 3 && !SystemFunctionCenter.Instance.IsExistMenuNo(11015021))
                {
                    return false;
                }
                if (data.Code.CodeInfo.ExchangeNo == 4 && !SystemFunctionCenter.Instance.IsExistMenuNo(11015022))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The counters are recounted from a copy of the current InfoList rather than from
        /// dataList.
        /// </summary>
        protected override void OnDataChanged(List<StrategyData> dataList)
        {
            StatusSumNum();
        }

        /// <summary>
        /// Each Do* action logs the click and then passes the current selection to the matching
        /// base-class operation.
        /// </summary>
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
            // isSave is true only when every selected row has exch_no 3 or 4, and it is sent as 1
            // or 0. An empty selection also gives 1, because All is true for an empty sequence.
            bool isSave = SelectedInfoListEx.All(o => o.exch_no == 3 || o.exch_no == 4) ? true : false;
            CancelAndSupplement(SelectedInfoListEx, isSave ? 1 : 0);
        }

        public override void DoCancel()
        {
            LogHelper.Logger.Debug("点击策略撤销");
            Cancel(SelectedInfoListEx);
        }

        public override void DoSupplement()
        {
            LogHelper.Logger.Debug("点击策略补单");
            base.Supplement(SelectedInfoListEx);
        }

        public override void DoOrderSupplement()
        {
            LogHelper.Logger.Debug("点击策略补订单");
            // The order-supplement operations also receive _clientType alongside the selection.
            OrderSupplement(SelectedInfoListEx, _clientType);
        }

        public override void DoManualOrderSupplement()
        {
            LogHelper.Logger.Debug("点击人工干预补订单");
            ManualOrderSupplement(SelectedInfoListEx, _clientType);
        }

        public override void DoStrategyConvertCommand()
        {
            LogHelper.Logger.Debug("点击指令补录");
            Strategy2ConvertCommand(SelectedInfoListEx);
        }
    }
}
