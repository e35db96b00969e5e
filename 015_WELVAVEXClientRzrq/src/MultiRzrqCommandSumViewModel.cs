/*
 * Keeps a grid of command summary rows for the current operator in step with the trading data
 * center. Init loads a filtered, batch-sorted snapshot and then subscribes to single and batch
 * update events; both go through UpdateOldOrderInfo and FilterOrderInfo, which insert, update in
 * place or drop rows. A repeating timer sends one asynchronous analysis query per row. Its
 * callback writes the returned quantities and average prices into the matching row and sets
 * NeedUpdate, so a later tick recalculates the grid aggregates. The three status checkboxes are
 * loaded from and saved to a server-side setup template and decide which rows pass the filter.
 * UnInit must pair with Init to stop the timer and detach the handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.WinAPIs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System.Timers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Security.Cryptography;
using WELVAVEX.Client.DataCenter.Data;
using System.Windows.Controls;
using WELVAVEX.Client.Rzrq;
using WELVAVEX.Client.Commom;
using System.Threading;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// OrderInfos is the grid's row source. GetOrderInfos replaces it as a whole, while updates
    /// insert into it or remove from it through the dispatcher.
    /// </summary>
    public class MultiRzrqCommandSumViewModel : LDWindowViewModel
    {
        private StockCommandSumInfo selectedOrderInfo;
        private bool _isTradCancelCheck;
        private bool _isTradExeCheck;
        private bool _isTradDoneCheck;
        /// <summary>
        /// Null until SetRadGridView is called. The timer's aggregate refresh, the export and the
        /// column dialog all use it.
        /// </summary>
        private RadGridView gridView;

        public ObservableCollection<StockCommandSumInfo> OrderInfos
        {
            get { return orderInfos; }
            set { SetProperty(ref orderInfos, value, () => OrderInfos); }
        }

        /// <summary>
        /// The multi-selection that the publish, cancel and modify actions read. Each row stands
        /// for a batch whose child commands are looked up on demand.
        /// </summary>
        public ObservableCollection<StockCommandSumInfo> SelectedOrderInfos
        {
            get { return _SelectedOrderInfos; }
            set { SetProperty(ref _SelectedOrderInfos, value, () => SelectedOrderInfos); }
        }

        public StockCommandSumInfo SelectedOrderInfo
        {
            get { return selectedOrderInfo; }
            set
            {
                // Skips SetProperty when the same reference is assigned again, so no change
                // notification is raised.
                if (value != selectedOrderInfo)
                {
                    SetProperty(ref selectedOrderInfo, value, () => SelectedOrderInfo);
                }
            }
        }
        /// <summary>
        /// When false, FilterOrderInfo drops rows with summary status "6", and rows with status "5"
        /// whose cancelled plus executed quantity equals the command quantity. Changing it does not
        /// refilter existing rows by itself; OrderSelectCmd reloads them.
        /// </summary>
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set { SetProperty(ref _isTradCancelCheck, value, () => IsTradCancelCheck); }
        }
        /// <summary>
        /// When false, FilterOrderInfo drops rows with summary status "3" whose execution status is
        /// not "3".
        /// </summary>
        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set { SetProperty(ref _isTradExeCheck, value, () => IsTradExeCheck); }
        }
        /// <summary>
        /// When false, FilterOrderInfo drops every row whose execution status is "3", whatever its
        /// summary status.
        /// </summary>
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set { SetProperty(ref _isTradDoneCheck, value, () => IsTradDoneCheck); }
        }

        private ObservableCollection<StockCommandSumInfo> orderInfos = new ObservableCollection<StockCommandSumInfo>();
        private ObservableCollection<StockCommandSumInfo> _SelectedOrderInfos = new ObservableCollection<StockCommandSumInfo>();

        #region 构造函数

        /// <summary>
        /// Loaded from the server in the constructor and written back by SaveSetConfig, so it
        /// carries the checkbox state between sessions.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        ConfigType configtype = ConfigType.MultiRzrqCommandSumViewModel;
        /// <summary>
        /// In seconds. The constructor overwrites it from configuration, with 600 as the fallback.
        /// </summary>
        int AutoQueryAvgPriceTime = 600;

        public MultiRzrqCommandSumViewModel()
        {
            // The template must load before IntSetConfig so the status flags are set before Init
            // runs any filtering.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            // Persists the checkbox state whenever a StopWorkEventArg is published, not only when
            // SaveSetConfig is called directly.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);

            AutoQueryAvgPriceTime = ConfigCenter.Instance.GetConfigInt(ConfigType.MultiRzrqModifySetting, "AutoQueryAvgPriceTime", 600);//单位（s）
            pTimer = new System.Timers.Timer();
            // Converts seconds to milliseconds: the default 600 gives 600000 ms, so one tick every
            // ten minutes.
            pTimer.Interval = AutoQueryAvgPriceTime * 1000;
            pTimer.Elapsed += new ElapsedEventHandler(pTimer_Elapsed);
            pTimer.AutoReset = true;//设置重复计时
            // The timer starts here, before Init loads any rows. A tick that fires first iterates
            // over the empty initial collection and sends nothing.
            pTimer.Enabled = true;//开启timer
        }

        /// <summary>
        /// Takes the snapshot first, then subscribes so later changes flow through
        /// UpdateOldOrderInfo.
        /// </summary>
        public void Init()
        {
            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoUpdate += Instance_OnCommandSumInfoUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoRecevied += Instance_OnCommandSumInfosUpdated;
        }

        /// <summary>
        /// The handlers hang on a singleton data center, which by normal .NET event rules keeps
        /// this instance reachable until they are removed. Closing the timer stops further analysis
        /// ticks.
        /// </summary>
        public override void UnInit()
        {
            if (pTimer != null)
            {
                pTimer.Close();
            }
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoUpdate -= Instance_OnCommandSumInfoUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoRecevied -= Instance_OnCommandSumInfosUpdated;
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            base.UnInit();
        }
        #endregion

        #region 状态选择项设置

        /// <summary>
        /// Copies the template's three flags into the bindable properties. If the template failed
        /// to load, all three stay false.
        /// </summary>
        private void IntSetConfig()
        {
            if (st != null)
            {
                IsTradCancelCheck = st.IsCancel;
                IsTradExeCheck = st.IsExecuteButNotTraded;
                IsTradDoneCheck = st.IsAllTraded;
            }
        }

        /// <summary>
        /// 保存状态选择项设置
        /// </summary>
        public void SaveSetConfig()
        {
            // Copies the current checkbox state back into the template before sending it to the
            // server under this view model's config type.
            st.IsCancel = IsTradCancelCheck;
            st.IsExecuteButNotTraded = IsTradExeCheck;
            st.IsAllTraded = IsTradDoneCheck;

            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }
        #endregion

        #region 补充指令数据

        private System.Timers.Timer pTimer = null;
         /// <summary>
         /// Static, so one guard is shared by every instance of this view model.
         /// Interlocked.Exchange returns the previous value, so only the tick that flips it from 0
         /// to 1 does work and overlapping ticks return at once.
         /// </summary>
         private static int inTimer = 0;
         private void pTimer_Elapsed(object sender, ElapsedEventArgs e)
         {
             // A pass sleeps 5 s per row, so 150 rows take 750 s, which is longer than the default
             // 600 s interval. The next tick sees the flag still set and skips.
             if (Interlocked.Exchange(ref inTimer, 1) == 0)
             {
                 QueryCommandAnaly();

                 // Replies arrive asynchronously, so a NeedUpdate set by replies to this pass may
                 // only be acted on at the next tick. The aggregates are recalculated on the UI
                 // thread and the flag is cleared there.
                 if (NeedUpdate)
                 {
                     this.Dispatcher.BeginInvoke(new Action(() => { gridView.CalculateAggregates(); NeedUpdate = false; }), "pTimer_Elapsed");
                 }

                 // Releases the guard so the next tick can run a pass.
                 Interlocked.Exchange(ref inTimer, 0);
             }          
         }
        /// <summary>
        /// 查询指令成交分析数据
        /// </summary>
        private void QueryCommandAnaly()
        {
            #region 获取数据
            int Command_time;
            int Limit_price_1000;
            int Query_Order_dir;
            Operator currentOperator = OperatorManager.Instance.GetOperatorInfo();

             List<StockCommandSumInfo> QueryList = new List<StockCommandSumInfo>();
             // Copies the rows on the UI thread. The loop then walks a snapshot while OrderInfos
             // keeps changing under dispatcher calls.
             this.Dispatcher.Invoke(new Action(() => 
             {
                 QueryList = OrderInfos.ToList();
             }), "QueryCommandAnaly");
             foreach (var item in QueryList)
             {
                 Command_time = item.Command_time;
                 // Times are HHmmss integers. For example, 160512 is greater than 153000 and is
                 // replaced with 90000; the literal 090000 is plain decimal 90000 in C#.
                 if (Command_time > 153000)
                 {
                     Command_time = 090000;
                 }
                 // Sends the price in thousandths: 10.5 becomes 10500. The cast truncates any
                 // fraction left after scaling.
                 Limit_price_1000 = (int)(item.Limit_price * 1000);
                 // Remaps the command direction for the query: 3 and 6 become 2, 4 and 5 become 1,
                 // and any other value is sent unchanged.
                 switch (item.Command_dir)
                 {
                     case 3:
                         Query_Order_dir = 2;
                         break;
                     case 4:
                         Query_Order_dir = 1;
                         break;
                     case 5:
                         Query_Order_dir = 1;
                         break;
                     case 6:
                         Query_Order_dir = 2;
                         break;
                     default:
                         Query_Order_dir = item.Command_dir;
                         break;
                 }
                 // Finds the child command of the same batch to supply comm_id. If none is found,
                 // 0 is sent.
                 StockCommandInfoModel commandInfoModel = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo().
                     FirstOrDefault(o => o.Batch_no == item.Batch_no);



                 ReqFuncpubL_16_16DTO q = new ReqFuncpubL_16_16DTO(currentOperator.CommonDTO);
                 q.stock_code = item.StockCode;//证券代码
                 q.comm_begin_date = item.Command_date;//申报日期
                 // While the command is still open, the query runs to the command end date;
                 // otherwise it runs to the latest completion date. For example, cancelled 200
                 // plus executed 300 is 500, which is below 1000 ordered, so Command_end_date is
                 // used. The same rule picks the end time below.
                 q.comm_end_date = (item.Cancel_qty + item.Execution_qty) < item.Command_qty ? item.Command_end_date : item.Max_comm_comple_date;//指令有效期
                 // Exchange number 3 is sent as 4; every other number is passed through.
                 q.exch_no = item.Exchange_no == 3 ? 4 : item.Exchange_no;//交易所代码       
                 q.order_dir = Query_Order_dir;//委托方向
                 q.ask_exec_qty = item.Execution_qty;//卖申报成交数量
                 q.comm_limit_price = Limit_price_1000;//委托价格
                 q.begin_time = (int)Command_time;//成交开始时间
                 q.end_time = (item.Cancel_qty + item.Execution_qty) < item.Command_qty ? item.Command_end_time : item.Max_comm_comple_time;//成交结束时间
                 // The batch number and operator id travel on the request so the callback can find
                 // the row again.
                 q.StrTag = item.Batch_no.ToString();
                 q.IntTag = item.OperatorID;
                 q.comm_id = Convert.ToUInt64(commandInfoModel == null ? 0 : commandInfoModel.Command_id);

                 // Builds seconds from the day of the month plus the clock time. For example, the
                 // 12th at 10:30:15 gives 12*86400 + 37815 = 1074615. The value restarts when the
                 // month changes.
                 TimeSpan timeSpan = new TimeSpan(DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                 item.QueryUpdateTime = timeSpan.TotalSeconds;//记下请求处理时间，留待判断请求返回是否是过期包
                 string messageId = String.Empty;
                 // Each request has a 20-second timeout and replies through
                 // Instance_OnReceviedMutilAnalyCallBack.
                 currentOperator.TradeLogic.AsyncSend(q, ref messageId, Instance_OnReceviedMutilAnalyCallBack, 20 * 1000);
                 // Spaces requests 5 s apart and blocks the calling thread. On a timer tick that
                 // is a thread-pool thread, not the UI thread.
                 Thread.Sleep(5000);

             }
            #endregion
         }
        /// <summary>
        /// 融资融券,单笔指令补充数据
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void Instance_OnReceviedMutilAnalyCallBack(WELVAVEX.Client.Contract.ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches the handler from this request object first, so a later callback on the same
            // request does not run this method again.
            req.OnReceviedCallBack -= Instance_OnReceviedMutilAnalyCallBack;

            // On failure the row simply keeps its previous analysis values.
            if (!req.IsSuccess)
            {
                return;

            }
            var lReceivedNessageList = Contract.SecuQuotServer.GetFuncpubL_16_16Models(req, unpacker);
            if (lReceivedNessageList.Count <= 0)
            {
                return;
            }
            // Only the first returned record is used. Any further records in the reply are
            // ignored.
            Contract.FuncpubL_16_16Model info = lReceivedNessageList[0];

            var StockCode = info.stock_code;//证券代码
            var exch_no = info.exch_no;//交易所代码       
            var order_dir = info.order_dir;//委托方向
            var sum_ask_exec_qty = (ulong)info.ask_exec_qty;//合计卖申报成交数量
            var ask_exec_qty1 = (ulong)info.ask_exec_qty1;//两倍卖申报成交数量
            var ask_exec_qty2 = (ulong)info.ask_exec_qty2;//四倍卖申报成交数量
            var ask_exec_qty3 = (ulong)info.ask_exec_qty3;//其他不满四倍申报成交数量
            var ask_exec_qty4 = (ulong)info.ask_exec_qty4;//买申报成交数量
            var weighted_ask_qty = (ulong)info.ask_exec_qty5;//加权卖申报成交量
            var weighted_bid_qty = (ulong)info.ask_exec_qty6;//加权买申报成交量

            // Converts prices back from thousandths: 10500 becomes 10.5.
            var ask_avg_price = info.ask_avg_price1 / 1000.0;//两倍卖申报成交均价
            var ask_avg_price2 = info.ask_avg_price2 / 1000.0;//四倍卖申报成交均价
            var ask_avg_price3 = info.ask_avg_price3 / 1000.0;//其他不满四倍申报成交均价

            // Matches on stock code, the operator id from IntTag and the batch number from StrTag.
            // A row removed while the request was in flight matches nothing, and the reply is
            // dropped.
            StockCommandSumInfo item = OrderInfos.FirstOrDefault(p => p.StockCode != null && (p.StockCode.CompareTo(StockCode) == 0) && (p.OperatorID == req.IntTag) && p.Batch_no.ToString().CompareTo(req.StrTag) == 0);
            if (item != null)
            {
                item.UpdateCommandAnaly(ask_avg_price, ask_avg_price2, ask_avg_price3, sum_ask_exec_qty, ask_exec_qty1, ask_exec_qty2, ask_exec_qty3, ask_exec_qty4, weighted_ask_qty, weighted_bid_qty);
                // Marks the aggregates as stale. The timer tick recalculates them on the UI
                // thread.
                NeedUpdate = true;
            }

            
        }
        #endregion

        #region 处理新增数据
        private void Instance_OnCommandSumInfoUpdated(StockCommandSumInfoModel obj)
        {
            // Routes the single-row update through myDispatachInvoke.
            myDispatachInvoke(() => UpdateOldOrderInfo(obj), "Instance_OnCommandSumInfoUpdated");
        }

        private void Instance_OnCommandSumInfosUpdated(List<StockCommandSumInfoModel> obj)
        {
            // Applies the whole batch in one dispatched call instead of one call per row.
            myDispatachInvoke(() =>
            {
                foreach (StockCommandSumInfoModel orderInfo in obj)
                {
                    UpdateOldOrderInfo(orderInfo);
                }
            }, "Instance_OnCommandSumInfosUpdated");

        }
        #endregion

        #region  更新指令汇总数据集
        /// <summary>
        /// 更新指令汇总数据集
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateOldOrderInfo(StockCommandSumInfoModel obj)
        {
            // Rows are keyed by Row_id. An existing row that fails the filter is removed, an
            // existing row that passes is updated in place, and a new row that passes is inserted
            // at the top.
            StockCommandSumInfo commandInfo = OrderInfos.FirstOrDefault(p => p.Row_Id == obj.Row_id);
            if (commandInfo != null)
            {
                if (!FilterOrderInfo(obj))
                {
                    // The removal is only queued with BeginInvoke, so the row may still be in the
                    // collection briefly after this method returns.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        OrderInfos.Remove(commandInfo);
                    }), "UpdateOldOrderInfo");
                    return;
                }

                commandInfo.Update(obj);
                NeedUpdate = true;
            }
            else
            {
                if (FilterOrderInfo(obj))
                {

                    commandInfo = new StockCommandSumInfo(obj);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Inserting at index 0 keeps newer batches at the top, which matches the
                        // descending Batch_no sort of the initial load.
                        OrderInfos.Insert(0, commandInfo);
                    }), "UpdateOldOrderInfo");

                }
            }
        }

        /// <summary>
        /// Rebuilds the collection from the data center's current summaries and replaces OrderInfos
        /// outright, so the grid rebinds through the property change. Both Init and the
        /// status-checkbox command use it.
        /// </summary>
        void GetOrderInfos()
        {
            myDispatachInvoke(() =>
            {
                List<StockCommandSumInfo> listOrderInfos = new List<StockCommandSumInfo>();
                List<StockCommandSumInfoModel> rshCommandSumInfos = null;
                rshCommandSumInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockCommandSumInfo();

                if (rshCommandSumInfos != null)
                {
                    foreach (StockCommandSumInfoModel rshInfo in rshCommandSumInfos)
                    {
                        if (FilterOrderInfo(rshInfo))
                        {
                            StockCommandSumInfo commandSumInfo = new StockCommandSumInfo(rshInfo);
                            listOrderInfos.Add(commandSumInfo);
                        }
                    }
                }
                // Sorts by Batch_no, newest batch first.
                OrderInfos = new ObservableCollection<StockCommandSumInfo>(from p in listOrderInfos orderby p.Batch_no descending select p);
            }, "GetOrderInfos");
        }

        /// <summary>
        /// Checks are applied in order. A row is rejected if its operating way is non-blank and not
        /// "77", if StockCodeNo is 0, if its command operator is not the current operator account,
        /// if a status flag excludes it, or if Command_qty is not positive.
        /// </summary>
        private bool FilterOrderInfo(StockCommandSumInfoModel orderInfo)
        {
            #region
            if ((!string.IsNullOrWhiteSpace(orderInfo.Command_oper_way)) && (orderInfo.Command_oper_way != "77"))
            {
                return false;
            }
            if(orderInfo.StockCodeNo ==0)
            {
                return false;
            }

            if (orderInfo.Command_operator.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
            {
                return false;
            }

            if (!IsTradCancelCheck)
            {
                // For example, status "5" with 400 cancelled plus 600 executed against 1000
                // ordered is hidden. With only 900 accounted for, the row stays visible.
                if (orderInfo.Command_sum_status == "6"
                     || (orderInfo.Command_sum_status == "5" && orderInfo.Cancel_qty + orderInfo.Execution_qty == orderInfo.Command_qty))
                    return false;
            }

            if (!IsTradExeCheck)
            {
                if (orderInfo.Command_sum_status == "3" && orderInfo.Execution_status != "3")
                {
                    return false;
                }
            }

            if (!IsTradDoneCheck)
            {
                if (orderInfo.Execution_status == "3")
                {
                    return false;
                }
            }

            if (orderInfo.Command_qty <= 0L)
            {
                return false;
            }
            #endregion
            return true;
        }
        #endregion

        #region 表格设置

        /// <summary>
        /// Must run before the timer refreshes aggregates and before export or column editing. It
        /// also applies the stored column layout kept under the "MultiRzrqCommandSumView" key.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("MultiRzrqCommandSumView", gridView);
        }



        #endregion

        #region Command

        #region 自定义列表列
        ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);

                return customColumnsCommand;
            }
        }

        void DoCustomColumn()
        {
            // Opens the column settings dialog for the same grid key, so changes apply to this
            // grid's stored layout.
            GridParamDlgViewModel viewModel = new GridParamDlgViewModel("MultiRzrqCommandSumView", gridView, null);
            ShowDialog<GridParamDlgView>(viewModel);
        }
        #endregion
        #region 导出指令
        ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null) _exportDataCommand = new DelegateCommand(ExportData);
                return _exportDataCommand;
            }
        }

        void ExportData()
        {
            GridViewExportHelper exportHelper = new GridViewExportHelper();
            // Exports whatever the bound grid currently shows.
            exportHelper.Export(gridView, this);
        }
        #endregion

        /// <summary>
        /// 选中指令变化事件
        /// </summary>
        public ICommand SelectionChangedCommand
        {
            get
            {
                if (selectionChangedCommand == null)
                    selectionChangedCommand = new Telerik.Windows.Controls.DelegateCommand(SelectionChanged);
                return selectionChangedCommand;
            }
        }
        ICommand selectionChangedCommand;

        /// <summary>
        /// Publishes the selection each time the grid's selection changes.
        /// </summary>
        private void SelectionChanged(object obj)
        {
            PubSelectedInfo();
        }

        /// <summary>
        /// 发布当前选择的指令信息
        /// </summary>
        private void PubSelectedInfo()
        {
            // OperatorID is fixed at 1 in both branches. An empty selection publishes null
            // CommInfos, so subscribers must handle null.
            var args = new CurrentRzrqCommandSumEventArgs();
            if (SelectedOrderInfos == null || SelectedOrderInfos.Count == 0)
            {
                args.OperatorID = 1;
                args.CommInfos = null;
            }
            else
            {
                args.OperatorID = 1;
                foreach (StockCommandSumInfo item in SelectedOrderInfos)
                {
                    args.CommInfos.Add(new CommInfo { Comm_Batch_No = item.Batch_no, Command_executor = item.Command_executor });
                }
            }

            EventAggregator.GetEvent<PubSubEvent<CurrentRzrqCommandSumEventArgs>>().Publish(args);
        }

        /// <summary>
        /// Bound to the same handler as CancelCommand, so both open the batch cancel dialog.
        /// </summary>
        public ICommand DBOrderInfoCommand
        {
            get
            {
                if (dBOrderInfoCommand == null)
                    dBOrderInfoCommand = new DelegateCommand(DoCancelSelectCommand);
                return dBOrderInfoCommand;
            }
        }
        ICommand dBOrderInfoCommand;


        /// <summary>
        /// 批量撤单
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                    cancelCommand = new DelegateCommand(DoCancelSelectCommand);
                return cancelCommand;
            }
        }
        ICommand cancelCommand;

        /// <summary>
        /// 批量撤单
        /// </summary>
        void DoCancelSelectCommand()
        {
            // Shows a prompt and stops when nothing is selected.
            if (SelectedOrderInfos == null || SelectedOrderInfos.Count() == 0)
            {
                Alert("请选择指令记录再操作!");
                return;
            }

            List<MultiRzrqCommandModel> cancelOrderInfoModels = new List<MultiRzrqCommandModel>();
            foreach (StockCommandSumInfo orderInfo in SelectedOrderInfos)
            {
                // Expands each selected summary row into its child commands by batch number and
                // executor. Only children with command status "1" or "2", or status "3" without
                // execution status "3", are kept.
                var commInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo((int)orderInfo.Batch_no
                    , orderInfo.Command_executor);
                foreach (var item in commInfos.Where(p => p.Command_status == "1" || p.Command_status == "2" ||
                (p.Command_status == "3" && (p.Execution_status != "3"))))
                {
                    cancelOrderInfoModels.Add(new MultiRzrqCommandModel()
                    {
                        Command_Id = item.Command_id,
                        Exchange_no = item.Exchange_no,
                        Product_Name = item.Product_Name,
                        StockCode = item.StockCode,
                        StockName = item.StockName,
                        Command_dir = item.Command_dir,
                        Command_qty = item.Command_qty,
                        Limit_price = item.Limit_price,
                        Exch_group_name = item.Exch_group_name,
                        Asset_Acco_name = item.Asset_account_name,
                    });
                }
            }

            // Shows a prompt instead of an empty dialog when no child command qualifies.
            if (cancelOrderInfoModels.Count <= 0)
            {
                Alert("所选记录不满足撤销条件");
                return;
            }

            MultiRzrqCommandCancelViewModel viewModel = new MultiRzrqCommandCancelViewModel();
            viewModel.ShowOrderInfoRsps(cancelOrderInfoModels);
            ShowDialog<DirectRepaymentVoucherCommandCancelView>(viewModel);
        }

        /// <summary>
        /// 批量修改
        /// </summary>
        public ICommand ModifyCommand
        {
            get
            {
                if (modifyCommand == null)
                    modifyCommand = new DelegateCommand(DoModifySelectCommand);
                return modifyCommand;
            }
        }
        ICommand modifyCommand;

        /// <summary>
        /// 批量修改
        /// </summary>
        void DoModifySelectCommand()
        {
            if (SelectedOrderInfos == null || SelectedOrderInfos.Count() == 0)
            {
                Alert("请选择指令记录再操作!");
                return;
            }

            List<MultiRzrqCommandModel> modifyOrderInfoModels = new List<MultiRzrqCommandModel>();
            int modifyComomandCount = 0;
            foreach (StockCommandSumInfo orderInfo in SelectedOrderInfos)
            {
                // Uses the same status rule as the cancel command to choose which children can be
                // modified.
                var comminfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo((int)orderInfo.Batch_no
                    , orderInfo.Command_executor).Where(p => p.Command_status == "1" || p.Command_status == "2" ||
                (p.Command_status == "3" && (p.Execution_status != "3")));
                modifyComomandCount = modifyComomandCount + comminfos.Count();
                foreach (var item in comminfos)
                {
                    MultiRzrqCommandModel modelInfo = new MultiRzrqCommandModel();
                    #region MyRegion
                    modelInfo.Command_Id = item.Command_id;
                    modelInfo.Batch_no = (int)item.Batch_no;
                    modelInfo.Exchange_no = item.Exchange_no;
                    modelInfo.Product_Name = item.Product_Name;
                    modelInfo.StockCode = item.StockCode;
                    modelInfo.StockName = item.StockName;
                    modelInfo.Command_dir = item.Command_dir;
                    modelInfo.Command_qty = item.Command_qty;
                    modelInfo.Limit_price = item.Limit_price;
                    modelInfo.NewCommand_qty = item.Command_qty;
                    // For direction 8, the new quantity is capped from the position-liability
                    // record with debt_type 2 that matches product, asset account, exchange group
                    // and stock code.
                    if (item.Command_dir == 8)
                    {
                        var rzrqInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo().
                            FirstOrDefault(o => o.pd_no == item.Product_No && o.asset_acco_no == item.AssetAccoNo && o.exch_group_no == item.Exch_group_No
                             && o.stock_code_no == item.StockCodeNo && o.debt_type == 2);
                        if (rzrqInfo != null)
                        {
                            // The cap is the command quantity plus the current debt, minus the
                            // returned, return-ordered, return-struck and return-commanded
                            // quantities. For example, 500 + 1250 with all deductions at 0 gives
                            // 1750; with MinUnit 100 the remainder is 50, so the cap rounds up to
                            // 17*100 + 100 = 1800.
                            long maxqty = item.Command_qty + (long)rzrqInfo.curr_debt_qty
                                - (long)rzrqInfo.debt_return_qty - (long)rzrqInfo.loan_return_order_qty -
                                (long)rzrqInfo.loan_return_strike_qty - (long)rzrqInfo.loan_return_comm_qty;
                            if (maxqty % item.MinUnit > 0)
                            {
                                maxqty = maxqty / item.MinUnit * item.MinUnit + item.MinUnit;
                            }
                            modelInfo.MaxQty = maxqty;
                        }
                        else
                        {
                            // Without a matching liability record the cap falls back to 100.
                            modelInfo.MaxQty = 100;
                        }
                    }
                    else
                    {
                        // Every direction other than 8 gets no practical upper limit.
                        modelInfo.MaxQty = double.MaxValue;
                    }
                    // Prefills the new price with the current limit price, so an untouched row
                    // keeps its price.
                    modelInfo.NewCommand_price = item.Limit_price;
                    modelInfo.Exch_group_name = item.Exch_group_name;
                    modelInfo.Asset_Acco_name = item.Asset_account_name;

                    modelInfo.Command_begin_date = item.Command_begin_date;
                    modelInfo.Command_begin_time = item.Command_begin_time;
                    modelInfo.Command_end_date = item.Command_end_date;
                    modelInfo.Command_end_time = item.Command_end_time;
                    #endregion
                    modifyOrderInfoModels.Add(modelInfo);
                }
            }

            if (modifyOrderInfoModels.Count <= 0)
            {
                Alert("所选记录不满足修改条件");
                return;
            }

            MultiRzrqCommandModifyViewModel viewModel = new MultiRzrqCommandModifyViewModel();
            viewModel.ShowOrderInfoRsps(modifyOrderInfoModels);
            ShowDialog<MultiRzrqCommandModifyView>(viewModel);
        }

        /// <summary>
        /// 刷新指令回调
        /// </summary>
        public ICommand RefurbishCommand
        {
            get
            {
                if (refurbishCommand == null)
                    refurbishCommand = new DelegateCommand(DoRefurbish);
                return refurbishCommand;
            }
        }
        ICommand refurbishCommand;

        /// <summary>
        /// 刷新指令回调
        /// </summary>
        public void DoRefurbish()
        {
            // Runs an analysis pass on a worker thread without taking the inTimer guard, so it can
            // overlap a timer pass. It then asks the data center to re-query summaries and
            // commands, whose results arrive through the subscribed events.
            Task.Run(() => { QueryCommandAnaly(); });
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
        }

        /// <summary>
        /// 指令查询选择
        /// </summary>
        public ICommand OrderSelectCmd
        {
            get
            {
                if (_orderSelectCmd == null)
                    _orderSelectCmd = new DelegateCommand(DoCheckStatusCommand);
                return _orderSelectCmd;
            }
        }
        ICommand _orderSelectCmd;


        void DoCheckStatusCommand()
        {
            // Reloads the rows so that checkbox changes take effect.
            GetOrderInfos();
        }

        /// <summary>
        /// 备注修改窗口
        /// </summary>
        public ICommand OpenRemarkChangeCmd
        {
            get
            {
                if (_openRemarkChangeCmd == null)
                    _openRemarkChangeCmd = new Microsoft.Practices.Prism.Commands.DelegateCommand<StockCommandSumInfo>(DoOpenRemarkChangeCmd);
                return _openRemarkChangeCmd;
            }
        }
        ICommand _openRemarkChangeCmd;

        /// <summary>
        /// Appends a stamped note to the summary row's remark and sends the same new remark to
        /// every child command of the batch and to the summary itself.
        /// </summary>
        void DoOpenRemarkChangeCmd(StockCommandSumInfo obj)
        {
            if (obj == null) return;

            var view = new WELVAVEX.Client.TradingInfo.Dialogs.DlgRemarkInfoAppendViewModel(obj.Remark_Info, false);
            bool? result = ShowDialog<WELVAVEX.Client.TradingInfo.Dialogs.DlgRemarkInfoAppendView>(view);
            if (result == true)
            {
                string originRemarkInfo = obj.Remark_Info;

                // The appended text is the user name, the date as yyyyMMdd, the note, ";" and a
                // newline. A blank note appends nothing, but the modifications are still sent.
                var text = (string.IsNullOrWhiteSpace(view.RemarkInfoAppend) ? "" :
                    (Commom.ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + view.RemarkInfoAppend + ";" + Environment.NewLine));
                if (string.IsNullOrWhiteSpace(obj.Remark_Info))
                    obj.Remark_Info = "";
                obj.Remark_Info += (string.IsNullOrWhiteSpace(text) ? "" : text);


                // 分解给所有子指令
                var comms = DataCenter.DC.CommandDC.Secu.FindAll(o => obj.Command_executor == o.CommExecutor && obj.Batch_no == o.BatchNo);

                // 同步计数
                int allcount = 0, success = 0;
                // Replies are counted until there is one per child plus one for the summary. For
                // example, with 3 children it waits for 4 replies; if only 3 succeed, the summary
                // row's remark is restored, while children are not rolled back.
                Action doSuccess = () =>
                {
                    if (allcount != comms.Count + 1) return;
                    if (allcount != success)
                    {
                        obj.Remark_Info = originRemarkInfo;

                        Commom.LogHelper.Logger.Debug($"指令备注修改:[{comms.Count}][{obj.Batch_no}]{obj.Remark_Info}");
                    }
                };

                for (int i = 0; i < comms.Count; i++)
                {
                    // Each child gets a copy carrying the new remark and a status message while
                    // its request is pending.
                    var c = new StockCommandInfo(comms[i]) { Remark_Info = obj.Remark_Info, CommandMsg = "指令修改发送中" };
                    c.DoModifyRemark((s, o) => { if (s) ++success; ++allcount; doSuccess(); });
                }

                // The summary's own modification is the extra reply that doSuccess counts beyond
                // the children.
                obj.DoModify((s, o) => { if (s) ++success; ++allcount; doSuccess(); });
            }

        }
        #endregion
    }
}
