/*
 * Loads every command of one basket batch into an editable list, derives a time window for the
 * dialog, and sends a modify request for each listed command with the edited price and quantity.
 * Setting CommandSumInfo triggers the reload, and a configuration flag chooses both the picker
 * mode and where the request dates come from. DoModify counts outstanding replies in a static
 * counter that each reply callback decrements. A thread-pool poller signals an event when the
 * counter reaches zero, and the awaiting command gives up after 10 seconds. Errors and the success
 * count are then alerted, and the dialog closes only if nothing failed.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using LDsdkDefineEx;
using Telerik.Windows.Controls;
using InputMode = Telerik.Windows.Controls.InputMode;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class BasketCommandManagementModifyDlgViewModel : BasketDlgParamModel
    {
        /// <summary>
        /// The lock is static, so all instances of this dialog serialize their reloads on one
        /// object.
        /// </summary>
        private static readonly object orderLock = new object();
        private ObservableCollection<StockCommandInfo> commandInfos = new ObservableCollection<StockCommandInfo>();
        private StockCommandSumInfo commandSumInfo = null;
        private StockCommandInfo commandInfo;
        private ICommand modifyCommand;
        private DateTime _CommandBeginDate;
        private DateTime _CommandEndDate;
        /// <summary>
        /// Backs TimeInputMode, which GetList sets from the system configuration on every reload.
        /// </summary>
        private InputMode timeInputMode;

        public BasketCommandManagementModifyDlgViewModel()
        {
        }

        public StockCommandSumInfo CommandSumInfo
        {
            get
            {
                return commandSumInfo;
            }
            set
            {
                this.SetProperty(ref this.commandSumInfo, value, "CommandSumInfo");
                // Every new batch summary rebuilds the list and recomputes the window straight
                // away.
                this.GetList(value);
            }
        }

        private void GetList(StockCommandSumInfo stockCommandSumInfo)
        {
            lock (orderLock)
            {
                int OperatorID = stockCommandSumInfo.OperatorID;
                long SendBatch_no = stockCommandSumInfo.Batch_no;
                var SourceDatasets = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo(OperatorID, (int)SendBatch_no);
                this.CommandInfos.Clear();
                foreach (var item in SourceDatasets)
                {
                    var orderInfo = new StockCommandInfo(item);
                    // The editable values are seeded from the current price and quantity, so rows
                    // the user leaves untouched are resent with their original values.
                    orderInfo.ModifyLimit_price = orderInfo.Limit_price;
                    orderInfo.ModifyCommand_qty = orderInfo.Command_qty;
                    this.CommandInfos.Add(orderInfo);
                }
            }
            // The earliest begin and the latest end over all rows form one window, and a result of
            // zero is treated as unset and replaced below.
            int date = CommandInfos.Min(o => o.Command_begin_date);
            int enddate = CommandInfos.Max(o => o.Command_end_date);
            int time = CommandInfos.Min(o => o.Command_begin_time);
            int endtime = CommandInfos.Max(o => o.Command_end_time);
            if (date == 0)
            {
                date = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
            }
            if (time == 0)
            {
                time = int.Parse(DateTime.Now.ToString("HHmmss"));
            }
            if (enddate == 0)
            {
                enddate = int.Parse(DateTime.Now.AddDays(1).ToString("yyyyMMdd"));
            }
            if (endtime == 0)
            {
                // An unset end time becomes 150000, which parses as 15:00:00.
                endtime = 150000;
            }
            // In PB mode both date and time are editable; otherwise the picker offers only the
            // date.
            if (ConfigDataCenter.IsPBSystem)
            {
                this.TimeInputMode = InputMode.DateTimePicker;
            }
            else
            {
                this.TimeInputMode = InputMode.DatePicker;
            }
            // Padding to six digits keeps morning times valid: 91500 becomes "091500", which
            // parses as 9:15:00.
            this.CommandBeginDate = DateTime.ParseExact(date.ToString() + time.ToString("D6"), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
            CommandEndDate = DateTime.ParseExact(enddate.ToString() + endtime.ToString("D6"), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
            // A reversed window is repaired by moving the end to one day after the begin.
            if (CommandBeginDate > CommandEndDate)
            {
                CommandEndDate = CommandBeginDate.AddDays(1);
            }
        }

        public ObservableCollection<StockCommandInfo> CommandInfos
        {
            get { return this.commandInfos; }
            set { this.SetProperty(ref this.commandInfos, value, "CommandInfos"); }
        }

        public StockCommandInfo ComandInfo
        {
            get { return this.commandInfo; }
            set { this.SetProperty(ref this.commandInfo, value, "ComandInfo"); }
        }

        public ICommand ModifyCommand
        {
            get
            {
                if (this.modifyCommand == null)
                    this.modifyCommand = new DelegateCommand(DoModify);
                return this.modifyCommand;
            }
        }

        public DateTime CommandBeginDate
        {
            get
            {
                return this._CommandBeginDate;
            }
            set
            {
                SetProperty(ref this._CommandBeginDate, value, "CommandBeginDate");
            }
        }

        public DateTime CommandEndDate
        {
            get
            {
                return this._CommandEndDate;
            }
            set
            {
                SetProperty(ref this._CommandEndDate, value, "CommandEndDate");
            }
        }

        public InputMode TimeInputMode
        {
            get
            {
                return this.timeInputMode;
            }
            set
            {
                SetProperty(ref this.timeInputMode, value, "TimeInputMode");
            }
        }

        /// <summary>
        /// This stays null until DoModify assigns a fresh event, which happens before any poller is
        /// started.
        /// </summary>
        private static AutoResetEvent autoEvent;
        private List<string> modifysuccess = new List<string>();
        private List<string> modifyerr = new List<string>();
        private static object _lock = new object();
        private static bool isWork = true;
        /// <summary>
        /// Static and shared across instances: the number of modify replies still expected in the
        /// current run.
        /// </summary>
        private static int record = 0;
        /// <summary>
        /// Polls every 10 ms until every reply has arrived, then signals the waiting caller; it
        /// stops early once its run is over or a newer run has started.
        /// </summary>
        private static void WorkMethod(object stateInfo)
        {
            while (isWork && ReferenceEquals(stateInfo, autoEvent))
            {
                // Rechecks the counter every 10 ms, and stops at once if isWork is cleared or
                // autoEvent is replaced.
                if (record <= 0)
                {
                    ((AutoResetEvent)stateInfo).Set();
                    break;
                }
                else
                    Thread.Sleep(10);
            }
        }
        private async void DoModify()
        {
            // A repeat click during a run is ignored.
            if (this.IsBusy)
            {
                return;
            }
            this.IsBusy = true;
            modifysuccess.Clear();
            modifyerr.Clear();
            // The counters and a fresh event are reset before sending, so values left over from an
            // earlier run cannot release the wait early.
            record = 0;
            isWork = true;
            autoEvent = new AutoResetEvent(false);
            foreach (var item in this.CommandInfos)
            {
                // Example: four rows with one failed send raise record to 4 and drop it to 3, and
                // three replies then reach 0.
                Interlocked.Increment(ref record);
                Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                var req = new WELVAVEX.Client.Contract.ReqFunctdsecuL_3_3DTO(operatorInfo.CommonDTO);
                req.CommonDTO.menu_no = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

                req.comm_id = item.Command_id;
                // Each request carries the row's direction together with the edited quantity and
                // price, not the stored ones.
                req.comm_dir = item.Command_dir;
                req.comm_qty = item.ModifyCommand_qty;
                req.comm_limit_price = item.ModifyLimit_price;
                // In PB mode both dates come from the operator's InitDate and only the times come
                // from the pickers; otherwise the picker dates are formatted as yyyyMMdd integers.
                req.comm_begin_date = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(this.CommandBeginDate.ToString("yyyyMMdd"));
                req.comm_begin_time = int.Parse(this.CommandBeginDate.ToString("HHmmss"));
                req.comm_end_date = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(this.CommandEndDate.ToString("yyyyMMdd"));
                req.comm_end_time = int.Parse(this.CommandEndDate.ToString("HHmmss"));
                // The amount is derived from the sent values: a price of 10.5 and a quantity of
                // 200 give 2100.
                req.comm_amt = req.comm_limit_price * (double)req.comm_qty;
                req.comm_remark_info = item.Comm_Remark_Info;
                // The command id is also attached as text in StrTag.
                req.StrTag = item.Command_id.ToString();
                string SendSeqNo;
                if (!operatorInfo.TradeLogic.AsyncSend(req, out SendSeqNo, Instance_OnModifyReceviedCallBack, 5000))
                {
                    // A failed send is removed from the count and recorded as an error, so the
                    // wait does not expect a reply for it.
                    Interlocked.Decrement(ref record);
                    lock (_lock)
                    {
                        modifyerr.Add("修改指令" + item.Command_id + "时发包失败");
                    }
                    continue;
                }
            }
            // The run's event is captured so that, after the await, the code can tell whether a
            // newer run has replaced autoEvent.
            var runEvent = autoEvent;
            ThreadPool.QueueUserWorkItem(new WaitCallback(WorkMethod), runEvent);
            // Waits off the UI thread for at most 10 seconds, then reports whatever replies have
            // arrived.
            await Task.Run(() => runEvent.WaitOne(10000));
            // isWork is cleared only while this run is still current, so a newer run's poller
            // keeps going.
            if (ReferenceEquals(runEvent, autoEvent))
            {
                isWork = false;
            }
            this.IsBusy = false;
            // Any error blocks the close, so the dialog stays open for another attempt.
            if (modifyerr.Count > 0)
            {
                string msg = "错误信息为:\n\r";
                foreach (var item in modifyerr)
                {
                    msg += item + "\n\r";
                }
                Alert(msg);
            }
            if (modifysuccess.Count > 0)
            {
                var msg = string.Format("成功修改了 {0} 条信息", modifysuccess.Count);
                Alert(msg);
            }
            if (modifyerr.Count == 0)
            {
                this.Close(true);
            }
        }

        private void Instance_OnModifyReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself from the request's callback event first.
            req.OnReceviedCallBack -= Instance_OnModifyReceviedCallBack;
            lock (_lock)
            {
                if (req.IsSuccess == true)
                {
                    // Only the count of entries is used later.
                    modifysuccess.Add(req.IsSuccess.ToString());
                }
                else
                {
                    modifyerr.Add("修改时发生错误" + req.ErrorCode + " " + req.ErrorInfo);
                }
            }
            // The decrement follows the stored outcome, so when the poller reads zero, every reply
            // outcome is already in the lists.
            Interlocked.Decrement(ref record);
        }
    }
}
