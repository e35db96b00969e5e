/*
 * Loads every command of one basket batch into a bindable list, derives one begin-to-end time
 * window for the dialog, and cancels each listed command on request. Setting
 * SelectedStockCommandSum triggers the reload and re-subscribes to data-center events, which then
 * update matching rows in place under a shared lock. DoModify sends one cancel request per row and
 * counts outstanding replies in a static counter that each reply callback decrements. A
 * thread-pool poller signals an event once that counter reaches zero, and the awaiting command
 * gives up after 20 seconds. The results are then shown as alerts, and the dialog closes only if
 * no error was recorded.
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

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class BasketCommandManagementCancelDlgViewModel : BasketDlgParamModel
    {
        /// <summary>
        /// The lock is static, so every instance of this dialog serializes its reloads and
        /// event-driven row updates on the same object.
        /// </summary>
        private static readonly object orderLock = new object();
        /// <summary>
        /// Rebuilt in place by GetList with Clear and Add rather than replaced, so views bound to
        /// this collection instance see the change through collection notifications.
        /// </summary>
        private ObservableCollection<StockCommandInfo> orderInfos = new ObservableCollection<StockCommandInfo>();
        private StockCommandSumInfo selectedStockCommandSum = null;
        private StockCommandInfo selectOrderInfo;
        private ICommand modifyCommand;
        private DateTime _CommandBeginDate;
        private DateTime _CommandEndDate;

        public BasketCommandManagementCancelDlgViewModel()
        {
        }

        public StockCommandSumInfo SelectedStockCommandSum
        {
            get
            {
                return selectedStockCommandSum;
            }
            set
            {
                this.SetProperty(ref this.selectedStockCommandSum, value, "SelectedStockCommandSum");
                // Reloads right after the notification, so the list and the time window always
                // follow the latest selected batch.
                this.GetList(value);
            }
        }

        private void GetList(StockCommandSumInfo stockCommandSumInfo)
        {
            // The handlers are detached first and attached again at the end, so repeated
            // selections leave one subscription of each and no event update runs against a
            // half-rebuilt list.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied -= InStockTradingDataCenter_OnStockCommandInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate -= InStockTradingDataCenter_OnStockCommandInfoUpdate;
            lock (orderLock)
            {
                int OperatorID = stockCommandSumInfo.OperatorID;
                long SendBatch_no = stockCommandSumInfo.Batch_no;
                // Batch_no is a long that is narrowed to int for this lookup.
                var SourceDatasets = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo(OperatorID, (int)SendBatch_no);
                this.OrderInfos.Clear();
                foreach (var item in SourceDatasets)
                {
                    var orderInfo = new StockCommandInfo(item);
                    this.OrderInfos.Add(orderInfo);
                }
            }
            // The earliest begin and the latest end across all rows give one window covering the
            // whole batch, and a result of zero is treated as unset and replaced below.
            int date = OrderInfos.Min(o => o.Command_begin_date);
            int enddate = OrderInfos.Max(o => o.Command_end_date);
            int time = OrderInfos.Min(o => o.Command_begin_time);
            int endtime = OrderInfos.Max(o => o.Command_end_time);
            if (date == 0)
            {
                // Unset fields fall back to the current date and time for the begin, and to
                // tomorrow at 150000 (15:00:00) for the end.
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
                endtime = 150000;
            }
            // The time is padded to six digits so that morning times parse: 93000 becomes "093000"
            // and, joined to the eight-digit date, yields 9:30:00 on that day.
            this.CommandBeginDate = DateTime.ParseExact(date.ToString() + time.ToString("D6"), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
            CommandEndDate = DateTime.ParseExact(enddate.ToString() + endtime.ToString("D6"), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
            // A reversed window, for example a begin that fell back to the current time while the
            // stored end is earlier, is repaired by moving the end to exactly one day after the
            // begin.
            if (CommandBeginDate > CommandEndDate)
            {
                CommandEndDate = CommandBeginDate.AddDays(1);
            }
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied += InStockTradingDataCenter_OnStockCommandInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate += InStockTradingDataCenter_OnStockCommandInfoUpdate;
        }

        /// <summary>
        /// A single pushed update is applied under orderLock, so it cannot interleave with a reload
        /// of the list.
        /// </summary>
        void InStockTradingDataCenter_OnStockCommandInfoUpdate(StockCommandInfoModel obj)
        {
            lock (orderLock)
            {
                this.UpdateOldOrderInfo(obj);
            }
        }

        /// <summary>
        /// A batch of received models is applied one by one under the same lock as single updates.
        /// </summary>
        void InStockTradingDataCenter_OnStockCommandInfoRecevied(List<StockCommandInfoModel> obj)
        {
            lock (orderLock)
            {
                foreach (var item in obj)
                {
                    this.UpdateOldOrderInfo(item);
                }
            }
        }

        /// <summary>
        /// Copies new values into the first row whose Command_id matches, ignores models for
        /// commands outside this batch, and logs any exception at debug level instead of letting it
        /// escape into the event source.
        /// </summary>
        private void UpdateOldOrderInfo(StockCommandInfoModel obj)
        {
            try
            {
                var oldOrderInfo = this.orderInfos.FirstOrDefault(p => p.Command_id == obj.Command_id);
                if (oldOrderInfo != null)
                    oldOrderInfo.Update(obj);
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Debug("篮子指令" + ex.Message);
            }
        }

        public ObservableCollection<StockCommandInfo> OrderInfos
        {
            get { return this.orderInfos; }
            set { this.SetProperty(ref this.orderInfos, value, "OrderInfos"); }
        }

        public StockCommandInfo SelectOrderInfo
        {
            get { return this.selectOrderInfo; }
            set { this.SetProperty(ref this.selectOrderInfo, value, "SelectOrderInfo"); }
        }

        public ICommand ModifyCommand
        {
            get
            {
                // Created lazily on first access and reused afterwards, so the view always binds
                // to the same command instance.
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

        /// <summary>
        /// These run-state fields are static and shared by every instance: record counts requests
        /// still awaiting a reply, while isWork and autoEvent let a poller tell whether its run is
        /// still current.
        /// </summary>
        private static AutoResetEvent autoEvent = new AutoResetEvent(false);
        /// <summary>
        /// Reply outcomes are collected per instance; reply callbacks add to these lists under
        /// _lock.
        /// </summary>
        private List<string> modifysuccess = new List<string>();
        private List<string> modifyerr = new List<string>();
        private static object _lock = new object();
        private static bool isWork = true;
        private static int record = 0;
        /// <summary>
        /// Polls every 100 ms until every reply has come back (record at or below zero), then
        /// signals the waiting caller and stops; it stops early once its run is over or a newer
        /// run has started.
        /// </summary>
        private static void WorkMethod(object stateInfo)
        {
            while (isWork && ReferenceEquals(stateInfo, autoEvent))
            {
                // VolatileRead makes the loop observe the decrements that reply callbacks make on
                // other threads.
                if (Thread.VolatileRead(ref record) <= 0)
                {
                    ((AutoResetEvent)stateInfo).Set();
                    break;
                }
                else
                {
                    Thread.Sleep(100);
                }
            }
        }
        private async void DoModify()
        {
            // A second click while a run is still active is ignored.
            if (this.IsBusy)
            {
                return;
            }
            this.IsBusy = true;
            modifysuccess.Clear();
            modifyerr.Clear();
            // The counters and a fresh event are set before sending, so leftover values from an
            // earlier run cannot release the wait early.
            record = 0;
            isWork = true;
            autoEvent = new AutoResetEvent(false);
            foreach (var item in this.OrderInfos)
            {
                // The counter is raised before each send so it equals the number of replies still
                // expected. Example: three rows where one send fails leave record at 2, and the
                // two replies then bring it to 0 and release the wait.
                Interlocked.Increment(ref record);
                Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                var req = new WELVAVEX.Client.Contract.ReqFunctdsecuL_3_2DTO(operatorInfo.CommonDTO);
                // The menu number is looked up from the request's own function code.
                req.CommonDTO.menu_no = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

                req.comm_id = item.Command_id;
                req.exch_no = item.Exchange_no;
                req.cancel_info = "篮子指令撤销";
                req.is_withdraw = 0;
                string SendSeqNo;
                // The reply goes to Instance_OnModifyReceviedCallBack, and 5000 is passed to
                // AsyncSend as its timeout; a failed send is recorded as an error and removed from
                // the count.
                if (!operatorInfo.TradeLogic.AsyncSend(req, out SendSeqNo, Instance_OnModifyReceviedCallBack, 5000))
                {
                    lock (_lock)
                    {
                        modifyerr.Add("撤销指令" + item.Command_id + "时发包失败");
                    }
                    Interlocked.Decrement(ref record);
                    continue;
                }
            }
            // The event of this run is captured so that after the await the code can tell whether
            // a newer run has replaced the static autoEvent.
            var runEvent = autoEvent;
            ThreadPool.QueueUserWorkItem(new WaitCallback(WorkMethod), runEvent);
            // Waits off the UI thread for up to 20 seconds, and after that the results are
            // reported even if replies are still outstanding.
            await Task.Run(() => runEvent.WaitOne(20000));
            // isWork is cleared only while this run is still current, so a finished run cannot
            // stop the poller of a newer one.
            if (ReferenceEquals(runEvent, autoEvent))
            {
                isWork = false;
            }
            this.IsBusy = false;
            // Errors are alerted first, then the success count. With an empty list the counter
            // stays 0, the poller signals at once, and the dialog closes without any alert.
            if (modifyerr.Count > 0)
            {
                string msg = "错误信息为:\n\r";
                lock (_lock)
                {
                    foreach (var item in modifyerr)
                    {
                        msg += item + "\n\r";
                    }
                }
                Alert(msg);
            }
            if (modifysuccess.Count > 0)
            {
                var msg = string.Format("成功撤销了 {0} 条信息", modifysuccess.Count);
                Alert(msg);
            }
            if (modifyerr.Count == 0)
            {
                // Closing happens only when no error was recorded, even if some cancels succeeded.
                this.Close(true);
            }
        }

        private void Instance_OnModifyReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself from the request's callback event before it records the
            // outcome.
            req.OnReceviedCallBack -= Instance_OnModifyReceviedCallBack;
            lock (_lock)
            {
                if (req.IsSuccess == true)
                {
                    // Only the number of entries is used later, so the stored text carries no
                    // meaning.
                    modifysuccess.Add(req.IsSuccess.ToString());
                }
                else
                {
                    modifyerr.Add("撤销指令时发生错误" + req.ErrorCode + " " + req.ErrorInfo);
                }
            }
            // The decrement comes after the outcome is stored under the lock, so once the poller
            // sees zero, the lists already include this reply.
            Interlocked.Decrement(ref record);
        }
    }
}
