/*
 * Keeps a live grid of the logged-in operator's T0 algorithm mother orders (strategy way "91") and
 * a list of T0 position exposures. It also sends pause, pause-and-cancel, resume, cancel and
 * modify requests for the strategies the user selects. Init must be called first: it subscribes to
 * the shared in-stock data center, requests positions, starts the summary timer and loads the
 * cached mother orders; UnInit detaches the same handlers. Data-center events flow through
 * UpdateInfo and UpdatePosition into the bound collections and set NeedUpdate, which the timer
 * turns into per-status counts through Sum. Each command copies the eligible selected rows, shows
 * a confirm dialog and then a feedback dialog, sends one request per strategy, and routes each
 * reply to the feedback dialog held in hintoptHintVM.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using WELVAVEX.Resources;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Timers;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.T0Trade
{
    /// <summary>
    /// View model for the T0 mother-order window. Bound collections, counters and flags raise
    /// change notification through SetProperty, so the view refreshes when they are assigned or
    /// replaced.
    /// </summary>
    public class T0AlgorithmMotherOrderInfoViewModel : LDWindowViewModel
    {
        #region 字段
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler attached in
        /// Init hands its work to myDispatachInvoke instead of touching the bound collections
        /// directly.
        /// </summary>
        Timer timer = new Timer();
        /// <summary>
        /// Only records the detail flag; no events are attached and no data is loaded until the
        /// owner calls Init.
        /// </summary>
        public T0AlgorithmMotherOrderInfoViewModel(bool isDetail = false)
        {
            isSelectDetail = isDetail;
        }

        public void Init()
        {
            // The position handlers are attached before QueryT0PosiSumInfo is issued, so the reply
            // to that query reaches InStockTradingDataCenter_OnT0PosiSumInfoRecevied.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0PosiSumInfoRecevied += new Action<List<T0PositionInfo>>(InStockTradingDataCenter_OnT0PosiSumInfoRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0PosiSumInfoUpdate += new Action<T0PositionInfo>(InStockTradingDataCenter_OnT0PosiSumInfoUpdate);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryT0PosiSumInfo();

            // Add has its own handler. Update, withdraw and cancel-or-replace all share the update
            // handler, which merges the changed order into the grid by strategy_id.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoAdd += new Action<MotherOrderModel>(InStockTradingDataCenter_OnMotherOrderInfoAdd);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoUpdate += new Action<MotherOrderModel>(InStockTradingDataCenter_OnMotherOrderInfoUpdate);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoWithdraw += new Action<MotherOrderModel>(InStockTradingDataCenter_OnMotherOrderInfoUpdate);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoCancelOrReplace += new Action<MotherOrderModel>(InStockTradingDataCenter_OnMotherOrderInfoUpdate);
            // Query results arrive as a whole list, for example after DoRefurbish, and each entry
            // is merged one by one through UpdateInfo.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoQuery += new Action<List<MotherOrderModel>>(InStockTradingDataCenter_OnMotherOrderInfoQuery);

            int tempTick = 0;
            int.TryParse(DateTime.Now.Ticks.ToString(), out tempTick);
            // The interval is 20000 ms plus a random 0–1999 ms, so it falls between 20000 and
            // 21999 ms; for example, Next returning 1500 gives a pass every 21500 ms.
            timer.Interval = 20000 + (new Random(tempTick)).Next(2000);
            // Elapsed runs off the UI thread, so the whole body is passed to myDispatachInvoke
            // under the label "Timer_Elapsed".
            timer.Elapsed += (l, r) =>
            {
                myDispatachInvoke(() =>
                {
                    // Interlocked.Exchange returns the previous value. Reading 0 means no other
                    // pass is running, so this pass marks the flag 1, does its work and resets it
                    // to 0; a pass that reads 1 skips entirely. Because intTimer is static, the
                    // flag is shared by all instances of this view model.
                    if (System.Threading.Interlocked.Exchange(ref intTimer, 1) == 0)
                    {
                        // Counts are recomputed only when an event has marked the data dirty and a
                        // grid has been attached through SetRadGridView. NeedUpdate is cleared
                        // after Sum, so intervals with no changes do no counting.
                        if (NeedUpdate && gridView != null)
                        {
                            Sum();
                            NeedUpdate = false;
                        }

                        System.Threading.Interlocked.Exchange(ref intTimer, 0);
                    }
                }, "Timer_Elapsed");
            };

            // Setting Enabled to true already starts a System.Timers.Timer; Start sets the same
            // flag.
            timer.Enabled = true;
            timer.Start();

            // Loads the data center's cached mother orders only after every handler is attached,
            // so later events update rows that already exist.
            GetMotherInfos();
        }

        /// <summary>
        /// Busy flag for the timer pass: 0 means idle and 1 means a pass is running. It is only
        /// changed through Interlocked.Exchange.
        /// </summary>
        private static int intTimer = 0;

        /// <summary>
        /// Queries overnight positions synchronously for the operator's company and stores the
        /// parsed rows in listDatas.
        /// </summary>
        public void DoQueryT0LeavePosi()
        {
            Operator loginUserInfo = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_6_122DTO req = new ReqFunctdsecuL_6_122DTO(loginUserInfo.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.co_no = loginUserInfo.CommonDTO.opor_co_no;
            string strError = null;
            LDsdkDefineEx.LDFastMessageAdapter unpacker = null;
            // SyncSend blocks for up to 5000 ms. The unpacker is freed only on the branch where
            // SyncSend returned true, which covers both a successful reply and a rejected one.
            if (loginUserInfo.TradeLogic.SyncSend(req, ref strError, ref unpacker, 5000))
            {
                if (req.IsSuccess)
                {
                    if (listDatas != null)
                    {
                        listDatas.Clear();
                    }
                    else
                    {
                        listDatas = new List<FunctdsecuL_6_122Model>();
                    }
                    // The parsed list replaces listDatas as a whole, so earlier rows do not
                    // survive a successful query.
                    listDatas = TrdSecuT0.GetFunctdsecuL_6_122Models(req, unpacker);
                }
                else
                {
                    // A rejected request logs a fixed error line and shows the text returned in
                    // strError.
                    WELVAVEX.Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage("tdsecuA.6.122:查询隔夜仓失败！");
                    Alert(strError);
                }
                unpacker.FreeMsg();
            }
        }

        /// <summary>
        /// Rebuilds MotherOrderInfos from the data center's full cache rather than merging, so the
        /// current done/cancelled checkbox filters are applied to every row; DoCheckStatusCommand
        /// calls it for that purpose.
        /// </summary>
        private void GetMotherInfos()
        {
            List<MotherOrderModel> motherOrderModels = TraderDataCenterManager.Instance.InStockTradingDataCenter.GeMotherOrderInfos();
            List<MotherOrderModel> templist = new List<MotherOrderModel>();
            Operator Info = OperatorManager.Instance.GetOperatorInfo();
            foreach (var item in motherOrderModels)
            {
                // All four conditions must hold to keep a row: it passes FilterStrategy, it is not
                // derived from another strategy (orig_strategy_id is 0), it belongs to the
                // logged-in operator by opor_no, and its strategy way is "91".
                if (FilterStrategy(item) && item.orig_strategy_id == 0 && item.opor_no == Info.CommonDTO.opor_no && item.strategy_oper_way == "91")
                {
                    // A new model is filled from the cached one, so the long/short fields set
                    // below are written to oo and not to the data center's object.
                    MotherOrderModel oo = new MotherOrderModel();
                    oo.Copy(item);
                    // The signed overnight quantity is split into two non-negative fields. For
                    // example, 500 gives long 500 and short 0, -300 gives long 0 and short 300,
                    // and 0 clears both.
                    if (item.over_night_qty > 0)
                    {
                        oo.long_curr_qty = System.Math.Abs(item.over_night_qty);
                        oo.short_curr_qty = 0;
                    }
                    else if (item.over_night_qty < 0)
                    {
                        oo.short_curr_qty = System.Math.Abs(item.over_night_qty);
                        oo.long_curr_qty = 0;
                    }
                    else
                    {
                        oo.long_curr_qty = 0;
                        oo.short_curr_qty = 0;
                    }
                    templist.Add(oo);
                }
            }

            // The new collection is assigned asynchronously on the dispatcher, ordered by
            // strategy_id descending so the highest ids come first. Because the collection object
            // itself is replaced, the grid receives a MotherOrderInfos property change rather than
            // item changes.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                MotherOrderInfos = new ObservableCollection<MotherOrderModel>
                    (
                       from o in templist
                       orderby o.strategy_id descending
                       select o

                    );
            }));

        }

        /// <summary>
        /// Handles a newly created mother order. Unlike GetMotherInfos it does not call
        /// FilterStrategy, and it matches the operator by comm_opor against operator_no.
        /// </summary>
        void InStockTradingDataCenter_OnMotherOrderInfoAdd(MotherOrderModel obj)
        {
            myDispatachInvoke(() =>
            {
                // Orders whose strategy way is not "91" are ignored.
                if (obj.strategy_oper_way != "91")
                {
                    return;
                }
                // Recreates the collection if it is null, so the FirstOrDefault search below
                // always has a collection to read.
                if (MotherOrderInfos == null)
                {
                    MotherOrderInfos = new ObservableCollection<MotherOrderModel>();
                }
                // An id already present in the grid is left untouched, so a repeated add event
                // does not create a duplicate row.
                MotherOrderModel mOrderModel = MotherOrderInfos.FirstOrDefault(o => o.strategy_id == obj.strategy_id);
                if (mOrderModel == null)
                {
                    Operator Info = OperatorManager.Instance.GetOperatorInfo();
                    if (obj.comm_opor == Info.CommonDTO.operator_no && obj.orig_strategy_id == 0)
                    {
                        // Same sign split as in GetMotherInfos, but applied to the incoming object
                        // itself.
                        if (obj.over_night_qty > 0)
                        {
                            obj.long_curr_qty = System.Math.Abs(obj.over_night_qty);
                            obj.short_curr_qty = 0;
                        }
                        else if (obj.over_night_qty < 0)
                        {
                            obj.short_curr_qty = System.Math.Abs(obj.over_night_qty);
                            obj.long_curr_qty = 0;
                        }
                        else
                        {
                            obj.long_curr_qty = 0;
                            obj.short_curr_qty = 0;
                        }
                        // The incoming object, not a copy, is inserted at the top through a
                        // synchronous Dispatcher.Invoke. NeedUpdate is then raised so the next
                        // timer pass recounts.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            MotherOrderInfos.Insert(0, obj);
                            NeedUpdate = true;
                        }));
                    }
                }
            }, "InStockTradingDataCenter_OnMotherOrderInfoAdd");
        }

        /// <summary>
        /// Zeroes every counter, then adds one to the counter matching each row's strategy_status.
        /// For example, rows with statuses "2", "2" and "7" give Total_1or2 = 2 and Total_7 = 1. A
        /// status outside "2"–"9" and "a"–"c", such as "1", adds to no counter.
        /// </summary>
        private void Sum()
        {
            // Each reset goes through its property setter, so the view can briefly show zero
            // before the loop fills in the totals.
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
            foreach (var mother in MotherOrderInfos)
            {
                string status = mother.strategy_status;
                switch (status)
                {
                    case "2":
                        Total_1or2 = Total_1or2 + 1;
                        break;
                    case "3":
                        Total_3 = Total_3 + 1;
                        break;
                    case "4":
                        Total_4 = Total_4 + 1;
                        break;
                    case "5":
                        Total_5 = Total_5 + 1;
                        break;
                    case "6":
                        Total_6 = Total_6 + 1;
                        break;
                    case "7":
                        Total_7 = Total_7 + 1;
                        break;
                    case "8":
                        Total_8 = Total_8 + 1;
                        break;
                    case "9":
                        Total_9 = Total_9 + 1;
                        break;
                    case "a":
                        Total_a = Total_a + 1;
                        break;
                    case "b":
                        Total_b = Total_b + 1;
                        break;
                    case "c":
                        Total_c = Total_c + 1;
                        break;
                }
            }
        }

        /// <summary>
        /// Checkbox backing fields, all false by default. Of these, _isTradDoneCheck and
        /// _isCancelDoneCheck are read through FilterStrategy, so strategies that are done ("7") or
        /// cancelled ("b") stay hidden until the user ticks the matching box.
        /// </summary>
        private bool _isTradCancelCheck;
        private bool _isTradExeCheck;
        private bool _isTradDoneCheck;
        private bool _isCancelDoneCheck;
        /// <summary>
        /// Per-status counters written only by Sum. The suffix is the strategy_status value being
        /// counted, and status "2" feeds _Total_1or2.
        /// </summary>
        private int _Total_1or2;
        private int _Total_3;
        private int _Total_4;
        private int _Total_5;
        private int _Total_6;
        private int _Total_7;
        private int _Total_8;
        private int _Total_9;
        private int _Total_a;
        private int _Total_b;
        private int _Total_c;

        /// <summary>
        /// Each Total property raises change notification through SetProperty under its own name;
        /// that name string must match the property name for the binding to refresh.
        /// </summary>
        public int Total_1or2
        {
            get { return _Total_1or2; }
            set
            {
                SetProperty(ref _Total_1or2, value, "Total_1or2");
            }
        }
        public int Total_3
        {
            get { return _Total_3; }
            set
            {
                SetProperty(ref _Total_3, value, "Total_3");
            }
        }
        public int Total_4
        {
            get { return _Total_4; }
            set
            {
                SetProperty(ref _Total_4, value, "Total_4");
            }
        }
        public int Total_5
        {
            get { return _Total_5; }
            set
            {
                SetProperty(ref _Total_5, value, "Total_5");
            }
        }
        public int Total_6
        {
            get { return _Total_6; }
            set
            {
                SetProperty(ref _Total_6, value, "Total_6");
            }
        }
        public int Total_7
        {
            get { return _Total_7; }
            set
            {
                SetProperty(ref _Total_7, value, "Total_7");
            }
        }
        public int Total_8
        {
            get { return _Total_8; }
            set
            {
                SetProperty(ref _Total_8, value, "Total_8");
            }
        }
        public int Total_9
        {
            get { return _Total_9; }
            set
            {
                SetProperty(ref _Total_9, value, "Total_9");
            }
        }
        public int Total_a
        {
            get { return _Total_a; }
            set
            {
                SetProperty(ref _Total_a, value, "Total_a");
            }
        }
        public int Total_b
        {
            get { return _Total_b; }
            set
            {
                SetProperty(ref _Total_b, value, "Total_b");
            }
        }
        public int Total_c
        {
            get { return _Total_c; }
            set
            {
                SetProperty(ref _Total_c, value, "Total_c");
            }
        }

        /// <summary>
        /// Source of the grid. GetMotherInfos replaces it wholesale, while the add and update
        /// handlers insert, overwrite or remove items in place.
        /// </summary>
        public ObservableCollection<MotherOrderModel> MotherOrderInfos
        {
            get
            {
                return motherOrderInfos;
            }
            set
            {
                SetProperty(ref motherOrderInfos, value, "MotherOrderInfos");
            }
        }

        /// <summary>
        /// Rows selected in the grid. Every command reads its selection from here and stops with an
        /// alert when it is null or empty.
        /// </summary>
        public ObservableCollection<MotherOrderModel> SelectedStrategyInfos
        {
            get { return _selectedStrategyInfos; }
            set { SetProperty(ref _selectedStrategyInfos, value, "SelectedStrategyInfos"); }
        }

        /// <summary>
        /// The setter compares references first, so assigning the row that is already current
        /// raises no notification.
        /// </summary>
        public MotherOrderModel MotherOrderInfo
        {
            get
            {
                return _MotherOrderInfo;
            }
            set
            {
                if (_MotherOrderInfo != value)
                {
                    SetProperty(ref _MotherOrderInfo, value, "MotherOrderInfo");
                }
            }
        }

        public bool IsAllCheck
        {
            get
            {
                return _IsAllCheck;
            }
            set
            {
                if (_IsAllCheck != value)
                {
                    SetProperty(ref _IsAllCheck, value, "IsAllCheck");
                }
            }
        }


        /// <summary>
        /// Created lazily on first read and reused afterwards. It is a Telerik DelegateCommand
        /// because SelectionChanged takes the command parameter.
        /// </summary>
        public ICommand SelectionChangedCommand
        {
            get
            {
                if (selectionChangedCommand == null)
                {
                    selectionChangedCommand = new Telerik.Windows.Controls.DelegateCommand(SelectionChanged);
                }
                return selectionChangedCommand;
            }
        }

        /// <summary>
        /// Publishes this view model on the aggregator's event for this type, so subscribers can
        /// read SelectedStrategyInfos after a selection change. The command parameter is not used.
        /// </summary>
        private void SelectionChanged(object obj)
        {
            EventAggregator.GetEvent<PubSubEvent<T0AlgorithmMotherOrderInfoViewModel>>().Publish(this);
        }

        #endregion

        #region 按钮状态控件

        private bool _StopIsEnabled;

        /// <summary>
        /// The button-state flags raise notification only when the value actually changes.
        /// </summary>
        public bool StopIsEnabled
        {
            get { return _StopIsEnabled; }
            set
            {
                if (_StopIsEnabled != value)
                {
                    SetProperty(ref _StopIsEnabled, value, "StopIsEnabled");
                }
            }
        }
        private bool _ReStartIsEnabled;

        public bool ReStartIsEnabled
        {
            get { return _ReStartIsEnabled; }
            set
            {
                if (_ReStartIsEnabled != value)
                {
                    SetProperty(ref _ReStartIsEnabled, value, "ReStartIsEnabled");
                }
            }
        }

        private bool _RevocationMotherIsEnabled;

        public bool RevocationMotherIsEnabled
        {
            get { return _RevocationMotherIsEnabled; }
            set
            {
                if (_RevocationMotherIsEnabled != value)
                {
                    SetProperty(ref _RevocationMotherIsEnabled, value, "RevocationMotherIsEnabled");
                }
            }
        }
        #endregion

        #region 母单刷新
        public ObservableCollection<MotherOrderModel> SelectMotherOrderInfos { get { return _selectMotherOrderInfos; } }

        /// <summary>
        /// 接收并初始化
        /// </summary>
        void InStockTradingDataCenter_OnMotherOrderInfoQuery(List<MotherOrderModel> list)
        {
            // A null list is ignored. Otherwise each order is merged, and the counts are marked
            // dirty once for the whole batch.
            if (list != null)
            {
                foreach (var item in list)
                {
                    UpdateInfo(item);
                }
                NeedUpdate = true;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        void InStockTradingDataCenter_OnMotherOrderInfoUpdate(MotherOrderModel obj)
        {
            // Withdraw and cancel-or-replace events arrive here as well, and all of them are
            // merged the same way.
            UpdateInfo(obj);
            NeedUpdate = true;
        }


        /// <summary>
        /// Merges one order into MotherOrderInfos by strategy_id. An existing row is either
        /// removed, if it no longer passes the filter, or overwritten with its long/short fields
        /// recomputed. An unknown id is inserted at the top only if it passes the filter, belongs
        /// to this operator by comm_opor and is not derived.
        /// </summary>
        private void UpdateInfo(MotherOrderModel obj)
        {
            if (obj != null)
            {
                // The strategy-way check runs before the work is handed to myDispatachInvoke, so
                // orders that are not "91" are dropped immediately.
                if (obj.strategy_oper_way != "91")
                    return;
                myDispatachInvoke(() =>
                {
                    var item = MotherOrderInfos.FirstOrDefault(o => o.strategy_id == obj.strategy_id);
                    if (item != null)
                    {
                        // A row that is now filtered out is removed asynchronously and is not
                        // updated. For example, a strategy that has just reached "7" while the
                        // done box is unticked disappears from the grid.
                        if (!FilterStrategy(obj))
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                MotherOrderInfos.Remove(item);
                            }));
                            return;
                        }
                        // The existing object is overwritten in place, so the collection keeps the
                        // same item instance and only its fields change.
                        item.Copy(obj);
                        if (item.over_night_qty > 0)
                        {
                            item.long_curr_qty = System.Math.Abs(item.over_night_qty);
                            item.short_curr_qty = 0;
                        }
                        else if (item.over_night_qty < 0)
                        {
                            item.short_curr_qty = System.Math.Abs(item.over_night_qty);
                            item.long_curr_qty = 0;
                        }
                        else
                        {
                            item.long_curr_qty = 0;
                            item.short_curr_qty = 0;
                        }
                    }
                    else
                    {
                        if (FilterStrategy(obj))
                        {
                            Operator Info = OperatorManager.Instance.GetOperatorInfo();
                            if (obj.comm_opor == Info.CommonDTO.operator_no && obj.orig_strategy_id == 0)
                            {
                                if (obj.over_night_qty > 0)
                                {
                                    obj.long_curr_qty = System.Math.Abs(obj.over_night_qty);
                                    obj.short_curr_qty = 0;
                                }
                                else if (obj.over_night_qty < 0)
                                {
                                    obj.short_curr_qty = System.Math.Abs(obj.over_night_qty);
                                    obj.long_curr_qty = 0;
                                }
                                else
                                {
                                    obj.long_curr_qty = 0;
                                    obj.short_curr_qty = 0;
                                }
                                // The insert runs through a synchronous Invoke, and NeedUpdate is
                                // set after it returns.
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    MotherOrderInfos.Insert(0, obj);
                                }));
                                NeedUpdate = true;
                            }
                        }
                    }
                }, "UpdateInfo");
            }
        }

        /// <summary>
        /// Returns false and logs a warning with the batch number when the status is "7" and the
        /// done box is unticked, or when the status is "b" and the cancelled box is unticked. Every
        /// other case passes. For example, with both boxes unticked, statuses "7" and "b" are
        /// hidden and "5" is kept.
        /// </summary>
        private bool FilterStrategy(MotherOrderModel item)
        {
            if (!IsTradDoneCheck && item.strategy_status == "7")
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Warn("未勾选已完成按钮，已完成的策略将会被过滤！策略批号为：" + item.StrategyBatchNo);
                return false;
            }
            if (!IsCancelDoneCheck && item.strategy_status == "b")
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Warn("未勾选已撤销按钮，已撤销的策略将会被过滤！策略批号为：" + item.StrategyBatchNo);
                return false;
            }
            return true;
        }



        #endregion

        #region 策略暂停
        public ICommand StopCommand
        {
            get
            {
                if (_StopCommand == null)
                {
                    _StopCommand = new DelegateCommand(DoStopCommand);
                }
                return _StopCommand;
            }
        }

        /// <summary>
        /// Pauses the selected strategies. Eligible statuses are "1", "2", "3", "4", "6", "7" and
        /// "a"; rows with any other status are silently skipped. Each eligible row is copied, so
        /// the "sending" text written to OrderMsg goes to the copy and not to the grid row.
        /// </summary>
        void DoStopCommand()
        {
            if (SelectedStrategyInfos == null || SelectedStrategyInfos.Count == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }
            List<MotherOrderModel> strategyOptInfos = new List<MotherOrderModel>();

            var sb = new StringBuilder();

            foreach (var item in SelectedStrategyInfos)
            {
                if (item.strategy_status == "1" || item.strategy_status == "2" || item.strategy_status == "3" || item.strategy_status == "4" || item.strategy_status == "6"
                    || item.strategy_status == "7" || item.strategy_status == "a")
                {
                    // When the strategy's auto-close setting is "不平" and a position exists with
                    // the same stock, asset account, product, exchange group and exchange, the
                    // strategy id is collected for an open-exposure warning.
                    if (item.TargetStrategyParam.T0StrategyAutoCloseExposure == "不平")
                    {
                        var posi = PositionInfos.FirstOrDefault(i =>
                        i.StockCode == item.stock_code &&
                        i.AssetAccoNo == item.asset_acco_no &&
                        i.Product_No == item.pd_no &&
                        i.Exch_group_No == item.exch_group_no &&
                        i.Exchange_no == item.exch_no
                            );
                        if (posi != null)
                        {
                            sb.Append(item.strategy_id).Append(";");
                        }
                    }

                    MotherOrderModel mOrder = new MotherOrderModel();
                    mOrder.Copy(item);
                    mOrder.OrderMsg = "暂停发送中...";
                    strategyOptInfos.Add(mOrder);
                }
            }


            // If nothing in the selection is eligible, the user is told so and no dialog opens.
            if (strategyOptInfos.Count == 0)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("没有可暂停的策略明细！");
                }));
                return;
            }

            // sb holds ids each followed by ";", for example "101;205;". Cutting at the last ";"
            // gives "101;205" for the alert. In this branch only, Close runs before the
            // confirmation dialog is shown.
            if (sb.Length > 0)
            {
                string b = sb.ToString().Substring(0, sb.ToString().LastIndexOf(";"));
                Alert("策略序号为" + b + "的券源存在未平敞口，暂停成功后，请手动进行平仓处理!");
                Close();
                ConfirmStopDialog(strategyOptInfos);
            }
            else
            {
                ConfirmStopDialog(strategyOptInfos);
            }



        }

        /// <summary>
        /// Runs the two-step flow. The rows ticked in the confirm dialog (SelectedStockOrderHints)
        /// become the input of the feedback dialog. Cancelling, or confirming with no rows ticked,
        /// ends without sending anything.
        /// </summary>
        private void ConfirmStopDialog(List<MotherOrderModel> strategyOptInfos)
        {
            StrategyOptConfirmViewModel confirmVM = new StrategyOptConfirmViewModel(false);
            confirmVM.HeadText = "策略暂停二次确认框";
            confirmVM.ShowOrderInfoRsps(strategyOptInfos);

            bool? isOk = ShowDialog<StrategyOptConfirmView>(confirmVM);
            if (!(isOk == true) || confirmVM.SelectedStockOrderHints == null || confirmVM.SelectedStockOrderHints.Count == 0)
            {
                return;
            }

            // The feedback view model is kept in a field so the asynchronous reply callbacks can
            // reach it. OnStopStrategyInfo stays attached to it only while that modal dialog is
            // open.
            hintoptHintVM = new StrategyOptHintViewModel("暂停");
            hintoptHintVM.OnSendOrderInfo += new Action<List<MotherOrderModel>>(OnStopStrategyInfo);
            hintoptHintVM.HeadText = "策略暂停反馈";
            hintoptHintVM.ShowOrderInfoRsps(confirmVM.SelectedStockOrderHints.ToList());

            ShowDialog<StrategyOptHintView>(hintoptHintVM);

            // Detaching the handler and clearing the field after the dialog returns means any
            // reply that arrives later is dropped by the null checks in the callbacks.
            hintoptHintVM.OnSendOrderInfo -= new Action<List<MotherOrderModel>>(OnStopStrategyInfo);
            hintoptHintVM = null;
        }

        /// <summary>
        /// Sends one asynchronous "Pause" control request per strategy through 11_12, each tagged
        /// in StrTag with its strategy id and given up to 5000 ms. Replies come back through
        /// Instance_OnStopCommandCallBack.
        /// </summary>
        private void OnStopStrategyInfo(List<MotherOrderModel> orderInfos)
        {
            foreach (var st in orderInfos)
            {
                Operator loginUserInfo = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_11_12DTO req = new ReqFunctdsecuL_11_12DTO(loginUserInfo.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

                req.strategy_id = st.strategy_id;                           //策略编号
                req.target_strategy_type = st.target_strategy_type;  //目标策略类型
                req.target_strategy_param = st.target_strategy_param;    //目标合约参数
                req.strategy_contr_comm = "Pause";       //策略控制指令之暂停
                req.StrTag = st.strategy_id.ToString();

                string errorInfo;
                loginUserInfo.TradeLogic.AsyncSend(req, out errorInfo, Instance_OnStopCommandCallBack, 5000);
            }
        }

        /// <summary>
        /// Detaches itself from the request so it handles exactly one reply per request, then
        /// forwards that reply to the feedback dialog if the dialog is still open.
        /// </summary>
        void Instance_OnStopCommandCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnStopCommandCallBack;
            if (hintoptHintVM != null)
            {
                hintoptHintVM.Instance_OnReceviedCallBack(req, unpacker);
            }
        }

        #endregion

        #region 策略暂停并撤单

        public ICommand StopAndRevocationOrderCommand
        {
            get
            {
                if (_StopAndRevocationOrderCommand == null)
                {
                    _StopAndRevocationOrderCommand = new DelegateCommand(DoStopAndRevocationOrderCommand);
                }
                return _StopAndRevocationOrderCommand;
            }
        }

        /// <summary>
        /// Accepts the same statuses as pause plus "5". Unlike pause, it collects no exposure
        /// warning and does not call Close.
        /// </summary>
        void DoStopAndRevocationOrderCommand()
        {
            if (SelectedStrategyInfos == null || SelectedStrategyInfos.Count == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }
            List<MotherOrderModel> strategyOptInfos = new List<MotherOrderModel>();

            foreach (var item in SelectedStrategyInfos)
            {
                // Same eligibility list as the cancel command.
                if (item.strategy_status == "1" || item.strategy_status == "2" || item.strategy_status == "3" || item.strategy_status == "4" || item.strategy_status == "5" || item.strategy_status == "6"
   || item.strategy_status == "7" || item.strategy_status == "a")
                {
                    MotherOrderModel mOrder = new MotherOrderModel();
                    mOrder.Copy(item);
                    mOrder.OrderMsg = "暂停并撤单发送中...";
                    strategyOptInfos.Add(mOrder);
                }
            }

            if (strategyOptInfos.Count == 0)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("没有可暂停并撤单的策略明细！");
                }));
                return;
            }

            StrategyOptConfirmViewModel confirmVM = new StrategyOptConfirmViewModel(false);
            confirmVM.HeadText = "策略暂停并撤单二次确认框";
            confirmVM.ShowOrderInfoRsps(strategyOptInfos);
            bool? isOk = ShowDialog<StrategyOptConfirmView>(confirmVM);
            if (!(isOk == true) || confirmVM.SelectedStockOrderHints == null || confirmVM.SelectedStockOrderHints.Count == 0)
            {
                return;
            }

            // Same confirm-then-feedback flow as ConfirmStopDialog, written inline; the handler
            // stays attached only while the feedback dialog is open.
            hintoptHintVM = new StrategyOptHintViewModel("暂停");
            hintoptHintVM.OnSendOrderInfo += new Action<List<MotherOrderModel>>(OnStopStrategyAndCancelInfo);
            hintoptHintVM.HeadText = "策略暂停并撤单反馈";
            hintoptHintVM.ShowOrderInfoRsps(confirmVM.SelectedStockOrderHints.ToList());
            ShowDialog<StrategyOptHintView>(hintoptHintVM);

            hintoptHintVM.OnSendOrderInfo -= new Action<List<MotherOrderModel>>(OnStopStrategyAndCancelInfo);
            hintoptHintVM = null;
        }

        /// <summary>
        /// Sends "PausedWithCancel" through 11_12 for each strategy. After all requests are queued,
        /// GetOrderInfos synchronously cancels each strategy's working child orders.
        /// </summary>
        private void OnStopStrategyAndCancelInfo(List<MotherOrderModel> orderInfos)
        {
            foreach (var st in orderInfos)
            {
                Operator loginUserInfo = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_11_12DTO req = new ReqFunctdsecuL_11_12DTO(loginUserInfo.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

                req.strategy_id = st.strategy_id;                           //策略编号
                req.target_strategy_type = st.target_strategy_type;  //目标策略类型
                req.target_strategy_param = st.target_strategy_param;    //目标合约参数
                req.strategy_contr_comm = "PausedWithCancel";  //策略控制指令之暂停并撤单
                req.StrTag = st.strategy_id.ToString();

                string errorInfo;
                loginUserInfo.TradeLogic.AsyncSend(req, out errorInfo, Instance_OnStopAndRevocationOrderCommandCallBack, 5000);
            }

            GetOrderInfos(orderInfos);
        }

        /// <summary>
        /// Runs once per request, like the pause callback, and forwards the reply to the feedback
        /// dialog if it is still open.
        /// </summary>
        void Instance_OnStopAndRevocationOrderCommandCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnStopAndRevocationOrderCommandCallBack;
            if (hintoptHintVM != null)
            {
                hintoptHintVM.Instance_OnReceviedCallBack(req, unpacker);
            }
        }
        #endregion

        #region 策略重启

        public ICommand ReStartCommand
        {
            get
            {
                if (_ReStartCommand == null)
                {
                    _ReStartCommand = new DelegateCommand(DoReStartCommand);
                }
                return _ReStartCommand;
            }
        }

        /// <summary>
        /// Only strategies with status "5" or "6" can be resumed; all other selected rows are
        /// skipped.
        /// </summary>
        void DoReStartCommand()
        {
            if (SelectedStrategyInfos == null || SelectedStrategyInfos.Count == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }
            List<MotherOrderModel> strategyOptInfos = new List<MotherOrderModel>();
            foreach (var item in SelectedStrategyInfos)
            {
                if (item.strategy_status == "5" || item.strategy_status == "6")
                {
                    MotherOrderModel mOrder = new MotherOrderModel();
                    mOrder.Copy(item);
                    mOrder.OrderMsg = "重启发送中...";
                    strategyOptInfos.Add(mOrder);
                }
            }

            if (strategyOptInfos.Count == 0)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("没有可重启的策略明细！");
                }));
                return;
            }

            StrategyOptConfirmViewModel confirmVM = new StrategyOptConfirmViewModel(false);
            confirmVM.HeadText = "策略重启二次确认框";
            confirmVM.ShowOrderInfoRsps(strategyOptInfos);
            bool? isOk = ShowDialog<StrategyOptConfirmView>(confirmVM);
            if (!(isOk == true) || confirmVM.SelectedStockOrderHints == null || confirmVM.SelectedStockOrderHints.Count == 0)
            {
                return;
            }

            hintoptHintVM = new StrategyOptHintViewModel("重启");
            hintoptHintVM.OnSendOrderInfo += new Action<List<MotherOrderModel>>(OnRestartStrategyAndCancelInfo);
            hintoptHintVM.HeadText = "策略重启反馈";
            hintoptHintVM.ShowOrderInfoRsps(confirmVM.SelectedStockOrderHints.ToList());
            ShowDialog<StrategyOptHintView>(hintoptHintVM);

            hintoptHintVM.OnSendOrderInfo -= new Action<List<MotherOrderModel>>(OnRestartStrategyAndCancelInfo);
            hintoptHintVM = null;
        }

        /// <summary>
        /// 重启策略
        /// </summary>
        void OnRestartStrategyAndCancelInfo(List<MotherOrderModel> orderInfos)
        {
            // Uses request 11_13 with the control command "Resume". Unlike pause-and-cancel, it
            // does not touch child orders.
            foreach (var st in orderInfos)
            {
                Operator loginUserInfo = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_11_13DTO req = new ReqFunctdsecuL_11_13DTO(loginUserInfo.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

                req.strategy_id = st.strategy_id;                           //策略编号
                req.target_strategy_type = st.target_strategy_type;  //目标策略类型
                req.target_strategy_param = st.target_strategy_param;    //目标合约参数
                req.strategy_contr_comm = "Resume";   //策略控制指令之重启
                req.StrTag = st.strategy_id.ToString();

                string errorInfo;
                loginUserInfo.TradeLogic.AsyncSend(req, out errorInfo, Instance_OnReStartCommandCallBack, 5000);
            }
        }

        void Instance_OnReStartCommandCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnReStartCommandCallBack;
            if (hintoptHintVM != null)
            {
                hintoptHintVM.Instance_OnReceviedCallBack(req, unpacker);
            }
        }
        #endregion

        #region 撤销

        public ICommand RevocationMotherCommand
        {
            get
            {
                if (revocationMotherCommand == null)
                {
                    revocationMotherCommand = new DelegateCommand(DoRevocationMotherCommand);
                }
                return revocationMotherCommand;
            }
        }

        /// <summary>
        /// Cancel accepts the same statuses as pause-and-cancel. Like pause, it also collects the
        /// ids whose auto-close setting is "不平" and that still hold a matching position.
        /// </summary>
        void DoRevocationMotherCommand()
        {
            if (SelectedStrategyInfos == null || SelectedStrategyInfos.Count == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }
            StringBuilder sb = new StringBuilder();
            List<MotherOrderModel> strategyOptInfos = new List<MotherOrderModel>();
            foreach (var item in SelectedStrategyInfos)
            {
                if (item.strategy_status == "1" || item.strategy_status == "2" || item.strategy_status == "3" || item.strategy_status == "4" || item.strategy_status == "5" || item.strategy_status == "6"
            || item.strategy_status == "7" || item.strategy_status == "a")
                {
                    if (item.TargetStrategyParam.T0StrategyAutoCloseExposure == "不平" && PositionInfos.FirstOrDefault(i =>
                        i.StockCode == item.stock_code &&
                        i.AssetAccoNo == item.asset_acco_no &&
                        i.Product_No == item.pd_no &&
                        i.Exch_group_No == item.exch_group_no &&
                        i.Exchange_no == item.exch_no
                            ) != null)
                    {
                        sb.Append(item.strategy_id).Append(";");
                    }
                    MotherOrderModel mOrder = new MotherOrderModel();
                    mOrder.Copy(item);
                    mOrder.OrderMsg = "撤销发送中...";
                    strategyOptInfos.Add(mOrder);
                }
            }

            if (strategyOptInfos.Count == 0)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("没有可撤销的策略明细！");
                }));
                return;
            }
            // Same trimming as in DoStopCommand, and again Close runs before ConfirmDialog only
            // when open exposure was found.
            if (sb.Length > 0)
            {
                string b = sb.ToString().Substring(0, sb.ToString().LastIndexOf(";"));
                Alert("策略序号为" + b + "的券源存在未平敞口，撤销成功后，请手动进行平仓处理!");
                Close();
                ConfirmDialog(strategyOptInfos);
            }
            else
            {
                ConfirmDialog(strategyOptInfos);

            }



        }

        /// <summary>
        /// Same two-dialog flow as ConfirmStopDialog, wired to OnCancelStrategyAndCancelInfo.
        /// </summary>
        private void ConfirmDialog(List<MotherOrderModel> strategyOptInfos)
        {
            StrategyOptConfirmViewModel confirmVM = new StrategyOptConfirmViewModel(false);
            confirmVM.HeadText = "策略撤销二次确认框";
            confirmVM.ShowOrderInfoRsps(strategyOptInfos);

            bool? isOk = ShowDialog<StrategyOptConfirmView>(confirmVM);
            if (!(isOk == true) || confirmVM.SelectedStockOrderHints == null || confirmVM.SelectedStockOrderHints.Count == 0)
            {
                return;
            }

            hintoptHintVM = new StrategyOptHintViewModel("撤销");
            hintoptHintVM.OnSendOrderInfo += new Action<List<MotherOrderModel>>(OnCancelStrategyAndCancelInfo);
            hintoptHintVM.HeadText = "策略撤销反馈";
            hintoptHintVM.ShowOrderInfoRsps(confirmVM.SelectedStockOrderHints.ToList());
            ShowDialog<StrategyOptHintView>(hintoptHintVM);
            hintoptHintVM.OnSendOrderInfo -= new Action<List<MotherOrderModel>>(OnCancelStrategyAndCancelInfo);
            hintoptHintVM = null;
        }

        /// <summary>
        /// 撤销策略
        /// </summary>
        void OnCancelStrategyAndCancelInfo(List<MotherOrderModel> orderInfos)
        {
            // Sends one cancel request (11_14) per strategy, carrying remark_info and no control
            // command. After the loop, the strategies' working child orders are cancelled.
            foreach (var st in orderInfos)
            {
                Operator loginUserInfo = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_11_14DTO req = new ReqFunctdsecuL_11_14DTO(loginUserInfo.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

                req.strategy_id = st.strategy_id;                           //策略编号
                req.target_strategy_type = st.target_strategy_type;  //目标策略类型
                req.target_strategy_param = st.target_strategy_param;    //目标合约参数
                req.remark_info = st.remark_info;                             //备注信息
                req.StrTag = st.strategy_id.ToString();

                string errorInfo;
                loginUserInfo.TradeLogic.AsyncSend(req, out errorInfo, Instance_OnRevocationMotherCommandCallBack, 5000);
            }

            GetOrderInfos(orderInfos);
        }

        void Instance_OnRevocationMotherCommandCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnRevocationMotherCommandCallBack;
            if (hintoptHintVM != null)
            {
                hintoptHintVM.Instance_OnReceviedCallBack(req, unpacker);
            }
        }
        #endregion

        #region 刷新

        public ICommand RefurbishCommand
        {
            get
            {
                if (refurbishCommand == null)
                {
                    refurbishCommand = new DelegateCommand(DoRefurbish);
                }
                return refurbishCommand;
            }
        }



        #region

        public void DoRefurbish()
        {
            // Only asks the data center to query again. Results return through
            // OnMotherOrderInfoQuery and are merged, so rows missing from the result are not
            // removed here.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryMotherOrderList();
        }

        #endregion

        #endregion

        #region 策略修改

        public ICommand ModifyMotherCommand
        {
            get
            {
                if (modifyMotherCommand == null)
                {
                    modifyMotherCommand = new DelegateCommand(DoModifyMotherCommand);
                }
                return modifyMotherCommand;
            }
        }

        /// <summary>
        /// Every selected status except "b" can be modified. On OK, all of the modify dialog's
        /// StockOrderHints go to the feedback dialog, not only ticked rows, and no confirm-dialog
        /// selection step is involved.
        /// </summary>
        void DoModifyMotherCommand()
        {
            if (SelectedStrategyInfos == null || SelectedStrategyInfos.Count == 0)
            {
                Alert("请选择策略再操作!");
                return;
            }
            List<MotherOrderModel> strategyOptInfos = new List<MotherOrderModel>();
            foreach (var item in SelectedStrategyInfos.Where(o => o.strategy_status != "b"))
            {
                MotherOrderModel mOrder = new MotherOrderModel();
                mOrder.Copy(item);
                mOrder.OrderMsg = "策略修改发送中...";
                strategyOptInfos.Add(mOrder);
            }

            if (strategyOptInfos.Count == 0)
            {
                Alert("所选策略状态无法修改!");
                return;
            }

            T0AlgorithmModifyMotherViewModel confirmVM = new T0AlgorithmModifyMotherViewModel();
            confirmVM.ShowOrderInfoRsps(strategyOptInfos);
            bool? isOk = ShowDialog<T0AlgorithmModifyMotherView>(confirmVM);
            if (!(isOk == true))
            {
                return;
            }

            hintoptHintVM = new StrategyOptHintViewModel("修改");
            hintoptHintVM.OnSendOrderInfo += new Action<List<MotherOrderModel>>(OnModifyStrategyInfo);
            hintoptHintVM.HeadText = "策略修改反馈";
            hintoptHintVM.ShowOrderInfoRsps(confirmVM.StockOrderHints.ToList());
            ShowDialog<StrategyOptHintView>(hintoptHintVM);

            hintoptHintVM.OnSendOrderInfo -= new Action<List<MotherOrderModel>>(OnModifyStrategyInfo);
            hintoptHintVM = null;
        }

        /// <summary>
        /// 修改策略
        /// </summary>
        void OnModifyStrategyInfo(List<MotherOrderModel> orderInfos)
        {
            foreach (var up_st in orderInfos)
            {
                Operator loginUserInfo = OperatorManager.Instance.GetOperatorInfo();
                // Uses request 11_18 and sends quantity, amount, validity type and strategy
                // parameters, with the remark "Modify".
                ReqFunctdsecuL_11_18DTO req = new ReqFunctdsecuL_11_18DTO(loginUserInfo.CommonDTO);

                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                req.strategy_id = up_st.strategy_id;                        //策略编号
                req.strategy_qty = up_st.strategy_qty;                      //策略数量
                req.strategy_amt = up_st.strategy_amt;                      //策略金额
                req.strategy_valid_type = up_st.strategy_valid_type;//策略有效类型
                req.remark_info = "Modify";                                      //备注信息
                req.target_strategy_param = up_st.target_strategy_param;    //目标合约参数
                req.StrTag = up_st.strategy_id.ToString();

                string errorInfo;
                loginUserInfo.TradeLogic.AsyncSend(req, out errorInfo, Instance_OnModifyStrategyCommandCallBack, 5000);

            }
        }

        /// <summary>
        /// Runs once per request and forwards the reply to the feedback dialog if it is still open.
        /// </summary>
        void Instance_OnModifyStrategyCommandCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnModifyStrategyCommandCallBack;
            if (hintoptHintVM != null)
            {
                hintoptHintVM.Instance_OnReceviedCallBack(req, unpacker);
            }
        }
        #endregion

        #region   打印和过滤
        public bool IsTradCancelCheck
        {
            get
            {
                return _isTradCancelCheck;
            }
            set
            {
                SetProperty(ref _isTradCancelCheck, value, "IsTradCancelCheck");
            }
        }

        public bool IsTradExeCheck
        {
            get
            {
                return _isTradExeCheck;
            }
            set
            {
                SetProperty(ref _isTradExeCheck, value, "IsTradExeCheck");
            }
        }

        /// <summary>
        /// Read by FilterStrategy. Incoming updates use the new value at once, but rows already
        /// hidden or shown change only when GetMotherInfos runs again, for example through
        /// OrderSelectCmd.
        /// </summary>
        public bool IsTradDoneCheck
        {
            get
            {
                return _isTradDoneCheck;
            }
            set
            {
                SetProperty(ref _isTradDoneCheck, value, "IsTradDoneCheck");
            }
        }

        /// <summary>
        /// Controls whether cancelled ("b") strategies pass FilterStrategy, with the same timing as
        /// IsTradDoneCheck.
        /// </summary>
        public bool IsCancelDoneCheck
        {
            get
            {
                return _isCancelDoneCheck;
            }
            set
            {
                SetProperty(ref _isCancelDoneCheck, value, "IsCancelDoneCheck");
            }
        }


        #endregion



        #region 属性

        public StockCommandInfo OrderInfo
        {
            get
            {
                return orderInfo;
            }
            set
            {
                SetProperty(ref orderInfo, value, "OrderInfo");
            }
        }

        public ObservableCollection<StockCommandInfo> OrderInfos
        {
            get
            {
                return orderInfos;
            }
            set
            {
                SetProperty(ref orderInfos, value, "OrderInfos");
            }
        }

        public ObservableCollection<StockCommandInfo> SelectOrderInfos { get { return _selectorderInfos; } }

        #endregion

        #region 列过滤

        /// <summary>
        /// Stores the grid used by export, column setup and the timer check; until it is set, the
        /// timer never runs Sum. The column layout is registered under
        /// "T0AlgorithmMotherOrderInfoView", the same key DoCustomColumn uses.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("T0AlgorithmMotherOrderInfoView", gridView);
        }

        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }
        void DoCustomColumn()
        {
            // Opens the column dialog on the attached grid under the same key used in
            // SetRadGridView.
            GridParamDlgViewModel vm = new GridParamDlgViewModel("T0AlgorithmMotherOrderInfoView", gridView);
            ShowDialog<GridParamDlgView>(vm);
        }
        #endregion

        #region 导出
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(ExportData);

                }
                return _exportDataCommand;
            }
        }
        private void ExportData()
        {
            // Exports the grid passed to SetRadGridView.
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }
        #endregion

        #region 终止撤场
        //订单取消

        private void GetOrderInfos(List<MotherOrderModel> orderInfos)
        {
            // For each strategy, collects its child orders whose OrderStatus is "1", "2" or "5"
            // from the data center and passes them all to DoCancelSelectOrder. A null list does
            // nothing.
            List<OrderInfo> cancelOrderInfos = new List<OrderInfo>();
            if (orderInfos != null)
            {

                foreach (var item in orderInfos)
                {
                    var orders = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos().Where(o => o.Strategy_id == item.strategy_id && (o.OrderStatus == "1" || o.OrderStatus == "2" || o.OrderStatus == "5"));
                    if (orders != null)
                    {
                        cancelOrderInfos.AddRange(orders);
                    }
                }
                DoCancelSelectOrder(cancelOrderInfos);
            }
        }

        /// <summary>
        /// Re-reads each order by id and cancels it only if it is still "1", "2" or "5", so orders
        /// whose status moved on since collection are skipped. Cancels are synchronous and sent one
        /// at a time, each waiting up to 5000 ms, so the caller blocks until all are done.
        /// </summary>
        void DoCancelSelectOrder(List<OrderInfo> SelectOrderInfos)
        {
            if (SelectOrderInfos != null)
            {
                List<OrderInfoModel> lstOrderInfos1 = new List<OrderInfoModel>();
                foreach (OrderInfo item in SelectOrderInfos)
                {
                    OrderInfoModel mdo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfo(item.OrderId);
                    if (mdo != null)
                    {
                        if (mdo.OrderStatus == "1" || mdo.OrderStatus == "2" || mdo.OrderStatus == "5")
                        {
                            lstOrderInfos1.Add(mdo);
                        }
                    }
                }
                if (lstOrderInfos1 != null)
                {
                    string strErroMsg = null;
                    foreach (var orderInfo in lstOrderInfos1)
                    {
                        Operator loginUserInfo = OperatorManager.Instance.GetOperatorInfo();
                        ReqFunctdsecuL_4_12DTO cancelOrderDTO = new ReqFunctdsecuL_4_12DTO(loginUserInfo.CommonDTO);
                        cancelOrderDTO.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(cancelOrderDTO.CommonDTO.function_code);
                        cancelOrderDTO.OperatorID = orderInfo.OperatorID;
                        cancelOrderDTO.order_date = orderInfo.Order_date;
                        cancelOrderDTO.order_id = orderInfo.OrderId;
                        cancelOrderDTO.StrTag = orderInfo.OrderId.ToString();
                        string strError = null;

                        LDsdkDefineEx.LDFastMessageAdapter unpacker = null;
                        if (loginUserInfo.TradeLogic.SyncSend(cancelOrderDTO, ref strError, ref unpacker, 5000))
                        {
                            unpacker.FreeMsg();
                        }
                        else
                        {
                            // Failures are appended to one message. Starting from null works
                            // because C# concatenation treats null as empty; for example, two
                            // failures give "订单编号：11,错误信息为：E1;订单编号：12,错误信息为：E2;", shown in a
                            // single alert.
                            strErroMsg += "订单编号：" + orderInfo.OrderId + "," + "错误信息为：" + strError + ";";
                        }
                    }
                    if (strErroMsg != null)
                    {
                        Alert(strErroMsg);
                    }

                }
                else
                {
                    return;
                }
                // After the cancels, the order list is queried again so order statuses refresh.
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
            }
        }

        /// <summary>
        /// Only detaches itself from the request.
        /// </summary>
        void Instance_OnCancelReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDsdkDefineEx.LDFastMessageAdapter>(Instance_OnCancelReceviedCallBack);

        }

        #endregion


        #region 策略敞口

        void InStockTradingDataCenter_OnT0PosiSumInfoUpdate(T0PositionInfo obj)
        {
            // Single position updates are merged through UpdatePosition inside myDispatachInvoke.
            myDispatachInvoke(() =>
            {
                UpdatePosition(obj);
            }, "InStockTradingDataCenter_OnT0PosiSumInfoUpdate");
        }

        void InStockTradingDataCenter_OnT0PosiSumInfoRecevied(List<T0PositionInfo> obj)
        {
            myDispatachInvoke(() =>
            {
                // Each position in the received list is merged in order, inside one
                // myDispatachInvoke call.
                foreach (var item in obj)
                {
                    UpdatePosition(item);
                }
            }, "InStockTradingDataCenter_OnT0PosiSumInfoRecevied");
        }

        /// <summary>
        /// Merges one position by row_id. A known row whose Holding_qty cast to long is 0 is
        /// removed; otherwise it is updated in place. An unknown row is inserted at the top unless
        /// its quantity is 0, in which case it is dropped. The pause and cancel commands read this
        /// list to detect open exposure.
        /// </summary>
        private bool UpdatePosition(T0PositionInfo newPosition)
        {
            bool isExist = false;
            T0PositionInfo oldPosition = PositionInfos.FirstOrDefault(p => p.row_id == newPosition.row_id);
            if (oldPosition != null)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    if ((long)(newPosition.Holding_qty) == 0)
                    {
                        PositionInfos.Remove(oldPosition);
                    }
                    else
                    {
                        oldPosition.Update(newPosition);
                    }
                }));
            }
            else
            {
                if ((long)(newPosition.Holding_qty) == 0)
                {
                    return false;
                }

                Dispatcher.Invoke(new Action(() =>
                {
                    PositionInfos.Insert(0, newPosition);
                }));
            }

            return isExist;
        }

        #endregion

        #region 过滤

        public ICommand OrderSelectCmd
        {
            get
            {
                if (_orderSelectCmd == null)
                {
                    _orderSelectCmd = new DelegateCommand(DoCheckStatusCommand);
                }
                return _orderSelectCmd;
            }
        }

        protected void DoCheckStatusCommand()
        {
            // Reloads the grid from the data-center cache, applying the current checkbox filters
            // to every row.
            GetMotherInfos();
        }

        #endregion

        #region 释放

        /// <summary>
        /// Detaches each of the seven handlers that Init attached, by the same methods, and then
        /// calls base.UnInit.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoAdd -= new Action<MotherOrderModel>(InStockTradingDataCenter_OnMotherOrderInfoAdd);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoUpdate -= new Action<MotherOrderModel>(InStockTradingDataCenter_OnMotherOrderInfoUpdate);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoWithdraw -= new Action<MotherOrderModel>(InStockTradingDataCenter_OnMotherOrderInfoUpdate);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoCancelOrReplace -= new Action<MotherOrderModel>(InStockTradingDataCenter_OnMotherOrderInfoUpdate);

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0PosiSumInfoRecevied -= new Action<List<T0PositionInfo>>(InStockTradingDataCenter_OnT0PosiSumInfoRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0PosiSumInfoUpdate -= new Action<T0PositionInfo>(InStockTradingDataCenter_OnT0PosiSumInfoUpdate);

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoQuery -= new Action<List<MotherOrderModel>>(InStockTradingDataCenter_OnMotherOrderInfoQuery);

            base.UnInit();
        }

        #endregion

        #region 字段
        #region 其他
        /// <summary>
        ///  T0盘中离场明细查询
        /// </summary>
        private List<FunctdsecuL_6_122Model> listDatas = new List<FunctdsecuL_6_122Model>();
        #endregion

        #region 母单刷新
        /// <summary>
        /// Starts empty rather than null, so the handlers can search it before the first load has
        /// finished.
        /// </summary>
        private ObservableCollection<MotherOrderModel> motherOrderInfos = new ObservableCollection<MotherOrderModel>();
        private ObservableCollection<MotherOrderModel> _selectedStrategyInfos = new ObservableCollection<MotherOrderModel>();
        private MotherOrderModel _MotherOrderInfo = new MotherOrderModel();
        /// <summary>
        /// Starts true; the shown code only reads and sets it through IsAllCheck.
        /// </summary>
        private bool _IsAllCheck = true;
        private ObservableCollection<MotherOrderModel> _selectMotherOrderInfos = new ObservableCollection<MotherOrderModel>();

        #endregion

        #region 策略暂停
        private ICommand selectionChangedCommand;
        private ICommand _StopCommand;
        #endregion

        #region 策略暂停并撤单
        private ICommand _StopAndRevocationOrderCommand;
        #endregion

        #region 策略重启
        private ICommand _ReStartCommand;
        #endregion

        #region 撤销
        private ICommand revocationMotherCommand;
        #endregion

        #region 策略敞口
        /// <summary>
        /// Starts empty. UpdatePosition fills it, and the pause and cancel commands search it for a
        /// matching open position.
        /// </summary>
        private ObservableCollection<T0PositionInfo> positionInfos = new ObservableCollection<T0PositionInfo>();
        /// <summary>
        /// 仓位汇总
        /// </summary>
        public ObservableCollection<T0PositionInfo> PositionInfos
        {
            get
            {
                return positionInfos;
            }
            set
            {
                SetProperty(ref positionInfos, value, "PositionInfos");
            }
        }

        #endregion

        #region 刷新
        private ICommand refurbishCommand;
        #endregion

        #region 策略修改
        private ICommand modifyMotherCommand;
        #endregion

        #region 隐藏域
        private bool isSelectDetail;
        #endregion

        #region 弹窗
        /// <summary>
        /// Set only while a feedback dialog is open. The reply callbacks check it for null before
        /// forwarding.
        /// </summary>
        private StrategyOptHintViewModel hintoptHintVM;
        #endregion

        #region 按钮状态控制

        #endregion

        #region 订单
        private ObservableCollection<StockCommandInfo> orderInfos = new ObservableCollection<StockCommandInfo>();//委托
        private ObservableCollection<StockCommandInfo> _selectorderInfos = new ObservableCollection<StockCommandInfo>();
        private StockCommandInfo orderInfo;
        #endregion

        #region 列过滤及导出

        /// <summary>
        /// Stays null until SetRadGridView. Export and the column dialog use it, and the timer
        /// skips Sum while it is null.
        /// </summary>
        private RadGridView gridView;
        private ICommand customColumnsCommand;
        private ICommand _exportDataCommand;

        #endregion

        #region 其他
        private ICommand _orderSelectCmd;
        #endregion
        #endregion
    }
}
