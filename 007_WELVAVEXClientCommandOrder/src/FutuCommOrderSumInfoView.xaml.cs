/*
 * Shows futures order summaries for the command batches chosen elsewhere, as a plugin view backed
 * by a view model. The view model reads summaries and order models from the futures trading data
 * center and keeps only orders that belong to the current command batch numbers and pass the
 * cancel and traded checkbox filters. A FutuCommBatchNoListEventArg event replaces the batch
 * numbers and rebuilds the whole list. Data-center events then insert, update or remove single
 * rows on the dispatcher. A 10-second timer recalculates grid aggregates only after an in-place
 * update. The checkbox state is loaded from a server template and saved back on stop-work or
 * UnInit.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace WELVAVEX.Client.CommandOrder
{
    public class SelectFutuCommandSumEventArg
    {
        public List<FutuCommandSumInfo> CommInfos;
        public int oper_type = 1;
        /// <summary>
        /// Keeps the given list reference as is; oper_type stays 1 unless a caller changes it
        /// afterwards.
        /// </summary>
        public SelectFutuCommandSumEventArg(List<FutuCommandSumInfo> c)
        {
            CommInfos = c;
        }
    }

    /// <summary>
    /// 指令汇总界面
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuCommOrderSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuCommOrderSumInfoView : PluginBase
    {
        /// <summary>
        /// The name passed here keys the grid column layout used by SetRadGridView and by the
        /// custom column dialog.
        /// </summary>
        FutuCommOrderSumInfoViewModel viewModel = new FutuCommOrderSumInfoViewModel("RzrqCommandExeOrderSumInfoView");

        public FutuCommOrderSumInfoView()
        {
            InitializeComponent();
            this.Title = "指令订单";
            this.DataContext = viewModel;
            // The grid is handed over before Init starts, so the timer, export and column dialog
            // have a target.
            viewModel.SetRadGridView(commandDataGrid);
            // Init runs on the thread pool, so the constructor returns before the first load; Init
            // reaches the UI thread through Dispatcher.Invoke in GetOrderInfos.
            Task.Run(() => { viewModel.Init(); });
        }

        public override void F5Refresh()
        {
            // Only asks the data center to query again; results come back through
            // OnFutuOrderSumInfoRecevied and are merged row by row.
            viewModel.DoRefurbish();
        }

        public override bool UnInit()
        {
            viewModel.UnInit();
            return base.UnInit();
        }
    }


    /// <summary>
    /// 指令汇总界面
    /// </summary>
    public class FutuCommOrderSumInfoViewModel : LDWindowViewModel
    {
        #region 先更新过滤条件
        SetupTemplateModel st = new SetupTemplateModel();
        ConfigType configtype = ConfigType.FUTUCOMMLIST_ITEM;

        /// <summary>
        /// The template must be loaded before IntSetConfig copies its flags; if LoadFromServer
        /// returns null, both checkboxes keep their false defaults.
        /// </summary>
        public FutuCommOrderSumInfoViewModel(string gridParamName)
        {
            _gridParamName = gridParamName;
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        bool _isTradExeCheck;

        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set
            {
                SetProperty(ref _isTradExeCheck, value);
            }
        }
        /// <summary>
        /// Copies the two checkbox flags into the template and sends it to the server; the argument
        /// is not read, which is why UnInit passes null.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            st.IsCancel = IsTradCancelCheck;
            st.IsTraded = IsTradDoneCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }
        #endregion

        #region 交易汇总定义
        ObservableCollection<FutuOrderSumInfo> orderInfos = new ObservableCollection<FutuOrderSumInfo>();
        /// <summary>
        /// 订单汇总列表项集合
        /// </summary>
        public ObservableCollection<FutuOrderSumInfo> OrderInfos
        {
            get { return orderInfos; }
            set { SetProperty(ref orderInfos, value); }
        }

        FutuOrderSumInfo orderInfo;
        /// <summary>
        /// 订单汇总选中的当前项
        /// </summary>
        public FutuOrderSumInfo OrderInfo
        {
            get { return orderInfo; }
            set { SetProperty(ref orderInfo, value); }
        }

        ICommand selectionChangedCommand;
        public ICommand SelectionChangedCommand
        {
            get
            {
                if (selectionChangedCommand == null)
                    selectionChangedCommand = new DelegateCommand(SelectionChanged);
                return selectionChangedCommand;
            }
        }

        /// <summary>
        /// The publish runs on a background task, and OrderInfo is checked again inside it because
        /// the selection can change before the task runs; in that case 0 is sent for the operator
        /// and the batch.
        /// </summary>
        private void SelectionChanged()
        {
            if (OrderInfo != null)
            {
                Task.Run(() =>
                {
                    SelectedOrderCommandExeSumArgs arg = new SelectedOrderCommandExeSumArgs();
                    arg.OperatorID = OrderInfo == null ? 0 : OrderInfo.OperatorID;
                    arg.Batch_no = OrderInfo == null ? 0 : OrderInfo.order_batch_no;
                    EventAggregator.GetEvent<PubSubEvent<SelectedOrderCommandExeSumArgs>>().Publish(arg);
                });
            }
        }

        StockOrderSumInfo selectedOrderInfo;
        /// <summary>
        /// 选中的订单汇总对象
        /// </summary>
        public StockOrderSumInfo SelectedOrderInfo
        {
            get { return selectedOrderInfo; }
            set { SetProperty(ref selectedOrderInfo, value); }
        }

        /// <summary>
        /// 撤单框是否选中
        /// </summary>
        bool _isTradCancelCheck;

        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set
            {
                SetProperty(ref _isTradCancelCheck, value);
            }
        }
        /// <summary>
        /// 成交框是否选中
        /// </summary>
        bool _isTradDoneCheck;

        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set
            {
                SetProperty(ref _isTradDoneCheck, value);
            }
        }
        ICommand clickRowCommand;

        public ICommand ClickRowCommand
        {
            get
            {
                if (clickRowCommand == null)
                    clickRowCommand = new DelegateCommand<object>(DoClickRow);
                return clickRowCommand;
            }
        }

        private void DoClickRow(object obj)
        {
        }

        ICommand refurbishCommand;

        public ICommand RefurbishCommand
        {
            get { if (refurbishCommand == null)refurbishCommand = new DelegateCommand(DoRefurbish); return refurbishCommand; }
        }

        /// <summary>
        /// Results arrive asynchronously through the data-center events, not as a return value.
        /// </summary>
        public void DoRefurbish()
        {
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryFutuOrderSumInfo();
        }

        ICommand _orderSelectCmd;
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

        /// <summary>
        /// Checkbox changes only affect rows already shown when a full rebuild like this one runs,
        /// because pushed updates filter just the row they carry.
        /// </summary>
        private void DoCheckStatusCommand()
        {
            GetOrderInfos();
        }

        /// <summary>
        /// Loads the list first and only then subscribes, so data-center events raised before the
        /// subscription are not seen; the timer fires every 10000 ms because AutoReset is true.
        /// </summary>
        public void Init()
        {
            GetOrderInfos();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuOrderSumInfoRecevied += Instance_OnFutuOrderSumInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuOrderSumInfoUpdate += Instance_OnFutuOrderSumInfoUpdate; ;
            EventAggregator.GetEvent<PubSubEvent<FutuCommBatchNoListEventArg>>().Subscribe(SetCommandInputInfoByArgs);

            pTimer = new System.Timers.Timer(10000);
            pTimer.Elapsed += pTimer_Elapsed;
            pTimer.AutoReset = true;
            pTimer.Enabled = true;
        }

        private void IntSetConfig()
        {
            if(st!=null)
            {
                IsTradDoneCheck = st.IsTraded;
                IsTradCancelCheck = st.IsCancel;   
            }
            
        }

        /// <summary>
        /// Static, so the reentrancy guard is shared by every instance of this view model, not just
        /// this one.
        /// </summary>
        private static int intTimer = 0;
        private System.Timers.Timer pTimer;
        protected Telerik.Windows.Controls.RadGridView gridView;

        private void stoppTimer()
        {
            try
            {
                if (pTimer != null)
                {
                    pTimer.Stop();
                    pTimer.Elapsed -= pTimer_Elapsed;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex.Message);
            }
        }
        /// <summary>
        /// Interlocked.Exchange returns the previous value, so only the caller that swaps 0 to 1
        /// goes on; a tick that finds 1 is skipped. The aggregates are recalculated on the UI
        /// thread and OrderUpdate is cleared there, only when an in-place update has set it.
        /// </summary>
        private void pTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        { 
            if (Interlocked.Exchange(ref intTimer, 1) == 0)
            {
                if (gridView != null && OrderUpdate)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        gridView.CalculateAggregates();
                        OrderUpdate = false;
                    }));
                }

                Interlocked.Exchange(ref intTimer, 0);
            }
        }

        /// <summary>
        /// Each summary in the batch goes through the same merge as a single update.
        /// </summary>
        private void Instance_OnFutuOrderSumInfoRecevied(List<FutuOrderSumInfoModel> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var item in obj)
                {
                    UpdateOldOrderInfo(item);
                }   
            });
        }

        private void Instance_OnFutuOrderSumInfoUpdate(FutuOrderSumInfoModel obj)
        {
            myDispatachInvoke(() => { UpdateOldOrderInfo(obj); });
        }

        private bool OrderUpdate = false;
        /// <summary>
        /// Matches by order_batch_no. An existing row that now fails the filter is removed. An
        /// existing row that passes is updated in place without blocking, and OrderUpdate is set so
        /// the timer recalculates aggregates. An unknown batch that passes is inserted at index 0,
        /// and one that fails is ignored. Errors are logged and swallowed.
        /// </summary>
        void UpdateOldOrderInfo(FutuOrderSumInfoModel obj)
        {
            try
            {
                // The lookup runs on the calling thread, while every change to the collection goes
                // through the dispatcher.
                var orderSumInfo = OrderInfos.FirstOrDefault(p => p.order_batch_no == obj.order_batch_no);
                if (orderSumInfo != null)
                {
                    if (!FilterOrderInfo(obj))
                    {
                        Dispatcher.Invoke(new Action(()=>
                       {
                           OrderInfos.Remove(orderSumInfo);
                       }));
                        
                        return;
                    }

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        orderSumInfo.Update(obj);
                        OrderUpdate = true;
                    }));
                    
                    return;
                }
                else
                {
                    if (!FilterOrderInfo(obj))
                        return;
                    orderSumInfo = new FutuOrderSumInfo(obj);
                    Dispatcher.Invoke(new Action(() =>
                    {
                        OrderInfos.Insert(0,orderSumInfo);
                    }));
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Logger.Error("多账户交易汇总订单报错：" + ex.Message);
            }
        }

        /// <summary>
        /// Builds a new list rather than editing rows. Order models whose Command_batch_no is in
        /// CommBatchNos are grouped by Batch_no, and each group keeps the summary with the same
        /// order_batch_no if it passes FilterOrderInfo. For example, with CommBatchNos {7} and
        /// orders of batch 100, 100 and 101, there are two groups and at most two rows, shown as
        /// 101 then 100. With no batch numbers, the list becomes empty.
        /// </summary>
        void GetOrderInfos()
        {
            List<FutuOrderSumInfo> _orderInfos = new List<FutuOrderSumInfo>();
            List<FutuOrderSumInfoModel> commandSumInfoModels = null;
            commandSumInfoModels = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuOrderSumInfo();

            var query = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel().Where(p => CommBatchNos.Contains(p.Command_batch_no));
            if (query != null)
            {
                var qu = query.ToList().GroupBy(p => p.Batch_no);
                if (query != null)
                {
                    foreach (var item in qu)
                    {
                        FutuOrderSumInfoModel order = commandSumInfoModels.FirstOrDefault(o => o.order_batch_no == item.FirstOrDefault().Batch_no);
                        if (order != null && FilterOrderInfo(order))
                        {
                            FutuOrderSumInfo info = new FutuOrderSumInfo(order);
                            _orderInfos.Add(info);
                        }
                    }
                }
            }
            Dispatcher.Invoke(new Action(() =>
            {
                // Assigns a new collection through the setter, so the binding gets the change
                // notification; rows are sorted by descending order_batch_no.
                OrderInfos = new ObservableCollection<FutuOrderSumInfo>(_orderInfos.OrderByDescending(p => p.order_batch_no));
            }));
        }

        /// <summary>
        /// 接收指令汇总返回的指令批号，将收到的指令批号保存。
        /// 并刷新订单汇总列表
        /// </summary>
        /// <param name="OrderInfos"></param>
        public void SetCommandInputInfoByArgs(FutuCommBatchNoListEventArg OrderInfos)
        {
            // The list is cleared and refilled in place, not replaced, so FilterOrderInfo and
            // GetOrderInfos always read this same instance.
            if (OrderInfos != null)
            {
                LogHelper.Logger.Debug("指令交易-指令切换Order收到" + Environment.TickCount);
                CommBatchNos.Clear();
                foreach (var item in OrderInfos.BatchNoList)
                {
                    CommBatchNos.Add(item);
                }
                Task.Run(() =>
                {
                    GetOrderInfos();

                    LogHelper.Logger.Debug("指令交易-指令切换Order收到ok" + Environment.TickCount);
                });
            }
        }

        /// <summary>
        /// The current command batch numbers. It is empty until the first batch event, so every
        /// summary is filtered out until then.
        /// </summary>
        List<int> CommBatchNos = new List<int>();

        List<int> OrderBatchNos = new List<int>();

        /// <summary>
        /// A summary passes only if its order_batch_no equals the Batch_no of an order model under
        /// a current command batch. With the cancel box unchecked, it also fails on status "5". It
        /// also fails when some quantity was withdrawn or wasted and withdrawn plus waste plus
        /// strike equals order_qty. For example, order 10, strike 6, withdrawn 4 gives 10 and is
        /// hidden; strike 10 with no withdrawal or waste is kept. With the traded box unchecked,
        /// status "3" fails.
        /// </summary>
        private bool FilterOrderInfo(FutuOrderSumInfoModel orderInfo)
        {
            var query = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel().Where(p => CommBatchNos.Contains(p.Command_batch_no));

            var inList = false;
            if (query != null)
            {
                var qu = query.ToList().GroupBy(p => p.Batch_no);
                if (query != null)
                {
                    foreach (var item in qu)
                    {
                        if (item.FirstOrDefault().Batch_no == orderInfo.order_batch_no)
                        {
                            inList = true;
                        }
                    }
                }
            }
            if (!inList)
            {
                return false;
            }

            if (!IsTradCancelCheck)
            {
                if ((orderInfo.order_sum_status == "5"))
                    return false;
            }

            //撤单筛选
            if (!IsTradCancelCheck)
            {
                if ((orderInfo.wtdraw_qty != 0 || orderInfo.waste_qty != 0))
                {
                    //全成
                    if (orderInfo.wtdraw_qty + orderInfo.waste_qty + orderInfo.strike_qty == orderInfo.order_qty)
                        return false;
                }
            }
            if (!IsTradDoneCheck)
            {
                if (orderInfo.order_sum_status == "3")
                    return false;
            }
           return true;
        }

        /// <summary>
        /// Detaches every subscription before saving and stopping the timer, so no handler runs
        /// against a view model that is being torn down.
        /// </summary>
        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuOrderSumInfoRecevied -= Instance_OnFutuOrderSumInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuOrderSumInfoUpdate -= Instance_OnFutuOrderSumInfoUpdate;
            EventAggregator.GetEvent<PubSubEvent<FutuCommBatchNoListEventArg>>().Unsubscribe(SetCommandInputInfoByArgs);
            ForceToSave(null);
            stoppTimer();
            base.UnInit();
        }
        /// <summary>
        /// The stored grid is shared by the timer's aggregate pass, the column dialog and export;
        /// its columns are set up from _gridParamName.
        /// </summary>
        public void SetRadGridView(Telerik.Windows.Controls.RadGridView grid)
        {
            gridView = grid;
            // 初始化表格
            GridFieldManager.InitGridField(_gridParamName, gridView);
        }

        #endregion
        
        ICommand _customColumnsCommand;

        public ICommand CustomColumnsCommand
        {
            get
            {
                if (_customColumnsCommand == null)
                    _customColumnsCommand = new DelegateCommand(DoCustomColumn);
                return _customColumnsCommand;
            }
        }

        /// <summary>
        /// The dialog edits the layout stored under the same grid name that SetRadGridView used.
        /// </summary>
        private void DoCustomColumn()
        {
            var gridFieldDefineViewModel = new GridParamDlgViewModel(_gridParamName, gridView, null);
            ShowDialog<GridParamDlgView>(gridFieldDefineViewModel, null);
        }

        /// <summary>
        /// Set only by the constructor; SetRadGridView and DoCustomColumn both depend on it.
        /// </summary>
        string _gridParamName = null;

        ICommand _exportDataCommand;

        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                    _exportDataCommand = new DelegateCommand(ExportData);
                return _exportDataCommand;
            }
        }

        /// <summary>
        /// Exports whatever the grid currently shows, including the active checkbox filtering.
        /// </summary>
        private void ExportData()
        {
            var exportHelper = new GridViewExportHelper();
            exportHelper.Export(this.gridView, this);
        }
    }
}
