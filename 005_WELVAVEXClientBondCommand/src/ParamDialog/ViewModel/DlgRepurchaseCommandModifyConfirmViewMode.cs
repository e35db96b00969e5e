/*
 * Backs a confirmation dialog for changing the validity window and limit price of a batch of
 * commands. ShowCommandInfos must run first: it loads the commands sorted by batch number and
 * selects all of them. It also collects the non-trading dates of every exchange involved, and
 * seeds the begin and end pickers from the earliest begin and latest end found. While the user
 * edits, ChangeOthersPrice copies one command's new limit price onto other selected commands.
 * DoConfirm stamps the chosen window onto every loaded command as integer dates and times and
 * closes the dialog, after which GetNewCommandInfo hands back the selected commands.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.ContractCode;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.BondCommand.ParamDialog.ViewModel
{
    public class DlgRepurchaseCommandModifyConfirmViewMode : LDWindowViewModel
    {
        #region 属性

        /// <summary>
        /// Defaults to true in the constructor. When IsAllLinkPrice is false, a price edit is
        /// copied only to selected commands with the same direction and stock code.
        /// </summary>
        private bool isLinkPrice;
        /// <summary>
        /// 关联价格
        /// </summary>
        public bool IsLinkPrice
        {
            get { return isLinkPrice; }
            set
            {
                SetProperty(ref isLinkPrice, value);
            }
        }
        /// <summary>
        /// Checked before IsLinkPrice in ChangeOthersPrice, so when true every selected command
        /// gets the edited price whatever IsLinkPrice says.
        /// </summary>
        private bool _isAllLinkPrice;
        /// <summary>
        /// 全部关联价格
        /// </summary>
        public bool IsAllLinkPrice
        {
            get { return _isAllLinkPrice; }
            set
            {
                SetProperty(ref _isAllLinkPrice, value);
            }
        }

        private int totalCount;
        /// <summary>
        /// 指令响应数目信息
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                SetProperty(ref totalCount, value);
            }
        }

        /// <summary>
        /// ShowCommandInfos assigns a new collection here rather than refilling the old one, so
        /// views bound to the old instance are notified through SetProperty.
        /// </summary>
        private ObservableCollection<StockModifyCommandInfo> stockOrderHints = new ObservableCollection<StockModifyCommandInfo>();
        /// <summary>
        /// 修改的指令信息
        /// </summary>
        public ObservableCollection<StockModifyCommandInfo> StockOrderHints
        {
            get { return stockOrderHints; }
            set
            {
                SetProperty(ref stockOrderHints, value);
            }
        }

        /// <summary>
        /// Reset by ShowCommandInfos to a separate collection holding every loaded command. Edits
        /// on commands not in it are ignored by ChangeOthersPrice, and GetNewCommandInfo returns
        /// its contents.
        /// </summary>
        private ObservableCollection<StockModifyCommandInfo> selectedItems = new ObservableCollection<StockModifyCommandInfo>();

        /// <summary>
        /// 选中的ITEM
        /// </summary>
        public ObservableCollection<StockModifyCommandInfo> SelectedItems
        {
            get { return selectedItems; }
            set
            {
                SetProperty(ref selectedItems, value);
            }
        }

        /// <summary>
        /// ShowCommandInfos writes the backing field directly, so no change notification is raised
        /// when it is seeded there.
        /// </summary>
        private DateTime commandBeginDate;
        /// <summary>
        /// 指令开始时间
        /// </summary>
        public DateTime CommandBeginDate
        {
            get { return commandBeginDate; }
            set
            {
                SetProperty(ref commandBeginDate, value);
            }
        }

        private DateTime commandEndDate;
        /// <summary>
        /// 指令失效时间
        /// </summary>
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set
            {
                SetProperty(ref commandEndDate, value);
            }
        }
        /// <summary>
        /// A date-time picker is used on a PB system, otherwise a date-only picker.
        /// </summary>
        private InputMode timeInputMode;
        /// <summary>
        /// 日期时间
        /// </summary>
        public InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set
            {
                SetProperty(ref timeInputMode, value);
            }
        }
        #endregion 属性

        #region 构造函数

        /// <summary>
        /// 指令修改确认构造函数
        /// </summary>
        public DlgRepurchaseCommandModifyConfirmViewMode()
        {
            this.IsLinkPrice = true;
            IsAllLinkPrice = false;
            if (ConfigDataCenter.IsPBSystem)
                TimeInputMode = InputMode.DateTimePicker;
            else
                TimeInputMode = InputMode.DatePicker;
        }
        #endregion

        #region 命令
        /// <summary>
        /// Static, so the lock is shared by every instance of this view model, not just one dialog.
        /// </summary>
        private static readonly object orderLock = new object();
        /// <summary>
        /// 新增指令
        /// </summary>
        public DelegateCommand ConfirmCommand
        {
            // Each read builds a new DelegateCommand around DoConfirm.
            get { return new DelegateCommand(DoConfirm); }
        }

        /// <summary>
        /// The window is applied to every command in StockOrderHints, including any the user has
        /// deselected.
        /// </summary>
        private void DoConfirm()
        {
            foreach (var stock in StockOrderHints)
            {
                StockCommandInfo sock = (StockCommandInfo)stock;
                string beginDate = CommandBeginDate.ToString("yyyyMMdd");
                // int.Parse drops the leading zero, so 09:30:00 becomes "093000" and then 93000.
                // This matches the integer form ShowCommandInfos reads back.
                string beginTime = CommandBeginDate.ToString("HHmmss");

                sock.NewBeginDate = int.Parse(beginDate);
                sock.NewBeginTime = int.Parse(beginTime);

                beginDate = CommandEndDate.ToString("yyyyMMdd");
                beginTime = CommandEndDate.ToString("HHmmss");

                // On a PB system the end date is forced to the operator's init date, but the end
                // time still comes from CommandEndDate.
                sock.NewEndDate = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(beginDate);
                sock.NewEndTime = int.Parse(beginTime);
            }
            this.Close(true);
        }

        /// <summary>
        /// Returns a new list copied from SelectedItems. It carries the new dates only after
        /// DoConfirm has run, because DoConfirm mutates the same objects.
        /// </summary>
        public List<StockModifyCommandInfo> GetNewCommandInfo()
        {
            return SelectedItems.ToList();
        }

        #endregion 命令

        #region BlackoutDates
        /// <summary>
        /// 节假日集合
        /// </summary>
        private ObservableCollection<DateTime> blackoutDates;
        /// <summary>
        /// While the field is null, each read returns a new empty collection that is not stored.
        /// Only the setter keeps a collection.
        /// </summary>
        public ObservableCollection<DateTime> BlackoutDates
        {
            get
            {
                if (blackoutDates == null)
                {
                    return new ObservableCollection<DateTime>();
                }
                else
                {
                    return blackoutDates;
                }
                
            }
            set
            {
                SetProperty(ref blackoutDates, value);
            }
        }
        #endregion

        #region 展示


        private List<int> exchnoList;
        /// <summary>
        /// Mutates the passed commands, then replaces the displayed list and selection and
        /// recomputes the picker window and blackout dates.
        /// </summary>
        public void ShowCommandInfos(List<StockModifyCommandInfo> commandInfos, int Total)
        {
            foreach (var stock in commandInfos)
            {
                // A zero begin date or time falls back to the command's own date or time, so the
                // minimum below is taken over real values where available.
                if (((StockCommandInfo)stock).Command_begin_date == 0)
                {
                    ((StockCommandInfo)stock).Command_begin_date = ((StockCommandInfo)stock).Command_date;
                }
                if (((StockCommandInfo)stock).Command_begin_time == 0)
                {
                    ((StockCommandInfo)stock).Command_begin_time = ((StockCommandInfo)stock).Command_time;
                }
            }
            lock (orderLock)
            {
                StockOrderHints.Clear();
                // Sorted by Batch_no. The old collection is cleared before being replaced.
                StockOrderHints = new ObservableCollection<StockModifyCommandInfo>(
                      commandInfos.OrderBy(p => ((StockCommandInfo)p).Batch_no)
                      );
            }
            // The starting values exceed any valid yyyyMMdd and HHmmss, so the first command's
            // values always win the Math.Min comparisons.
            var minBeginDate = 99999999;
            var maxEndDate = 0;
            var minBeginTime = 999999;
            var maxEndTime = 0;
            SelectedItems = new ObservableCollection<StockModifyCommandInfo>(this.StockOrderHints);
            // Tracks exchanges already seen, so the non-trading dates of each exchange are fetched
            // and added only once.
            exchnoList = new List<int>();
            var blackouts = new List<DateTime>();
            foreach (StockCommandInfo info in this.StockOrderHints)
            {
                if (!exchnoList.Contains(info.Exchange_no))
                {
                    exchnoList.Add(info.Exchange_no);

                    blackouts.AddRange(ConfigCenter.Instance.GetNoTradeDateInfos(info.Exchange_no));
                }
                // Date and time extremes are taken independently. Commands at (dayA, 100000) and
                // (dayB, 93000) give a begin time of 93000 whichever day is earlier.
                minBeginDate = Math.Min(minBeginDate, info.Command_begin_date);
                minBeginTime = Math.Min(minBeginTime, info.Command_begin_time);

                maxEndDate = Math.Max(maxEndDate, info.Command_end_date);
                maxEndTime = Math.Max(maxEndTime, info.Command_end_time);
            }
            Operator opt = OperatorManager.Instance.GetOperatorInfo();
            // A zero here means some command still had no date or time after the fallback above.
            // Dates then use the operator's init date, and times use 90000 (09:00:00) for begin
            // and 150000 (15:00:00) for end.
            if (minBeginDate == 0)
                minBeginDate = opt.InitDate;

            if (maxEndDate == 0)
                maxEndDate = opt.InitDate;

            if (minBeginTime == 0)
                minBeginTime = 90000;

            if (maxEndTime == 0)
                maxEndTime = 150000;
            BlackoutDates = new ObservableCollection<DateTime>(blackouts);

            // Splits the packed integers into fields. For example, 93000 / 10000 = 9, 93000 %
            // 10000 / 100 = 30 and 93000 % 100 = 0, giving 09:30:00.
            commandBeginDate = new DateTime(minBeginDate / 10000, minBeginDate % 10000 / 100, minBeginDate % 10000 % 100,
                        minBeginTime / 10000, minBeginTime % 10000 / 100, minBeginTime % 10000 % 100);

            commandEndDate = new DateTime(maxEndDate / 10000, maxEndDate % 10000 / 100, maxEndDate % 10000 % 100,
              maxEndTime / 10000, maxEndTime % 10000 / 100, maxEndTime % 10000 % 100);
        }
        #endregion

        #region 改变价格影响
        /// <summary>
        /// 通知关联价格变化
        /// </summary>
        public void ChangeOthersPrice(StockModifyCommandInfo newprice)
        {
            // The edited command must itself be selected, otherwise nothing propagates.
            if (!SelectedItems.Contains(newprice))
                return;
            if (IsAllLinkPrice)
            {

                // This branch also rewrites the edited command itself, unlike the linked branch
                // below, which skips it.
                foreach (StockModifyCommandInfo model in SelectedItems)
                {
                    StockCommandInfo order = (StockCommandInfo)model;
                    // Each target's IsChangeOthers is cleared while its price is set and then left
                    // true, whatever it held before.
                    order.IsChangeOthers = false;
                    order.NewLimitPrice = ((StockCommandInfo)newprice).NewLimitPrice;
                    order.IsChangeOthers = true;

                }
            }
            else if (IsLinkPrice)
            {
                foreach (StockModifyCommandInfo model in SelectedItems)
                {
                    // Matches by reference inequality plus equal Command_dir and StockCode, so the
                    // same stock in the opposite direction keeps its own price.
                    if (model != newprice && ((StockCommandInfo)model).Command_dir == ((StockCommandInfo)newprice).Command_dir &&
                        ((StockCommandInfo)model).StockCode == ((StockCommandInfo)newprice).StockCode)
                    {
                        StockCommandInfo order = (StockCommandInfo)model;
                        order.IsChangeOthers = false;
                        order.NewLimitPrice = ((StockCommandInfo)newprice).NewLimitPrice;
                        order.IsChangeOthers = true;
                    }
                }
            }
        }
        #endregion
    }
}
