/*
 * Builds the dialogs for confirming the cancellation or modification of commands and for showing
 * cancellation results. The window view moves focus to OK or Cancel according to a config setting.
 * The cancel-confirm view models copy the given rows, sort them by Product_No and close with a
 * true result on confirm. The cancel-hint view models show the rows sorted by Command_id, seed the
 * success and failure counters, raise OnSendCommandInfo, and then update the matching row and a
 * counter on each callback. The modify view model must get ShowCommandInfos before
 * ChangeOthersPrice, GetNewCommandInfo or DoConfirm, because that call fills the rows, the
 * selection, the time window and the blackout dates they use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;


using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System.Collections.ObjectModel;
using LDsdkDefineEx;
using WELVAVEX.Client.PanKou;

namespace WELVAVEX.Client.BondCommand.ParamDialog.View
{
    public partial class DlgReverseCommandTradeConfirmView : LDWindowView
    {
        /// <summary>
        /// Focus is set from the Loaded handler rather than here, because the buttons must be in
        /// the loaded visual tree before they can take keyboard focus.
        /// </summary>
        public DlgReverseCommandTradeConfirmView()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ViewLoaded);
        }

        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            // Reads "focus_type" from the QuotationPlan config with 1 as the default, so a missing
            // setting also focuses OK; any other value, such as 0 or 2, focuses Cancel.
            if (ConfigCenter.Instance.GetConfigInt(ConfigType.QuotationPlan, "focus_type", 1) == 1)
            {
                btnOK.Focus();
            }
            else
            {
                btnCancel.Focus();
            }
        }
    }
}

namespace WELVAVEX.Client.BondCommand.ParamDialog.ViewModel
{
    /// <summary>
    /// View model for confirming the cancellation of a set of commands; the caller fills it through
    /// ShowOrderInfoRsps and reads the dialog result, and nothing here sends a cancellation itself.
    /// </summary>
    public class DlgReverseCommandCancelConfirmViewModel : LDWindowViewModel
    {
        /// <summary>
        /// 总数量
        /// </summary>
        private int totalCount;
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                SetProperty(ref this.totalCount, value, "TotalCount");
            }
        }

        /// <summary>
        /// 列表数据源
        /// </summary>
        private ObservableCollection<StockCommandInfoRsp> stockOrderHints = new ObservableCollection<StockCommandInfoRsp>();
        public ObservableCollection<StockCommandInfoRsp> StockOrderHints
        {
            get { return stockOrderHints; }
            set
            {
                SetProperty(ref this.stockOrderHints, value, "StockOrderHints");
            }
        }

        public DlgReverseCommandCancelConfirmViewModel()
        {

        }

        /// <summary>
        /// Each read of this property builds a new DelegateCommand instance, and every instance
        /// runs DoConfirm.
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            get { return new DelegateCommand(() => DoConfirm()); }
        }

        /// <summary>
        /// 确认撤单
        /// </summary>
        private void DoConfirm()
        {
            // Confirmation only closes the dialog with a true result; acting on it is left to
            // whoever opened the dialog.
            Close(true);
        }

        /// <summary>
        /// 展示需要撤单的数据
        /// </summary>
        /// <param name="orderInfoRsps"></param>
        /// <param name="Total"></param>
        private static readonly object orderLock = new object();
        /// <summary>
        /// The lock object is static, so it serializes this method across all instances of this
        /// class. Each input row is turned into a new StockCommandInfoRsp built from it, and the
        /// rows are sorted ascending by Product_No; OrderBy is stable, so rows with equal
        /// Product_No keep their input order. Total is shown as given and not taken from the list,
        /// so five rows with Total 8 show 8. A null list throws on the foreach.
        /// </summary>
        public void ShowOrderInfoRsps(List<StockCommandInfoRsp> orderInfoRsps, int Total)
        {
            lock (orderLock)
            {
                // The old collection is emptied before it is replaced, so anything still bound to
                // the previous instance sees it empty rather than stale.
                StockOrderHints.Clear();
                List<StockCommandInfoRsp> commandInfoList = new List<StockCommandInfoRsp>();

                foreach (StockCommandInfoRsp stockOrder in orderInfoRsps)
                {
                    StockCommandInfoRsp rsp = new StockCommandInfoRsp(stockOrder);
                    commandInfoList.Add(rsp);
                }
                TotalCount = Total;
                // Assigning a new collection raises the StockOrderHints change, which makes
                // bindings pick up the sorted list.
                StockOrderHints = new ObservableCollection<StockCommandInfoRsp>(commandInfoList.OrderBy(p => p.Product_No));
            }
        }
    }

    /// <summary>
    /// Same behaviour as the reverse cancel-confirm view model: copied rows sorted by Product_No, a
    /// caller-given total, and Close(true) on confirm.
    /// </summary>
    public class DlgRepurchaseCommandCancelConfirmViewModel : LDWindowViewModel
    {
        /// <summary>
        /// 总数量
        /// </summary>
        private int totalCount;
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                SetProperty(ref this.totalCount, value, "TotalCount");
            }
        }

        /// <summary>
        /// 列表数据源
        /// </summary>
        private ObservableCollection<StockCommandInfoRsp> stockOrderHints = new ObservableCollection<StockCommandInfoRsp>();
        public ObservableCollection<StockCommandInfoRsp> StockOrderHints
        {
            get { return stockOrderHints; }
            set
            {
                SetProperty(ref this.stockOrderHints, value, "StockOrderHints");
            }
        }

        public DlgRepurchaseCommandCancelConfirmViewModel()
        {

        }

        public DelegateCommand ConfirmCommand
        {
            get { return new DelegateCommand(() => DoConfirm()); }
        }

        /// <summary>
        /// 确认撤单
        /// </summary>
        private void DoConfirm()
        {
            Close(true);
        }

        /// <summary>
        /// 展示需要撤单的数据
        /// </summary>
        /// <param name="orderInfoRsps"></param>
        /// <param name="Total"></param>
        private static readonly object orderLock = new object();
        /// <summary>
        /// Same steps as the reverse version, under this class's own static lock; a null list
        /// throws on the foreach.
        /// </summary>
        public void ShowOrderInfoRsps(List<StockCommandInfoRsp> orderInfoRsps, int Total)
        {
            lock (orderLock)
            {
                StockOrderHints.Clear();
                List<StockCommandInfoRsp> commandInfoList = new List<StockCommandInfoRsp>();

                foreach (StockCommandInfoRsp stockOrder in orderInfoRsps)
                {
                    StockCommandInfoRsp rsp = new StockCommandInfoRsp(stockOrder);
                    commandInfoList.Add(rsp);
                }
                TotalCount = Total;
                StockOrderHints = new ObservableCollection<StockCommandInfoRsp>(commandInfoList.OrderBy(p => p.Product_No));
            }
        }
    }

    /// <summary>
    /// View model that shows cancellation results: ShowCommandInfoRsps seeds the rows and counters,
    /// and each Instance_OnReceviedCommandCallBack then marks one row and adds to a counter.
    /// </summary>
    public class DlgReverseCommandCancelHintViewModel : LDWindowViewModel
    {
        /// <summary>
        /// 标题文字
        /// </summary>
        private string titilText;
        public string TitilText
        {
            get { return titilText; }
            set
            {
                SetProperty(ref this.titilText, value, "TitilText");
            }
        }

        /// <summary>
        /// 失败数量
        /// </summary>
        private int failCount;
        public int FailCount
        {
            get { return failCount; }
            set
            {
                SetProperty(ref this.failCount, value, "FailCount");
            }
        }

        /// <summary>
        /// 成功数量
        /// </summary>
        private int successCount;
        public int SuccessCount
        {
            get { return successCount; }
            set
            {
                SetProperty(ref this.successCount, value, "SuccessCount");
            }
        }

        private ObservableCollection<StockCommandInfoRsp> newStockOrderHints = new ObservableCollection<StockCommandInfoRsp>();
        public ObservableCollection<StockCommandInfoRsp> NewStockOrderHints
        {
            get { return newStockOrderHints; }
            set
            {
                SetProperty(ref this.newStockOrderHints, value, "NewStockOrderHints");
            }
        }

        public DlgReverseCommandCancelHintViewModel()
        {

        }

        /// <summary>
        /// Raised from ShowCommandInfoRsps with the caller's unsorted list while the lock is still
        /// held.
        /// </summary>
        public event Action<List<StockCommandInfoRsp>> OnSendCommandInfo;

        /// <summary>
        /// Static, so one lock is shared by every instance of this class.
        /// </summary>
        private static readonly object orderLock = new object();

        public DelegateCommand ConfirmCommand
        {
            get { return new DelegateCommand(() => DoConfirm()); }
        }

        /// <summary>
        /// 确认撤单
        /// </summary>
        private void DoConfirm()
        {
            Close(true);
        }

        /// <summary>
        /// 展示需要撤单的数据
        /// </summary>
        /// <param name="orderInfoRsps"></param>
        /// <param name="sucessTotal"></param>
        /// <param name="failTotal"></param>
        public void ShowCommandInfoRsps(List<StockCommandInfoRsp> orderInfoRsps, int sucessTotal, int failTotal)
        {
            // Monitor locks are reentrant, so an OnSendCommandInfo handler that calls back into
            // this method on the same thread does not deadlock.
            lock (orderLock)
            {
                NewStockOrderHints.Clear();

                // The given totals replace the counters, and callbacks then add on top: starting
                // at 2 successes and 1 failure, three callbacks with two successes and one failure
                // end at 4 and 2.
                FailCount = failTotal;
                SuccessCount = sucessTotal;
                // Callbacks look rows up in this collection, so it has to be filled before
                // responses arrive; a response with no matching row still changes a counter.
                NewStockOrderHints = new ObservableCollection<StockCommandInfoRsp>(orderInfoRsps.OrderBy(p => p.Command_id));

                if (OnSendCommandInfo != null)
                {
                    // The handler gets the original list, whose elements are the same objects as
                    // the displayed rows, so changes it makes to them show in the grid.
                    OnSendCommandInfo(orderInfoRsps);
                }
            }
        }

        /// <summary>
        /// 监听返回的撤单数据
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        public void Instance_OnReceviedCommandCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // A row matches when its Command_id as a string equals StrTag exactly; with duplicate
            // ids only the first row in Command_id order is updated.
            StockCommandInfoRsp hint = NewStockOrderHints.FirstOrDefault(p => p.Command_id.ToString() == req.StrTag);
            if (null != hint)
            {
                hint.ReturnFlag = req.IsSuccess;
                // The server error message is stored first and replaced by the fixed success text
                // only when the request succeeded.
                hint.OrderMsg = req.ErrorMessage;
                if (req.IsSuccess)
                {
                    hint.OrderMsg = "指令撤销成功";
                }
            }

            // The counters change whether or not a row was matched, so they can exceed the number
            // of rows shown.
            if (req.IsSuccess)
            {
                SuccessCount = SuccessCount + 1;
            }
            else
            {
                FailCount = FailCount + 1;
            }
        }
    }

    /// <summary>
    /// Same behaviour as the reverse cancel-hint view model, with its own static lock and event.
    /// </summary>
    public class DlgRepurchaseCommandCancelHintViewModel : LDWindowViewModel
    {
        /// <summary>
        /// 标题文字
        /// </summary>
        private string titilText;
        public string TitilText
        {
            get { return titilText; }
            set
            {
                SetProperty(ref this.titilText, value, "TitilText");
            }
        }

        /// <summary>
        /// 失败数量
        /// </summary>
        private int failCount;
        public int FailCount
        {
            get { return failCount; }
            set
            {
                SetProperty(ref this.failCount, value, "FailCount");
            }
        }

        /// <summary>
        /// 成功数量
        /// </summary>
        private int successCount;
        public int SuccessCount
        {
            get { return successCount; }
            set
            {
                SetProperty(ref this.successCount, value, "SuccessCount");
            }
        }

        private ObservableCollection<StockCommandInfoRsp> newStockOrderHints = new ObservableCollection<StockCommandInfoRsp>();
        public ObservableCollection<StockCommandInfoRsp> NewStockOrderHints
        {
            get { return newStockOrderHints; }
            set
            {
                SetProperty(ref this.newStockOrderHints, value, "NewStockOrderHints");
            }
        }

        public DlgRepurchaseCommandCancelHintViewModel()
        {

        }

        public event Action<List<StockCommandInfoRsp>> OnSendCommandInfo;

        private static readonly object orderLock = new object();

        public DelegateCommand ConfirmCommand
        {
            get { return new DelegateCommand(() => DoConfirm()); }
        }

        /// <summary>
        /// 确认撤单
        /// </summary>
        private void DoConfirm()
        {
            Close(true);
        }

        /// <summary>
        /// 展示需要撤单的数据
        /// </summary>
        /// <param name="orderInfoRsps"></param>
        /// <param name="sucessTotal"></param>
        /// <param name="failTotal"></param>
        public void ShowCommandInfoRsps(List<StockCommandInfoRsp> orderInfoRsps, int sucessTotal, int failTotal)
        {
            // Seeds the counters from the given totals, shows the rows sorted by Command_id and
            // raises OnSendCommandInfo with the unsorted list while holding the lock.
            lock (orderLock)
            {
                NewStockOrderHints.Clear();

                FailCount = failTotal;
                SuccessCount = sucessTotal;
                NewStockOrderHints = new ObservableCollection<StockCommandInfoRsp>(orderInfoRsps.OrderBy(p => p.Command_id));

                if (OnSendCommandInfo != null)
                {
                    OnSendCommandInfo(orderInfoRsps);
                }
            }
        }

        /// <summary>
        /// 监听返回的撤单数据
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        public void Instance_OnReceviedCommandCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Matches on the string form of Command_id against StrTag; unmatched responses still
            // update a counter below.
            StockCommandInfoRsp hint = NewStockOrderHints.FirstOrDefault(p => p.Command_id.ToString() == req.StrTag);
            if (null != hint)
            {
                hint.ReturnFlag = req.IsSuccess;
                hint.OrderMsg = req.ErrorMessage;
                if (req.IsSuccess)
                {
                    hint.OrderMsg = "指令撤销成功";
                }
            }

            if (req.IsSuccess)
            {
                SuccessCount = SuccessCount + 1;
            }
            else
            {
                FailCount = FailCount + 1;
            }
        }
    }

    /// <summary>
    /// View model for modifying commands: ShowCommandInfos loads rows and derives the default time
    /// window, ChangeOthersPrice spreads a price edit, DoConfirm writes the chosen window into the
    /// rows, and GetNewCommandInfo returns the selection.
    /// </summary>
    public class DlgReverseCommandModifyConfirmViewMode : LDWindowViewModel
    {
        /// <summary>
        /// 价格联动
        /// </summary>
        private bool isLinkPrice;
        /// <summary>
        /// Starts true. In ChangeOthersPrice it applies only when IsAllLinkPrice is false, which is
        /// the starting value.
        /// </summary>
        public bool IsLinkPrice
        {
            get { return isLinkPrice; }
            set { SetProperty(ref isLinkPrice, value, "IsLinkPrice"); }
        }

        private bool _isAllLinkPrice;
        public bool IsAllLinkPrice
        {
            get { return _isAllLinkPrice; }
            set { SetProperty(ref _isAllLinkPrice, value, "IsAllLinkPrice"); }
        }

        /// <summary>
        /// 总数量
        /// </summary>
        private int totalCount;
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                SetProperty(ref this.totalCount, value, "TotalCount");
            }
        }

        /// <summary>
        /// 列表数据源
        /// </summary>
        private ObservableCollection<StockModifyCommandInfo> stockOrderHints = new ObservableCollection<StockModifyCommandInfo>();
        public ObservableCollection<StockModifyCommandInfo> StockOrderHints
        {
            get { return stockOrderHints; }
            set
            {
                SetProperty(ref this.stockOrderHints, value, "StockOrderHints");
            }
        }

        /// <summary>
        /// 已经勾选的指令
        /// </summary>
        private ObservableCollection<StockModifyCommandInfo> selectedItems;
        /// <summary>
        /// Null until ShowCommandInfos runs, so ChangeOthersPrice and GetNewCommandInfo need that
        /// call first.
        /// </summary>
        public ObservableCollection<StockModifyCommandInfo> SelectedItems
        {
            get { return selectedItems; }
            set
            {
                SetProperty(ref this.selectedItems, value, "SelectedItems");
            }
        }

        /// <summary>
        /// 时间
        /// </summary>
        private DateTime commandBeginDate;
        public DateTime CommandBeginDate
        {
            get { return commandBeginDate; }
            set
            {
                SetProperty(ref this.commandBeginDate, value, "CommandBeginDate");
            }
        }

        private DateTime commandEndDate;
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set
            {
                SetProperty(ref this.commandEndDate, value, "CommandEndDate");
            }
        }

        /// <summary>
        /// ShowCommandInfos sets this to DateTimePicker on a PB system and to DatePicker otherwise.
        /// </summary>
        private InputMode timeInputMode;
        public InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set
            {
                SetProperty(ref this.timeInputMode, value, "TimeInputMode");
            }
        }

        public DlgReverseCommandModifyConfirmViewMode()
        {
            IsAllLinkPrice = false;
            IsLinkPrice = true;
        }

        public DelegateCommand ConfirmCommand
        {
            get { return new DelegateCommand(() => DoConfirm()); }
        }

        /// <summary>
        /// Distinct exchange numbers of the loaded rows, rebuilt on every ShowCommandInfos call.
        /// </summary>
        List<int> exchnoList;

        /// <summary>
        /// 确认修改
        /// </summary>
        private void DoConfirm()
        {
            // The new window is written to every loaded row, selected or not; each row is cast to
            // StockCommandInfo. Times are formatted as HHmmss and parsed, so 09:30:00 gives
            // "093000" and is stored as 93000.
            foreach (var item in this.StockOrderHints)
            {
                StockCommandInfo info = (StockCommandInfo)item;
                string strDate = this.CommandBeginDate.ToString("yyyyMMdd");
                string strTime = this.CommandBeginDate.ToString("HHmmss");
                info.NewBeginDate = Int32.Parse(strDate);
                info.NewBeginTime = Int32.Parse(strTime);

                strDate = this.CommandEndDate.ToString("yyyyMMdd");
                strTime = this.CommandEndDate.ToString("HHmmss");
                // On a PB system the end date is the operator's InitDate whatever date was picked,
                // while the end time still comes from the picker.
                info.NewEndDate = ConfigDataCenter.IsPBSystem? OperatorManager.Instance.GetOperatorInfo().InitDate : Int32.Parse(strDate);
                info.NewEndTime = Int32.Parse(strTime);
            }

            Close(true);
        }

        /// <summary>
        /// Returns a new list, but its elements are the same row objects shown in the grid.
        /// </summary>
        public List<StockModifyCommandInfo> GetNewCommandInfo()
        {
            return SelectedItems.ToList<StockModifyCommandInfo>();
        }

        ///不可用时间点
        private ObservableCollection<DateTime> blackoutDates;
        /// <summary>
        /// While unset, each read returns a fresh empty collection that is not stored, so items
        /// added to it are lost.
        /// </summary>
        public ObservableCollection<DateTime> BlackoutDates
        {
            get
            {
                if (blackoutDates == null)
                {
                    return new ObservableCollection<DateTime>();
                }
                return blackoutDates;
            }
            set
            {
                SetProperty(ref this.blackoutDates, value, "BlackoutDates");
            }
        }

        /// <summary>
        /// 展示需要修改的指令
        /// </summary>
        /// <param name="commandInfos"></param>
        /// <param name="Total"></param>
        private static readonly object orderLock = new object();
        /// <summary>
        /// Rows whose begin date or begin time is 0 take Command_date or Command_time instead; this
        /// changes the caller's objects before they are sorted by Batch_no. Every row then starts
        /// selected, and the earliest begin and latest end across the rows become the default
        /// window.
        /// </summary>
        public void ShowCommandInfos(List<StockModifyCommandInfo> commandInfos, int Total)
        {
            foreach (StockModifyCommandInfo commandInfo in commandInfos)
            {
                if (commandInfo.Command_begin_date == 0)
                {
                    commandInfo.Command_begin_date = commandInfo.Command_date;
                }
                if (commandInfo.Command_begin_time == 0)
                {
                    commandInfo.Command_begin_time = commandInfo.Command_time;
                }
            }

            lock (orderLock)
            {
                StockOrderHints.Clear();

                StockOrderHints = new ObservableCollection<StockModifyCommandInfo>(commandInfos.OrderBy(p => p.Batch_no));
                SelectedItems = new ObservableCollection<StockModifyCommandInfo>(StockOrderHints);
            }

            // Starting values chosen so that any real row value replaces them: the begin values
            // start high and are lowered with Math.Min, and the end values start at 0 and are
            // raised with Math.Max.
            int beginDate = 30000101;
            int beginTime = 235959;
            int endDate = 0;
            int endTime = 0;

            exchnoList = new List<int>();
            List<DateTime> blackoutDates = new List<DateTime>();

            foreach (var item in StockOrderHints)
            {
                // Each exchange's no-trade dates are fetched once; dates shared by two exchanges
                // are added twice.
                if (!exchnoList.Contains(item.Exchange_no))
                {
                    exchnoList.Add(item.Exchange_no);
                    blackoutDates.AddRange(ConfigCenter.Instance.GetNoTradeDateInfos(item.Exchange_no));
                }

                // Dates and times are reduced separately, so the result can mix rows: row A on
                // date d1 at 100000 and row B on a later date d2 at 93000 give a begin of d1 at
                // 93000.
                beginDate = Math.Min(beginDate, item.Command_begin_date);
                beginTime = Math.Min(beginTime, item.Command_begin_time);
                endDate = Math.Max(endDate, item.Command_end_date);
                endTime = Math.Max(endTime, item.Command_end_time);

                item.ValueChangeUnit = 10;
            }
            var info = OperatorManager.Instance.GetOperatorInfo();
            // Zero here means at least one row had no begin date even after the Command_date
            // fallback. With an empty list beginDate stays 30000101 and is not replaced, while
            // endDate stays 0 and becomes InitDate.
            if (beginDate == 0)
            {
                beginDate = info.InitDate;   
            }
            if (endDate == 0)
            {
                endDate = info.InitDate;     
            }
            // A zero begin time becomes 90000 (09:00:00) and a zero end time becomes 150000
            // (15:00:00); with an empty list the begin time stays 235959.
            if (beginTime == 0)
            {
                beginTime = 90000;
            }
            if (endTime == 0)
            {
                endTime = 150000;
            }
            if (ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode = InputMode.DatePicker;
            }
            BlackoutDates = new ObservableCollection<DateTime>(blackoutDates);

            // Splits the packed integers: for yyyyMMdd, /10000 gives the year, (%10000)/100 the
            // month and %100 the day, so 30000101 gives 3000, 1, 1; HHmmss splits the same way, so
            // 93000 gives 9, 30, 0. Values that are not a valid date or time make the DateTime
            // constructor throw ArgumentOutOfRangeException.
            commandBeginDate = new DateTime(beginDate / 10000, (beginDate % 10000) / 100, (beginDate % 10000) % 100, beginTime / 10000, (beginTime % 10000) / 100, (beginTime % 10000) % 100);
            commandEndDate = new DateTime(endDate / 10000, (endDate % 10000) / 100, (endDate % 10000) % 100, endTime / 10000, (endTime % 10000) / 100, (endTime % 10000) % 100);
        }
        /// <summary>
        /// Ignores a row that is not in SelectedItems. With IsAllLinkPrice, the new price is copied
        /// to every selected row, including the edited one. Otherwise, with IsLinkPrice, it goes
        /// only to other selected rows with the same Command_dir and StockCode. On each row it
        /// updates, IsChangeOthers is cleared while NewLimitPrice is written and is left true
        /// afterwards, even if it was false before. With both flags false nothing changes.
        /// </summary>
        public void ChangeOthersPrice(StockModifyCommandInfo newprice)
        {
            if (!SelectedItems.Contains(newprice))
            {
                return;
            }

            if (IsAllLinkPrice)
            {
                foreach (StockModifyCommandInfo item in SelectedItems)
                {
                    StockCommandInfo info = (StockCommandInfo)item;

                    info.IsChangeOthers = false;
                    info.NewLimitPrice = newprice.NewLimitPrice;
                    info.IsChangeOthers = true;
                }
            }
            else if (IsLinkPrice)
            {
                foreach (StockModifyCommandInfo item in SelectedItems)
                {
                    if (item == newprice)
                    {
                        continue;
                    }

                    if (item.Command_dir == newprice.Command_dir && item.StockCode == newprice.StockCode)
                    {
                        item.IsChangeOthers = false;
                        item.NewLimitPrice = newprice.NewLimitPrice;
                        item.IsChangeOthers = true;
                    }
                }
            }
        }
    }
}
