/*
 * Prepares a dialog for editing the limit price and the begin and end time of bond commands before
 * they are changed. ShowCommandInfos fills zero begin dates and times from the command's own date
 * and time and sorts the rows by Batch_no. It adds each row to SelectedItems, gathers the
 * non-trade dates of each distinct exchange into BlackoutDates, and seeds the two pickers from the
 * earliest begin and latest end values. ChangeOthersPrice copies one row's new price to other
 * selected rows according to the two link flags. DoConfirm writes the picked times back onto every
 * row, and GetNewCommandInfo returns the selected rows.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace WELVAVEX.Client.BondCommand.ParamDialog.ViewModel
{
    public class DlgBondCommandModifyConfirmViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Defaults to true in the constructor; used by ChangeOthersPrice only when IsAllLinkPrice
        /// is false.
        /// </summary>
        private bool isLinkPrice;

        /// <summary>
        /// 是否价格联动,价格自与自己指令比较，需要联动修改的指令与该指令代码一致
        /// </summary>
        public bool IsLinkPrice
        {
            get { return isLinkPrice; }
            set { SetProperty(ref isLinkPrice, value); }
        }

        /// <summary>
        /// Defaults to false; when true it takes precedence over IsLinkPrice.
        /// </summary>
        private bool _isAllLinkPrice;

        /// <summary>
        /// 是否全部价格联动
        /// </summary>
        public bool IsAllLinkPrice
        {
            get { return _isAllLinkPrice; }
            set { SetProperty(ref _isAllLinkPrice, value); }
        }

        private int totalCount;

        /// <summary>
        /// 合计
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set { SetProperty(ref totalCount, value); }
        }

        private ObservableCollection<StockModifyCommandInfo> stockOrderHints = new ObservableCollection<StockModifyCommandInfo>();

        public ObservableCollection<StockModifyCommandInfo> StockOrderHints
        {
            get { return stockOrderHints; }
            set { SetProperty(ref stockOrderHints, value); }
        }

        /// <summary>
        /// Has no setter; rows are added to it by ShowCommandInfos and read by ChangeOthersPrice
        /// and GetNewCommandInfo.
        /// </summary>
        private ObservableCollection<StockModifyCommandInfo> selectedItems = new ObservableCollection<StockModifyCommandInfo>();

        public ObservableCollection<StockModifyCommandInfo> SelectedItems
        {
            get { return selectedItems; }
        }

        #region 属性

        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime commandBeginDate;
        public DateTime CommandBeginDate
        {
            get { return commandBeginDate; }
            set { SetProperty(ref commandBeginDate, value); }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime commandEndDate;
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set { SetProperty(ref commandEndDate, value); }
        }

        /// <summary>
        /// 控件输入类型
        /// </summary>
        private InputMode timeInputMode;
        /// <summary>
        /// The constructor picks DateTimePicker under ConfigDataCenter.IsPBSystem and DatePicker
        /// otherwise.
        /// </summary>
        public InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { SetProperty(ref timeInputMode, value); }
        }
        #endregion

        public bool IsShowNewPrice
        {
            get { return _IsShowNewPrice; }
            set { SetProperty(ref _IsShowNewPrice, value); }
        }
        /// <summary>
        /// Starts true and is turned off by ShowCommandInfos for ClientType.kQKXY.
        /// </summary>
        private bool _IsShowNewPrice = true;

        public DlgBondCommandModifyConfirmViewModel()
        {
            IsLinkPrice = true;
            IsAllLinkPrice = false;
            if (ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode = InputMode.DatePicker;
            }
        }

        public DelegateCommand ConfirmCommand
        {
            get
            {
                return new DelegateCommand(DoConfirm);
            }
        }
        /// <summary>
        /// Every row in StockOrderHints, not only SelectedItems, gets the same new begin and end
        /// values.
        /// </summary>
        private void DoConfirm()
        {
            foreach (StockModifyCommandInfo item in this.StockOrderHints)
            {
                StockCommandInfo item_ = item as StockCommandInfo;

                string date = CommandBeginDate.ToString("yyyyMMdd");
                // Times become integers without leading zeros, so 09:30:00 gives "093000" and then
                // 93000.
                string time = CommandBeginDate.ToString("HHmmss");

                item_.NewBeginDate = int.Parse(date);
                item_.NewBeginTime = int.Parse(time);

                date = CommandEndDate.ToString("yyyyMMdd");
                time = CommandEndDate.ToString("HHmmss");
                // Under the PB system the end date is the operator's InitDate rather than the
                // picked date, while the end time still comes from the picker.
                item_.NewEndDate = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(date);
                item_.NewEndTime = int.Parse(time);
            }
            Close(true);
        }

        public List<StockModifyCommandInfo> GetNewCommandInfo()
        {
            return SelectedItems.ToList();
        }

        /// <summary>
        /// 节假日
        /// </summary>
        private ObservableCollection<DateTime> blackoutDates;
        public ObservableCollection<DateTime> BlackoutDates
        {
            // A null field yields a fresh empty collection each time, and it is not stored.
            get { return blackoutDates ?? new ObservableCollection<DateTime>(); }
            set { SetProperty(ref blackoutDates, value); }
        }

        private static readonly object orderLock = new object();
        public void ShowCommandInfos(List<StockModifyCommandInfo> commandInfos, int Total, ClientType clienttype = ClientType.kQKXYBond)
        {
            //如果开始日期、时间为0，则使用指令日期、时间
            foreach (var item in commandInfos)
            {
                // These assignments change the caller's objects, because the loop works on the
                // same references.
                if (item.Command_begin_date == 0)
                {
                    item.Command_begin_date = item.Command_date;
                }
                if (item.Command_begin_time == 0)
                {
                    item.Command_begin_time = item.Command_time;
                }
            }
            lock (orderLock)
            {
                StockOrderHints.Clear();
                StockOrderHints = new ObservableCollection<StockModifyCommandInfo>(commandInfos.OrderBy(p => p.Batch_no));
            }
            if (clienttype == ClientType.kQKXY)
            {
                this.IsShowNewPrice = false;
            }


            // Begin values start above any real date or time and end values start at zero, so the
            // first row's values win the first Min and Max.
            int beginDate = 30000101;
            int endDate = 0;
            int beginTime = 235959;
            int endTime = 0;
            exchnoList = new List<int>();
            List<DateTime> nodata = new List<DateTime>();
            // The earliest date and the earliest time are taken independently. A row on an earlier
            // date at 10:00:00 and a row on a later date at 09:30:00 give the earlier date with
            // 09:30:00.
            foreach (var item in StockOrderHints)
            {
                StockCommandInfo o = item as StockCommandInfo;
                // Non-trade dates are fetched once per distinct Exchange_no.
                if (!exchnoList.Contains(o.Exchange_no))
                {
                    exchnoList.Add(o.Exchange_no);
                    nodata.AddRange(ConfigCenter.Instance.GetNoTradeDateInfos(o.Exchange_no));
                }
                beginDate = Math.Min(beginDate, o.Command_begin_date);
                beginTime = Math.Min(beginTime, o.Command_begin_time);
                endDate = Math.Max(endDate, o.Command_end_date);
                endTime = Math.Max(endTime, o.Command_end_time);
                selectedItems.Add(item);
            }
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            // A zero left after Min means some row still had zero. With an empty list the end date
            // falls back to InitDate and the begin date stays at the year 3000 start value.
            if (beginDate == 0)
            {
                beginDate = operatorInfo.InitDate;
            }
            if (endDate == 0)
            {
                endDate = operatorInfo.InitDate;
            }
            if (beginTime == 0)
            {
                // Fallback times are 09:00:00 (90000) and 15:00:00 (150000).
                beginTime = 90000;
            }
            if (endTime == 0)
            {
                endTime = 150000;
            }

            BlackoutDates = new ObservableCollection<DateTime>(nodata);
            // Splits the yyyyMMdd and HHmmss integers by /10000, %10000/100 and %100, so 93000
            // gives hour 9, minute 30 and second 0. It writes the backing fields directly, so
            // SetProperty raises no change notification for these two here.
            commandBeginDate = new DateTime(beginDate / 10000, beginDate % 10000 / 100, beginDate % 10000 % 100,
                beginTime / 10000, beginTime % 10000 / 100, beginTime % 10000 % 100);
            commandEndDate = new DateTime(endDate / 10000, endDate % 10000 / 100, endDate % 10000 % 100,
                endTime / 10000, endTime % 10000 / 100, endTime % 10000 % 100);

        }

        /// <summary>
        /// Distinct exchange numbers from the last ShowCommandInfos call, rebuilt on each call.
        /// </summary>
        private List<int> exchnoList;
        //价格修改
        public void ChangeOthersPrice(StockModifyCommandInfo newprice)
        {
            // Changes to rows outside SelectedItems are not propagated.
            if (!SelectedItems.Contains(newprice))
            {
                return;
            }
            else if (IsAllLinkPrice)  // 全部关联修改
            {
                // This branch also assigns to newprice itself, because it is one of the selected
                // rows.
                foreach (StockModifyCommandInfo item in SelectedItems)
                {
                    StockModifyCommandInfo o = item as StockModifyCommandInfo;
                    // IsChangeOthers is cleared on each target while its price is assigned and set
                    // back to true afterwards.
                    o.IsChangeOthers = false;
                    o.NewLimitPrice = newprice.NewLimitPrice;
                    o.IsChangeOthers = true;
                }
            }
            else if (IsLinkPrice)  // 按代码批量修改
            {
                foreach (StockModifyCommandInfo item in SelectedItems)
                {
                    // Only other selected rows with the same Command_dir and StockCode are
                    // updated.
                    if ((item != newprice) && (item.Command_dir == newprice.Command_dir) && (item.StockCode == newprice.StockCode))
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
