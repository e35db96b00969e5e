/*
 * Backs a dialog that edits the price, quantity and shared time window of a batch of futures and
 * spot commands, then sends one modify request per command and shows each result. The constructor
 * copies the two input lists, finds the widest begin/end window across all commands, and gives
 * every item a price-change handler for its own list. ChangeFutuPrice and ChangeSpotPrice spread
 * an edited price to other items in that list, depending on IsAllLinkPrice and IsLinkPrice.
 * ConfirmCommand works in two steps: the first call switches the dialog to feedback mode and sends
 * the requests, and the second call closes the window. Each reply is matched back to its command
 * through StrTag, which holds the command id, and updates SuccessCount or FailCount.
 */
#region using

using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using InputMode = Telerik.Windows.Controls.InputMode;
using WELVAVEX.Client.Contract;


#endregion using



namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotCommandModifyDlgViewModel : LDWindowViewModel
    {
        #region 绑定属性

        private string _HeaderText = "指令修改";

        public string HeaderText
        {
            get
            {
                return this._HeaderText;
            }

            set
            {
                SetProperty(ref this._HeaderText, value, "HeaderText");
            }
        }


        /// <summary>
        /// Starts collapsed and becomes visible only when DoConfirm switches the dialog into
        /// feedback mode.
        /// </summary>
        private Visibility _IsOrdered = Visibility.Collapsed;

        public Visibility IsOrdered
        {
            get
            {
                return this._IsOrdered;
            }

            set
            {
                SetProperty(ref this._IsOrdered, value, "IsOrdered");
            }
        }


        /// <summary>
        /// Not initialised, so it starts at Visibility.Visible (enum value 0): the edit view shows
        /// until DoConfirm collapses it.
        /// </summary>
        private Visibility _IsNotOrdered;

        public Visibility IsNotOrdered
        {
            get
            {
                return this._IsNotOrdered;
            }

            set
            {
                SetProperty(ref this._IsNotOrdered, value, "IsNotOrdered");
            }
        }

        /// <summary>
        /// Set to true in DoConfirm at the same moment as the visibility flip, and never set back
        /// to false here.
        /// </summary>
        private bool _HaveOrdered = false;

        public bool HaveOrdered
        {
            get
            {
                return this._HaveOrdered;
            }

            set
            {
                SetProperty(ref this._HaveOrdered, value, "HaveOrdered");
            }
        }

        /// <summary>
        /// Sum of both input list sizes, set only in the constructor: 3 futures and 2 spot commands
        /// give 5. SuccessCount and FailCount grow as sends fail and replies arrive.
        /// </summary>
        private int _TotalCount;

        public int TotalCount
        {
            get
            {
                return this._TotalCount;
            }

            set
            {
                SetProperty(ref this._TotalCount, value, "TotalCount");
            }
        }

        private int _FailCount;

        public int FailCount
        {
            get
            {
                return this._FailCount;
            }

            set
            {
                SetProperty(ref this._FailCount, value, "FailCount");
            }
        }

        private int _SuccessCount;

        public int SuccessCount
        {
            get
            {
                return this._SuccessCount;
            }

            set
            {
                SetProperty(ref this._SuccessCount, value, "SuccessCount");
            }
        }


        /// <summary>
        /// Starts as an empty collection so the constructor loops and DoConfirm's Count checks work
        /// when the futures input list is empty; it is replaced only when that list has items.
        /// </summary>
        private ObservableCollection<FutuSpotCommandModifyModel> _FutuCommandList = new ObservableCollection<FutuSpotCommandModifyModel>();

        public ObservableCollection<FutuSpotCommandModifyModel> FutuCommandList
        {
            get
            {
                return this._FutuCommandList;
            }

            set
            {
                SetProperty(ref this._FutuCommandList, value, "FutuCommandList");
            }
        }

        private ObservableCollection<FutuSpotCommandModifyModel> _SpotCommandList = new ObservableCollection<FutuSpotCommandModifyModel>();

        public ObservableCollection<FutuSpotCommandModifyModel> SpotCommandList
        {
            get
            {
                return this._SpotCommandList;
            }

            set
            {
                SetProperty(ref this._SpotCommandList, value, "SpotCommandList");
            }
        }



        /// <summary>
        /// When set and IsAllLinkPrice is not, a price edit is copied to the other items in the
        /// same list that share its direction and stock code.
        /// </summary>
        private bool isLinkPrice;

        public bool IsLinkPrice
        {
            get
            {
                return this.isLinkPrice;
            }

            set
            {
                SetProperty(ref this.isLinkPrice, value, "IsLinkPrice");
            }
        }


        /// <summary>
        /// Checked before IsLinkPrice, so when set it wins: every item in the edited item's list
        /// takes the new price, whatever its stock or direction.
        /// </summary>
        private bool _isAllLinkPrice;

        public bool IsAllLinkPrice
        {
            get
            {
                return this._isAllLinkPrice;
            }

            set
            {
                SetProperty(ref this._isAllLinkPrice, value, "IsAllLinkPrice");
            }
        }

        private DateTime commandBeginDate;

        public DateTime CommandBeginDate
        {
            get
            {
                return commandBeginDate;
            }
            set
            {
                SetProperty(ref commandBeginDate, value, "CommandBeginDate");
            }
        }


        private DateTime commandEndDate;

        public DateTime CommandEndDate
        {
            get
            {
                return commandEndDate;
            }
            set
            {
                SetProperty(ref commandEndDate, value, "CommandEndDate");
            }
        }

        /// <summary>
        /// Chosen in the constructor: a date-and-time picker on the PB system, a date-only picker
        /// otherwise.
        /// </summary>
        private InputMode timeInputMode;

        public InputMode TimeInputMode
        {
            get
            {
                return timeInputMode;
            }
            set
            {
                SetProperty(ref timeInputMode, value, "TimeInputMode");
            }
        }

        private string _ConfirmButtonText = "修改";

        public string ConfirmButtonText
        {
            get
            {
                return this._ConfirmButtonText;
            }

            set
            {
                SetProperty(ref this._ConfirmButtonText, value, "ConfirmButtonText");
            }
        }
        #endregion

        /// <summary>
        /// Both lists must be non-null, because Count is read on each; either one may be empty. The
        /// items are copied into new observable collections, so adding to or removing from the
        /// caller's lists later does not affect the dialog.
        /// </summary>
        public FutuSpotCommandModifyDlgViewModel(List<WELVAVEX.Client.FuturesSpot.FutuSpotCommandModifyModel> futuCommands, List<WELVAVEX.Client.FuturesSpot.FutuSpotCommandModifyModel> spotCommands)
        {
            if (futuCommands.Count > 0)
            {
                TotalCount += futuCommands.Count;
                FutuCommandList = new ObservableCollection<FutuSpotCommandModifyModel>(futuCommands);
            }

            if (spotCommands.Count > 0)
            {
                TotalCount += spotCommands.Count;
                SpotCommandList = new ObservableCollection<FutuSpotCommandModifyModel>(spotCommands);
            }

            // Seeds sit outside any real yyyyMMdd value so the first command always replaces them:
            // 30000101 for the minimum begin date, 0 for the maximum end date.
            int minBeginDate = 30000101;
            int maxEndDate = 0;
            // Times are minimised and maximised apart from dates, so the begin time is the
            // earliest time of any command, not of the earliest-dated one. For example, 20240315
            // 100000 and 20240316 093000 give a begin of 20240315 093000.
            int minBegintime = 235959;
            int maxEndtime = 0;

            foreach (var item in FutuCommandList)
            {
                minBeginDate = Math.Min(minBeginDate, item.Command_begin_date);
                minBegintime = Math.Min(minBegintime, item.Command_begin_time);

                maxEndDate = Math.Max(maxEndDate, item.Command_end_date);
                maxEndtime = Math.Max(maxEndtime, item.Command_end_time);

                // Each futures item stores ChangeFutuPrice, and each spot item below stores
                // ChangeSpotPrice. Each handler receives the edited item, so an edit only ever
                // reaches items in that item's own list.
                item.ChangeAction = ChangeFutuPrice;
            }

            foreach (var item in SpotCommandList)
            {
                minBeginDate = Math.Min(minBeginDate, item.Command_begin_date);
                minBegintime = Math.Min(minBegintime, item.Command_begin_time);

                maxEndDate = Math.Max(maxEndDate, item.Command_end_date);
                maxEndtime = Math.Max(maxEndtime, item.Command_end_time);

                item.ChangeAction = ChangeSpotPrice;
            }

            // The operator info is used here only for the InitDate fallback on zero dates.
            var op = OperatorManager.Instance.GetOperatorInfo();

            // A stored zero date takes the operator's init date, and zero begin or end times
            // become 090000 and 150000; the begin check fires if some command holds a zero, the
            // end check if no command holds a nonzero end date.
            if (minBeginDate == 0)
            {
                minBeginDate = op.InitDate;
            }

            if (maxEndDate == 0)
            {
                maxEndDate = op.InitDate;
            }
            
            if(minBegintime == 0)
            {
                minBegintime = 90000;
            }

            if (maxEndtime == 0)
            {
                maxEndtime = 150000;
            }

            // Only the picker mode depends on the PB flag here; the window values computed below
            // are the same either way.
            if(ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode =InputMode.DatePicker;
            }


            // Splits packed integers into parts, e.g. 20240315 gives 2024, 3, 15 and 93000 gives
            // 9, 30, 0. If both lists are empty the end date takes the operator's init date.
            CommandBeginDate = new DateTime(minBeginDate / 10000, (minBeginDate % 10000) / 100, (minBeginDate % 10000) % 100,
                minBegintime / 10000, (minBegintime % 10000) / 100, (minBegintime % 10000) % 100);

            CommandEndDate = new DateTime(maxEndDate / 10000, (maxEndDate % 10000) / 100, (maxEndDate % 10000) % 100,
                 maxEndtime / 10000, (maxEndtime % 10000) / 100, (maxEndtime % 10000) % 100);
        }

        /// <summary>
        /// Items that are not in the futures list are ignored. IsChangeOthers is cleared for each
        /// write and then set to true, so every item touched ends with it true. Example: with only
        /// IsLinkPrice set, editing a buy on stock X to 10.5 sets the other buys on X to 10.5 and
        /// leaves sells on X and buys on Y unchanged.
        /// </summary>
        public void ChangeFutuPrice(FutuSpotCommandModifyModel newprice)
        {
            if (!FutuCommandList.Contains(newprice))
            {
                return;
            }

            // This loop includes the edited item itself, which just gets its own price again; the
            // IsLinkPrice branch skips it by reference.
            if (IsAllLinkPrice)
            {
                foreach (var item in FutuCommandList)
                {
                    item.IsChangeOthers = false;
                    item.NewCommand_price = newprice.NewCommand_price;
                    item.IsChangeOthers = true;
                }
            }
            else if (IsLinkPrice)
            {
                foreach (var item in FutuCommandList)
                {
                    if (item != newprice)
                    {
                        if (item.Command_dir == newprice.Command_dir && item.StockCode == newprice.StockCode)
                        {
                            item.IsChangeOthers = false;
                            item.NewCommand_price = newprice.NewCommand_price;
                            item.IsChangeOthers = true;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Same rules as ChangeFutuPrice, applied only to the spot list: a spot edit never changes
        /// a futures price, even with IsAllLinkPrice set.
        /// </summary>
        public void ChangeSpotPrice(FutuSpotCommandModifyModel newprice)
        {
            if (!SpotCommandList.Contains(newprice))
            {
                return;
            }

            if (IsAllLinkPrice)
            {
                foreach (var item in SpotCommandList)
                {
                    item.IsChangeOthers = false;
                    item.NewCommand_price = newprice.NewCommand_price;
                    item.IsChangeOthers = true;
                }
            }
            else if (IsLinkPrice)
            {

                foreach (var item in SpotCommandList)
                {
                    if (item != newprice)
                    {
                        if (item.Command_dir == newprice.Command_dir && item.StockCode == newprice.StockCode)
                        {
                            item.IsChangeOthers = false;
                            item.NewCommand_price = newprice.NewCommand_price;
                            item.IsChangeOthers = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Plain public field without change notification. False until the first confirm, and it
        /// decides whether DoConfirm sends requests or closes the window.
        /// </summary>
        public bool HaveConfirm=false;

        #region ConfirmCommand
        /// <summary>
        /// Created once, on the first read of ConfirmCommand, and reused after that.
        /// </summary>
        private ICommand _ConfirmCommand = null;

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

        /// <summary>
        /// On the first call it sets every message to the sending text before calling the send
        /// methods. Sends that fail at once then overwrite it with their error, and replies
        /// overwrite it later. Spot requests go out before futures requests. Any later call closes
        /// the window with a true result without sending again.
        /// </summary>
        private void DoConfirm()
        {
            if (!HaveConfirm)
            {
                HaveConfirm = true;
              
                HeaderText = "指令修改反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";

                if(SpotCommandList.Count>0)
                {
                    foreach (var item in SpotCommandList)
                    {
                        item.OrderMsg = "指令修改发送中。。。";
                    }

                    DoModifySpotCommand();
                }

                if(FutuCommandList.Count>0)
                {
                    foreach (var item in FutuCommandList)
                    {
                        item.OrderMsg = "指令修改发送中。。。";
                    }

                    DoModifyFutuCommand();
                }

             
            }
            else
            {
                this.Close(true);
            }
        }

        #endregion

        /// <summary>
        /// The window is computed once and shared by every futures request. Dates are formatted as
        /// yyyyMMdd and HHmmss and parsed back to packed ints, e.g. 2024-03-15 09:30:00 gives
        /// 20240315 and 93000, since int.Parse drops the leading zero. The beginDate variable is
        /// then reused to hold the end date string.
        /// </summary>
        private void DoModifyFutuCommand()
        {
            var op = OperatorManager.Instance.GetOperatorInfo();

            string beginDate= CommandBeginDate.ToString ("yyyyMMdd");
            string beginTime = CommandBeginDate.ToString("HHmmss");

            int beginDateint = int.Parse(beginDate);
            int beginTimeint = int.Parse(beginTime);

            beginDate = CommandEndDate.ToString("yyyyMMdd") ;
            string endTime = CommandEndDate.ToString("HHmmss");

            //盘后欧系统以当天为日期
            int endDateInt = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(beginDate);
            
            int endTimeint = int.Parse(endTime);
            foreach (var item in FutuCommandList)
            {

                //期货指令修改
                ReqFunctdfutuL_3_3DTO req = new ReqFunctdfutuL_3_3DTO(op.CommonDTO);
                // The menu number is looked up from the function code already set on the request's
                // CommonDTO.
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

                // The futures request carries id, new price, new quantity and the window; unlike
                // the spot request, it sets no direction.
                req.comm_id = item.Command_Id;
                req.comm_limit_price = item.NewCommand_price;
                req.comm_qty = item.NewCommand_qty;

                req.comm_begin_date = beginDateint;
                req.comm_begin_time = beginTimeint;
                req.comm_end_date = endDateInt;
                req.comm_end_time = endTimeint;

                // The callback finds the command again through this tag, by comparing it with each
                // item's Command_Id converted to a string.
                req.StrTag = item.Command_Id.ToString();
                string error = "";
                // A false return records the error text on the item and counts one failure;
                // success is counted only in the callback.
                if (!op.TradeLogic.AsyncSend(req, out error, req_OnFutuOrderReceviedCallBack, 5000))
                {
                    item.OrderMsg = error;
                    FailCount++;
                }
            }
        }

        /// <summary>
        /// The handler first removes itself from the request's callback event. It then takes the
        /// first futures item whose id string equals StrTag. The success or failure counter changes
        /// even when no item matches; only the item's flag and message depend on the match.
        /// </summary>
        private void req_OnFutuOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnFutuOrderReceviedCallBack;

            var item = FutuCommandList.FirstOrDefault(o => o.Command_Id.ToString() == req.StrTag);

            if (req.IsSuccess)
            {
                if (item!=null)
                {
                    item.ReturnFlag = req.IsSuccess;
                    item.OrderMsg = "指令修改成功";
                }
                this.SuccessCount++;
            }
            else
            {
                if (item!=null)
                {
                    item.ReturnFlag = req.IsSuccess;
                    item.OrderMsg = req.ErrorInfo;
                }
                this.FailCount++;
            }
        }

        /// <summary>
        /// Mirrors DoModifyFutuCommand for the spot list, with the same shared window and the same
        /// PB date rule. It also copies each command's direction into the request.
        /// </summary>
        private void DoModifySpotCommand()
        {
            var op = OperatorManager.Instance.GetOperatorInfo();

            string beginDate = CommandBeginDate.ToString("yyyyMMdd");
            string beginTime = CommandBeginDate.ToString("HHmmss");

            int beginDateint = int.Parse(beginDate);
            int beginTimeint = int.Parse(beginTime);

            beginDate = CommandEndDate.ToString("yyyyMMdd");
            string endTime = CommandEndDate.ToString("HHmmss");

            //盘后欧系统以当天为日期
            int endDateInt = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(beginDate);
            
            int endTimeint = int.Parse(endTime);
            foreach (var item in SpotCommandList)
            {

                //现货指令修改
                ReqFunctdsecuL_3_3DTO req = new ReqFunctdsecuL_3_3DTO(op.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

                req.comm_id = item.Command_Id;
                req.comm_dir = item.Command_dir;
                req.comm_limit_price = item.NewCommand_price;
                req.comm_qty = item.NewCommand_qty;

                req.comm_begin_date = beginDateint;
                req.comm_begin_time = beginTimeint;
                req.comm_end_date = endDateInt;
                req.comm_end_time = endTimeint;

                // Same tagging as for futures; replies are looked up in SpotCommandList only.
                req.StrTag = item.Command_Id.ToString();
                string error = "";
                if (!op.TradeLogic.AsyncSend(req, out error, req_OnSpotOrderReceviedCallBack, 5000))
                {
                    item.OrderMsg = error;
                    FailCount++;
                }
            }
        }

        /// <summary>
        /// Same matching and counting as the futures callback, but against SpotCommandList. Because
        /// StrTag is only the command id, a spot reply could only be confused with a futures
        /// command if each handler searched the other list, which it does not.
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;

            var item = SpotCommandList.FirstOrDefault(o => o.Command_Id.ToString() == req.StrTag);

            if (req.IsSuccess)
            {
                if (item != null)
                {
                    item.ReturnFlag = req.IsSuccess;
                    item.OrderMsg = "指令修改成功";
                }
                this.SuccessCount++;
            }
            else
            {
                if (item != null)
                {
                    item.ReturnFlag = req.IsSuccess;
                    item.OrderMsg = req.ErrorInfo;
                }
                this.FailCount++;
            }
        }
    }
}
