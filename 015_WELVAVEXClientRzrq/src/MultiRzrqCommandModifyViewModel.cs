/*
 * Runs a window for modifying a batch of existing commands. ShowOrderInfoRsps loads the rows,
 * works out one begin/end date-time range covering all of them, and hooks each row's ChangeAction
 * to ChangeSpotPrice so that a price edit can spread to other rows. The first ConfirmCommand
 * execution switches into feedback mode and DoModifyCommand sends one ReqFunctdsecuL_3_3DTO per
 * row, carrying that row's new price and quantity and the shared range; the second execution
 * closes the window. Replies go through req_OnOrderReceviedCallBack, which matches rows by
 * Command_Id and updates their messages and the SuccessCount and FailCount counters.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using InputMode = Telerik.Windows.Controls.InputMode;

namespace WELVAVEX.Client.Rzrq
{
    public class MultiRzrqCommandModifyViewModel : LDWindowViewModel
    {
        #region 属性字段

        /// <summary>
        /// A plain field with no change notification. False means the edits have not been sent yet;
        /// true means the next confirm closes the window.
        /// </summary>
        public bool HaveConfirm = false;

        private string _HeaderText = "指令修改";
        /// <summary>
        /// 
        /// </summary>
        public string HeaderText
        {
            get
            {
                return _HeaderText;
            }
            set
            {
                SetProperty(ref this._HeaderText, value);
            }
        }
        private Visibility _IsOrdered = Visibility.Collapsed;
        /// <summary>
        /// 
        /// </summary>
        public Visibility IsOrdered
        {
            get
            {
                return _IsOrdered;
            }
            set
            {
                SetProperty(ref this._IsOrdered, value);
            }
        }

        /// <summary>
        /// Has no initializer, so it starts as Visible, the zero value of Visibility, until
        /// DoConfirm collapses it.
        /// </summary>
        private Visibility _IsNotOrdered;
        /// <summary>
        /// 
        /// </summary>
        public Visibility IsNotOrdered
        {
            get
            {
                return _IsNotOrdered;
            }
            set
            {
                SetProperty(ref this._IsNotOrdered, value);
            }
        }

        private bool _HaveOrdered;
        /// <summary>
        /// 
        /// </summary>
        public bool HaveOrdered
        {
            get
            {
                return _HaveOrdered;
            }
            set
            {
                SetProperty(ref this._HaveOrdered, value);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        private int _TotalCount = 0;
        /// <summary>
        /// ShowOrderInfoRsps adds to this value rather than assigning it, so calling it twice sums
        /// the two batch sizes.
        /// </summary>
        public int TotalCount
        {
            get
            {
                return _TotalCount;
            }
            set
            {
                SetProperty(ref this._TotalCount, value);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        private int _FailCount = 0;
        /// <summary>
        /// Counts both immediate AsyncSend refusals and failed replies.
        /// </summary>
        public int FailCount
        {
            get
            {
                return _FailCount;
            }
            set
            {
                SetProperty(ref this._FailCount, value);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        private int _SuccessCount = 0;
        public int SuccessCount
        {
            get
            {
                return _SuccessCount;
            }
            set
            {
                SetProperty(ref this._SuccessCount, value);
            }
        }

        private ObservableCollection<MultiRzrqCommandModel> _CommandList = new ObservableCollection<MultiRzrqCommandModel>();
        /// <summary>
        /// ShowOrderInfoRsps replaces this collection; ChangeSpotPrice only acts on rows it
        /// contains, and replies are matched against it by Command_Id.
        /// </summary>
        public ObservableCollection<MultiRzrqCommandModel> CommandList
        {
            get
            {
                return _CommandList;
            }
            set
            {
                SetProperty(ref this._CommandList, value);
            }
        }


        private bool isLinkPrice;
        /// <summary>
        /// Used by ChangeSpotPrice only while IsAllLinkPrice is off. An edited price is then copied
        /// to the other rows with the same direction and stock code.
        /// </summary>
        public bool IsLinkPrice
        {
            get
            {
                return isLinkPrice;
            }
            set
            {
                SetProperty(ref this.isLinkPrice, value);
            }
        }

        private bool _isAllLinkPrice;
        /// <summary>
        /// Takes precedence over IsLinkPrice: an edited price is copied to every row, regardless of
        /// direction or stock.
        /// </summary>
        public bool IsAllLinkPrice
        {
            get
            {
                return _isAllLinkPrice;
            }
            set
            {
                SetProperty(ref this._isAllLinkPrice, value);
            }
        }

        private DateTime commandBeginDate;
        /// <summary>
        /// 委托开始日期
        /// </summary>
        public DateTime CommandBeginDate
        {
            get { return commandBeginDate; }
            set { SetProperty(ref this.commandBeginDate, value, "CommandBeginDate"); }
        }

        private DateTime commandEndDate;
        /// <summary>
        /// 委托结束日期
        /// </summary>
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set { SetProperty(ref this.commandEndDate, value, "CommandEndDate"); }
        }

        /// <summary>
        /// 时间输入模式，PB环境为日期时间模式，其他环境为日期模式
        /// </summary>

        private InputMode timeInputMode;
        public InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { SetProperty(ref this.timeInputMode, value, "TimeInputMode"); }
        }

        private string _ConfirmButtonText = "修改";

        public string ConfirmButtonText
        {
            get
            {
                return _ConfirmButtonText;
            }
            set
            {
                SetProperty(ref this._ConfirmButtonText, value);
            }
        }
        #endregion 属性字段

        #region 构造方法 
        public MultiRzrqCommandModifyViewModel()
        {
            // The input mode is fixed once here from the system flag and does not change if that
            // flag changes later.
            if (ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode = InputMode.DatePicker;
            }

        }

        /// <summary>
        /// 显示委托信息
        /// </summary>
        /// <param name="Commands"></param>
        public void ShowOrderInfoRsps(List<MultiRzrqCommandModel> Commands)
        {
            // An empty list leaves the previous CommandList and TotalCount in place, and the range
            // below is then computed from those previous rows.
            if (Commands.Count > 0)
            {
                TotalCount += Commands.Count;
                CommandList = new ObservableCollection<MultiRzrqCommandModel>(Commands);
            }
            // The sentinels sit outside any real yyyyMMdd or HHmmss value, so the first row
            // replaces them. If CommandList is empty they survive: the begin becomes 3000-01-01
            // 23:59:59, and the end date stays at 1000-01-01 while the zero end time falls back to
            // 15:00:00.
            int minBeginDate = 30000101;
            int maxEndDate = 10000101;
            int minBeginTime = 235959;
            int maxEndTime = 000000;

            foreach (var item in CommandList)
            {
                // Dates and times are reduced separately. The begin time is therefore the smallest
                // time among all rows, not necessarily the time of the row with the earliest date.
                minBeginDate = Math.Min(minBeginDate, item.Command_begin_date);
                minBeginTime = Math.Min(minBeginTime, item.Command_begin_time);
                maxEndDate = Math.Max(maxEndDate, item.Command_end_date);
                maxEndTime = Math.Max(maxEndTime, item.Command_end_time);
                // Every row gets the same callback, so a price edit on any row reaches
                // ChangeSpotPrice.
                item.ChangeAction = ChangeSpotPrice;
            }

            Operator queryOperator = OperatorManager.Instance.GetOperatorInfo();

            // Because this is a minimum, a single row with date 0 pulls the result to 0, and the
            // operator's InitDate is used instead.
            if (minBeginDate == 0)
            {
                minBeginDate = queryOperator.InitDate;
            }
            if (maxEndDate == 0)
            {
                maxEndDate = queryOperator.InitDate;
            }

            // A zero time falls back to 90000, which is 09:00:00; a zero end time falls back to
            // 150000, which is 15:00:00.
            if (minBeginTime == 0)
            {
                minBeginTime = 90000;
            }
            if (maxEndTime == 0)
            {
                maxEndTime = 150000;
            }
            // Each integer is split by division: 93000 gives 93000/10000 = 9 hours,
            // (93000%10000)/100 = 30 minutes and 0 seconds. A date is split the same way into
            // year, month and day. A value that does not form a valid date or time makes the
            // DateTime constructor throw ArgumentOutOfRangeException.
            this.CommandBeginDate = new DateTime(minBeginDate / 10000, (minBeginDate % 10000) / 100, (minBeginDate % 10000) % 100,
                 minBeginTime / 10000, (minBeginTime % 10000) / 100, (minBeginTime % 10000) % 100);
            this.CommandEndDate = new DateTime(maxEndDate / 10000, (maxEndDate % 10000) / 100, (maxEndDate % 10000) % 100,
                 maxEndTime / 10000, (maxEndTime % 10000) / 100, (maxEndTime % 10000) % 100);
        }

        /// <summary>
        /// Copies the edited row's NewCommand_price to other rows according to the two link flags.
        /// If neither flag is set, or the row is not in CommandList, nothing changes.
        /// </summary>
        public void ChangeSpotPrice(MultiRzrqCommandModel newprice)
        {
            if (!CommandList.Contains(newprice))
            {
                return;
            }

            if (IsAllLinkPrice)
            {
                foreach (MultiRzrqCommandModel item in CommandList)
                {
                    // IsChangeOthers is turned off for the duration of the assignment and turned
                    // back on afterwards, so every row touched here ends with it set to true. This
                    // loop includes the edited row itself.
                    item.IsChangeOthers = false;
                    item.NewCommand_price = newprice.NewCommand_price;
                    item.IsChangeOthers = true;
                }
            }
            else if (IsLinkPrice)
            {
                foreach (MultiRzrqCommandModel item in CommandList)
                {
                    // The edited row is skipped here, and only rows with the same direction and
                    // stock code are updated.
                    if (item != newprice && item.Command_dir == newprice.Command_dir && item.StockCode == newprice.StockCode)
                    {
                        item.IsChangeOthers = false;
                        item.NewCommand_price = newprice.NewCommand_price;
                        item.IsChangeOthers = true;
                    }
                }

            }
        }

        #endregion 构造方法 

        #region 交互逻辑
        private ICommand _ConfirmCommand;

        public ICommand ConfirmCommand
        {
            get
            {
                if (_ConfirmCommand == null)
                {
                    _ConfirmCommand = new DelegateCommand(DoConfirm);
                }
                return _ConfirmCommand;
            }
        }

        private void DoConfirm()
        {
            // First press: switch to feedback mode and send the modifications. Any later press
            // only closes the window.
            if (!HaveConfirm)
            {
                HaveConfirm = true;
                HeaderText = "指令修改反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";
                //显示交易中。。。
                foreach (MultiRzrqCommandModel rzrqCommand in CommandList)
                {
                    // Each row shows this pending text until its send error or its reply
                    // overwrites it.
                    rzrqCommand.OrderMsg = "指令修改发送中。。。";
                }
                DoModifyCommand();
            }
            else
            {
                this.Close(true);
            }
        }


        /// <summary>
        /// Converts the shared range to yyyyMMdd and HHmmss integers once, then sends one
        /// modification per row. All rows get identical begin and end values; only the id,
        /// direction, price and quantity vary per row.
        /// </summary>
        private void DoModifyCommand()
        {
            Operator queryOperator = OperatorManager.Instance.GetOperatorInfo();
            int cmd_Begin_date, cmd_Begin_time, cmd_End_date, cmd_End_time;
            string curDate = CommandBeginDate.ToString("yyyyMMdd");
            string curTime = CommandBeginDate.ToString("HHmmss");
            // Formatting and then parsing drops the leading zeros, so 09:30:00 becomes "093000"
            // and then 93000, the same shape ShowOrderInfoRsps reads back.
            cmd_Begin_date = int.Parse(curDate);
            cmd_Begin_time = int.Parse(curTime);
            curDate = CommandEndDate.ToString("yyyyMMdd");
            curTime = CommandEndDate.ToString("HHmmss");
            cmd_End_date = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(curDate);//pb传交易日期 1600/1700为指令结束日期  615为初始日期，即开始日期
            // The end time always comes from CommandEndDate, even on a PB system where the end
            // date is replaced.
            cmd_End_time = int.Parse(curTime);

            foreach (MultiRzrqCommandModel spotOrderInfo in CommandList)
            {

                ReqFunctdsecuL_3_3DTO req = new ReqFunctdsecuL_3_3DTO(queryOperator.CommonDTO);
                // The menu number is looked up from the function code already held by the
                // request's CommonDTO.
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                req.comm_id = spotOrderInfo.Command_Id;
                req.comm_dir = spotOrderInfo.Command_dir;
                // The request carries the edited values NewCommand_price and NewCommand_qty, not
                // the row's original price and quantity.
                req.comm_limit_price = spotOrderInfo.NewCommand_price;
                req.comm_qty = spotOrderInfo.NewCommand_qty;
                req.comm_begin_date = cmd_Begin_date;
                req.comm_begin_time = cmd_Begin_time;
                req.comm_end_date = cmd_End_date;
                req.comm_end_time = cmd_End_time;
                // Command_Id is used as the tag so the reply callback can find this row again.
                req.StrTag = spotOrderInfo.Command_Id.ToString();
                string errorMsg = string.Empty;
                // When AsyncSend returns false, its error text is shown on the row and the failure
                // is counted here.
                if (!queryOperator.TradeLogic.AsyncSend(req, ref errorMsg, req_OnOrderReceviedCallBack, 5000))
                {
                    spotOrderInfo.OrderMsg = errorMsg;
                    FailCount++;
                }
            }

        }



        /// <summary>
        /// Handles a modification reply by detaching itself from the request, finding the row by
        /// Command_Id and updating its ReturnFlag and message. SuccessCount or FailCount is
        /// incremented even when no row matches.
        /// </summary>
        private void req_OnOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnOrderReceviedCallBack;
            MultiRzrqCommandModel currentModel = CommandList.FirstOrDefault(o => o.Command_Id.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (currentModel != null)
                {
                    currentModel.ReturnFlag = req.IsSuccess;
                    currentModel.OrderMsg = "指令修改成功";
                }
                SuccessCount++;
            }
            else
            {
                if (currentModel != null)
                {
                    currentModel.ReturnFlag = req.IsSuccess;
                    currentModel.OrderMsg = req.ErrorInfo;
                }
                FailCount++;
            }
        }




        #endregion  交互逻辑
    }
}
