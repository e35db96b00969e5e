/*
 * Backs a grid of repurchase commands that belong to the logged-in operator. It takes a snapshot
 * from the trading data center, keeps the grid current through the center's receive and update
 * events, and lets the user cancel or modify selected commands in batches. Three checkbox flags,
 * loaded from and saved to a server template, decide through FilterOrderInfo which commands are
 * shown. Background work takes the static orderLock, and every change to OrderInfos is queued onto
 * the UI dispatcher. Cancel and modify follow the same path: filter the selection, confirm in a
 * dialog, send asynchronous requests from a hint dialog that receives the replies, then ask the
 * data center to query again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.Client.BondCommand.ParamDialog.View;
using WELVAVEX.Client.BondCommand.ParamDialog.ViewModel;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.BondCommand.ViewModel
{
    /// <summary>
    /// 回购指令查询模板界面视图
    /// </summary>
    public class  RepurchaseCommandOrderInfoViewModel : LDWindowViewModel
    {
        #region CheckBox相关
        /// <summary>
        /// Checkbox template model. The constructor replaces it with what the server returns for
        /// configtype, and ForceToSave writes it back.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        ConfigType configtype = ConfigType.回购指令查询CheckBoxLayout;
        /// <summary>
        /// Backing field for IsTradExeCheck. Like the other two flags, setting it does not
        /// re-filter the grid. The new value applies at the next OrderSelectCmd run and to each
        /// later incoming update.
        /// </summary>
        bool _isTradExeCheck;

        /// <summary>
        /// Cancel rows for the current batch. The list is reused across batches and cleared at the
        /// start of each one.
        /// </summary>
        List<StockCommandInfoRsp> commandCancelInfoReps;
        /// <summary>
        /// Set only while the cancel hint dialog is open, so replies that arrive after it closes
        /// find null and are dropped.
        /// </summary>
        DlgRepurchaseCommandCancelHintViewModel hintCancelVm;

        List<StockModifyCommandInfo> commandModifyInfoReps;
        DlgRepurchaseCommandModifyHintViewModel hintModifyVm;

        public RepurchaseCommandOrderInfoViewModel()
            : base()
        {
            // The saved checkbox choices are loaded before the subscription, so the first filter
            // already uses them. If nothing is loaded, st is null; IntSetConfig then leaves every
            // box unchecked, and ForceToSave starts from a new model.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        void IntSetConfig()
        {
            if (st != null)
            {

                IsTradCancelCheck = st.IsCancel;
                IsTradExeCheck = st.IsExecuteButNotTraded;
                IsTradDoneCheck = st.IsAllTraded;

            }
        }
        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set { SetProperty<bool>(ref _isTradExeCheck, value); }
        }

        /// <summary>
        /// Copies the three flags into st and saves them under configtype. It runs on the StopWork
        /// event and again from UnInit with a null argument, which it never reads.
        /// </summary>
        void ForceToSave(StopWorkEventArg obj)
        {
            st.IsCancel = IsTradCancelCheck;
            st.IsExecuteButNotTraded = IsTradExeCheck;
            st.IsAllTraded = IsTradDoneCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        bool _isTradCancelCheck;
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set { SetProperty<bool>(ref _isTradCancelCheck, value); }
        }

        bool _isTradDoneCheck;
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set { SetProperty<bool>(ref _isTradDoneCheck, value); }
        }

        ObservableCollection<StockCommandInfo> orderInfos = new ObservableCollection<StockCommandInfo>();
        /// <summary>
        /// Bound list of shown commands. GetCommandInfos replaces it whole, sorted by Command_id
        /// descending, and UpdateOldOrderInfo edits it in place; both do so on the dispatcher.
        /// </summary>
        public ObservableCollection<StockCommandInfo> OrderInfos
        {
            get
            {
                return orderInfos;
            }
            set
            {
                SetProperty<ObservableCollection<StockCommandInfo>>(ref orderInfos, value);
            }
        }
        ObservableCollection<StockCommandInfo> _selectorderInfos;
        /// <summary>
        /// Created on first read and has no setter, so it never returns null. The cancel and modify
        /// handlers still check its count.
        /// </summary>
        public ObservableCollection<StockCommandInfo> SelectOrderInfos
        {
            get
            {
                if (_selectorderInfos == null)
                {
                    _selectorderInfos = new ObservableCollection<StockCommandInfo>();
                }
                return _selectorderInfos;
            }
        }
        #endregion CheckBox相关



        #region 子控件操作
        RadGridView gridView;
        /// <summary>
        /// Must be called before export, column setup or any live update, because all of them use
        /// gridView. The view key passed here is the same one DoCustomColumn uses.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            WELVAVEX.Client.SetParamDlg.GridFieldManager.InitGridField("RepurchaseCommandOrderInfoView", gridView);
        }

        ICommand customColumnsCommand;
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
            // The shared view key ties this dialog to the fields set up in SetRadGridView.
            GridParamDlgViewModel vm = new GridParamDlgViewModel("RepurchaseCommandOrderInfoView", gridView, null);

            ShowDialog<GridParamDlgView>(vm);
        }
        ICommand _exportDataCommand;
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

        void ExportData()
        {
            GridViewExportHelper expHelper = new GridViewExportHelper();
            expHelper.Export(gridView, this);
        }
        /// <summary>
        /// RefreshOrderInfoCmd asks the data center to query again, and the results arrive through
        /// its receive event. OrderSelectCmd instead reloads from the center's current data using
        /// the current checkbox flags.
        /// </summary>
        ICommand refreshOrderInfoCmd;

        /// <summary>
        /// 刷新指令信息
        /// </summary>
        public ICommand RefreshOrderInfoCmd
        {
            get
            {
                if (refreshOrderInfoCmd == null)
                {
                    refreshOrderInfoCmd = new DelegateCommand(RefreshInfo);
                }
                return refreshOrderInfoCmd;
            }
        }
        ICommand _orderSelectCmd;

        /// <summary>
        /// 指令查询
        /// </summary>
        public ICommand OrderSelectCmd
        {
            get
            {
                if (_orderSelectCmd == null)
                {
                    _orderSelectCmd = new DelegateCommand(GetCommandInfos);
                }
                return _orderSelectCmd;
            }
        }

        ICommand _doubleClickPositionCmd;

        public ICommand DoubleClickPositionCmd
        {
            get
            {
                if (_doubleClickPositionCmd == null)
                {
                    _doubleClickPositionCmd = new DelegateCommand<object>(DBClickOrderInfo);
                }
                return _doubleClickPositionCmd;
            }
        }
        void DBClickOrderInfo(object obj)
        {

        }

        ICommand cancelOrderBySelectCommand;

        /// <summary>
        /// 撤销选中的指令
        /// </summary>
        public ICommand CancelOrderBySelectCommand
        {
            get
            {
                if (cancelOrderBySelectCommand == null)
                {
                    cancelOrderBySelectCommand = new DelegateCommand(DoCancelSelectedOrderInfo);
                }
                return cancelOrderBySelectCommand;
            }
        }

        /// <summary>
        /// Keeps only the selected commands that can be cancelled and wraps each in a response row.
        /// The rows are shown for confirmation and then sent from the hint dialog. When that dialog
        /// closes, the grid is re-queried.
        /// </summary>
        void DoCancelSelectedOrderInfo()
        {
            if (SelectOrderInfos == null || SelectOrderInfos.Count == 0)
            {
                Alert("请选择指令记录再操作!");
                return;
            }
            //如果指令状态为未执行、部分执行的指令允许撤销
            List<StockCommandInfo> canCelCmdInfos = SelectOrderInfos.Where(
                o => o.Command_status == "1" || o.Command_status == "7" || o.Command_status == "2" || (o.Command_status == "3" && o.Execution_status != "3")
                ).ToList();

            if (canCelCmdInfos == null || canCelCmdInfos.Count == 0)
            {
                Alert("所选记录的状态均不符合撤销操作！");
                return;
            }

            if (commandCancelInfoReps == null)
            {
                commandCancelInfoReps = new List<StockCommandInfoRsp>();
            }
            // Cleared so rows from an earlier batch do not reappear in this one.
            commandCancelInfoReps.Clear();

            foreach (StockCommandInfo stockCommandInfo in canCelCmdInfos)
            {
                var orderRsp = new StockCommandInfoRsp(stockCommandInfo);
                orderRsp.OrderMsg = "指令撤销发送中...";
                commandCancelInfoReps.Add(orderRsp);


            }

            DlgRepurchaseCommandCancelConfirmViewModel viewModel = new DlgRepurchaseCommandCancelConfirmViewModel();

            viewModel.ShowOrderInfoRsps(commandCancelInfoReps, commandCancelInfoReps.Count());
            //先弹窗口显示批量撤销指令
            var result = ShowDialog<DlgBondCommandCancelConfirmView>(viewModel);
            //如果用户确认则发送撤销指令
            if (result != true)
            {
                return;
            }

            // Stored in a field before the hook-up so the reply callbacks, which arrive
            // asynchronously, can reach this dialog's view model.
            hintCancelVm = new DlgRepurchaseCommandCancelHintViewModel();
            hintCancelVm.OnSendCommandInfo += OnSendCancelInfo;
            hintCancelVm.ShowCommandInfoRsps(commandCancelInfoReps, 0, 0);
            ShowDialog<DlgBondCommandCancelHintView>(hintCancelVm);
            // The dialog is modal, so this runs only after it closes. Unhooking and nulling here
            // makes later replies fall through the null-conditional call in the callback.
            hintCancelVm.OnSendCommandInfo -= OnSendCancelInfo;
            hintCancelVm = null;
            // Does not edit the grid itself. Fresh data comes back through
            // OnStockCommandInfoRecevied.
            RefreshInfo();

        }

        /// <summary>
        /// Builds one withdrawal request per row from the current operator's common DTO, with
        /// is_withdraw set to 1. The menu number is looked up from the request's own function code.
        /// </summary>
        void OnSendCancelInfo(List<StockCommandInfoRsp> orderInfos)
        {
            foreach (var orderInfo in orderInfos)
            {
                var operInfo = OperatorManager.Instance.GetOperatorInfo();
                var cancelCommand = new ReqFunctdsecuL_3_2DTO(operInfo.CommonDTO);
                cancelCommand.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(cancelCommand.CommonDTO.func_code);
                cancelCommand.comm_id = orderInfo.Command_id;
                cancelCommand.is_withdraw = 1;

                cancelCommand.exch_no = orderInfo.Exchange_no;
                cancelCommand.OperatorID = orderInfo.OperatorID;

                //发送异步指令
                cancelCommand.StrTag = orderInfo.Command_id.ToString();

                // StrTag holds the command id, so the callback, which receives this same request,
                // can tell which command a reply belongs to.
                operInfo.TradeLogic.AsyncSend(cancelCommand, out string errorMsg, Instance_OnCommandCancelReceviedCallBack);
            }
        }

        /// <summary>
        /// Detaches itself from the request so it runs once per request, then forwards the reply
        /// only while the cancel hint dialog is open.
        /// </summary>
        void Instance_OnCommandCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnCommandCancelReceviedCallBack;
            hintCancelVm?.Instance_OnReceviedCommandCallBack(req, unpacker);
        }
        ICommand _reOrderCmd;

        /// <summary>
        /// 指令修改
        /// </summary>
        public ICommand ReOrderCmd
        {
            get
            {
                if (_reOrderCmd == null)
                {
                    _reOrderCmd = new DelegateCommand(ReOrder);
                }
                return _reOrderCmd;
            }
        }

        /// <summary>
        /// 指令修改
        /// </summary>
        private void ReOrder()
        {
            if (SelectOrderInfos == null || SelectOrderInfos.Count == 0)
            {
                Alert("请选择指令记录再操作!");
                return;
            }

            //如果指令状态为未执行、部分执行的指令允许修改
            List<StockCommandInfo> canCelCmdInfos = SelectOrderInfos.Where(
                o => o.Command_status == "1" || o.Command_status == "2" || (o.Command_status == "3" && o.Execution_status != "3")
                ).ToList();

            if (canCelCmdInfos == null || canCelCmdInfos.Count == 0)
            {
                Alert("所选记录的状态均不符合修改操作！");
                return;
            }

            if (commandModifyInfoReps == null)
            {
                commandModifyInfoReps = new List<StockModifyCommandInfo>();
            }

            commandModifyInfoReps.Clear();

            // The confirm view model is created before the rows because each row is given its
            // ChangeOthersPrice.
            DlgRepurchaseCommandModifyConfirmViewMode viewModel = new DlgRepurchaseCommandModifyConfirmViewMode();

            foreach (StockCommandInfo stockCommandInfo in canCelCmdInfos)
            {
                var orderRsp = new StockModifyCommandInfo(stockCommandInfo, viewModel.ChangeOthersPrice);
                orderRsp.OrderMsg = "指令修改发送中...";
                // Each row's value step is the command's MinUnit.
                orderRsp.ValueChangeUnit = stockCommandInfo.MinUnit;
                commandModifyInfoReps.Add(orderRsp);
                orderRsp.IsChangeOthers = true;
            }

            viewModel.ShowCommandInfos(commandModifyInfoReps, commandModifyInfoReps.Count);
            //先弹窗口显示批量修改指令
            var result = ShowDialog<DlgBondCommandModifyConfirmView>(viewModel);

            //如果用户确认则发送修改指令
            if (result != true)
            {
                return;
            }

            // These edited entries, rather than commandModifyInfoReps, are handed to the hint
            // dialog and sent.
            var newcommandModifyInfo = viewModel.GetNewCommandInfo();

            hintModifyVm = new DlgRepurchaseCommandModifyHintViewModel();
            hintModifyVm.OnSendCommandInfo += OnSendModifyInfo;
            hintModifyVm.ShowOrderInfoRsps(newcommandModifyInfo, 0, 0);
            ShowDialog<DlgBondCommandModifyHintView>(hintModifyVm);
            hintModifyVm.OnSendCommandInfo -= OnSendModifyInfo;
            hintModifyVm = null;
            RefreshInfo();
        }

        /// <summary>
        /// Sends one modify request per row, carrying the new price, volume, time window and
        /// remark, with the command id as tag.
        /// </summary>
        void OnSendModifyInfo(List<StockModifyCommandInfo> orderInfos)
        {
            foreach (var orderInfo in orderInfos)
            {
                var operInfo = OperatorManager.Instance.GetOperatorInfo();
                var commandInfo = new ReqFunctdsecuL_3_3DTO(operInfo.CommonDTO);
                commandInfo.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(commandInfo.CommonDTO.func_code);
                commandInfo.comm_id = orderInfo.Command_id;
                commandInfo.comm_dir = orderInfo.Command_dir;

                commandInfo.comm_limit_price = (double)orderInfo.NewLimitPrice;
                commandInfo.comm_qty = (double)orderInfo.NewCommandVolume;
                commandInfo.comm_begin_date = orderInfo.NewBeginDate;
                commandInfo.comm_begin_time = orderInfo.NewBeginTime;
                commandInfo.comm_end_date = orderInfo.NewEndDate;
                commandInfo.comm_end_time = orderInfo.NewEndTime;
                commandInfo.OperatorID = orderInfo.OperatorID;
                // Amount is the new volume times the new price. For example, 1000 × 101.5 gives
                // 101500.
                commandInfo.comm_amt = (double)orderInfo.NewCommandVolume * (double)orderInfo.NewLimitPrice;

                //发送异步指令
                commandInfo.StrTag = orderInfo.Command_id.ToString();

                commandInfo.comm_remark_info = orderInfo.Comm_Remark_Info;


                operInfo.TradeLogic.AsyncSend(commandInfo, out string errorMsg, Instance_OnModifyReceviedCallBack);
            }
        }

        void Instance_OnModifyReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnModifyReceviedCallBack;
            hintModifyVm?.Instance_OnReceviedCommandCallBack(req, unpacker);
        }
        #endregion
        /// <summary>
        /// Subscribes to the data center events before loading the snapshot, so changes that arrive
        /// during the load are not lost. Any exception is logged and not rethrown.
        /// </summary>
        public bool Init()
        {
            bool bOk = false;
            try
            {
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied += InStockTradingDataCenter_OnStockCommandInfoRecevied;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate += InStockTradingDataCenter_OnStockCommandInfoUpdate;
                GetCommandInfos();
            }
            catch (Exception er)
            {
                LogHelper.Logger.Error("初始化界面数据出错：" + er.Message);
            }
            return bOk;
        }

        /// <summary>
        /// Applies one changed command under orderLock, then sets NeedUpdate.
        /// </summary>
        private void InStockTradingDataCenter_OnStockCommandInfoUpdate(StockCommandInfoModel obj)
        {
            lock (orderLock)
            {
                UpdateOldOrderInfo(obj);

                NeedUpdate = true;
            }
        }

        /// <summary>
        /// Applies a batch of received commands under orderLock, one by one, then sets NeedUpdate
        /// once.
        /// </summary>
        private void InStockTradingDataCenter_OnStockCommandInfoRecevied(List<StockCommandInfoModel> obj)
        {
            lock (orderLock)
            {

                foreach (var info in obj)
                {
                    UpdateOldOrderInfo(info);
                }

                NeedUpdate = true;
            }
        }

        /// <summary>
        /// Reads the whole command list from the data center under orderLock and keeps those
        /// FilterOrderInfo accepts. It then queues the replacement of OrderInfos on the dispatcher.
        /// The list is built into a local, so only the queued lambda uses it afterwards.
        /// </summary>
        void GetCommandInfos()
        {
            lock (orderLock)
            {
                List<StockCommandInfo> _orderInfos = new List<StockCommandInfo>();
                List<StockCommandInfoModel> _orderInfoModels = null;
                _orderInfoModels = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo();
                if (_orderInfoModels != null)
                {
                    foreach (var info in _orderInfoModels)
                    {
                        if (FilterOrderInfo(info))
                        {
                            StockCommandInfo _info = new StockCommandInfo(info);
                            _orderInfos.Add(_info);
                        }
                    }
                }

                Dispatcher.BeginInvoke(() =>
                {
                    // Newest commands first, by descending Command_id.
                    OrderInfos = new ObservableCollection<StockCommandInfo>(_orderInfos.OrderByDescending(p => p.Command_id));
                });

            }
        }

        /// <summary>
        /// Ignores any command whose oper way is not "19". A shown command is removed if it no
        /// longer passes the filter and updated otherwise. An unseen command that passes is added.
        /// </summary>
        private void UpdateOldOrderInfo(StockCommandInfoModel obj)
        {
            if (obj.Command_oper_way == "19")
            {
                // The lookup and the change both run on the UI thread, queued after any
                // replacement collection that GetCommandInfos has already queued.
                Dispatcher.BeginInvoke(() =>
                {
                    var findinfo = OrderInfos.FirstOrDefault(p => p.Command_id == obj.Command_id);
                    if (findinfo != null)
                    {
                        if (!FilterOrderInfo(obj))
                        {
                            OrderInfos.Remove(findinfo);
                        }
                        else
                        {
                            findinfo.Update(obj);
                        }

                    }
                    else
                    {
                        if (FilterOrderInfo(obj))
                        {
                            findinfo = new StockCommandInfo(obj);
                            // Index 0 is where the descending sort puts the highest ids.
                            OrderInfos.Insert(0, findinfo);
                        }
                    }
                });
                Dispatcher.BeginInvoke(() =>
                {
                    // Queued after the change so the grid totals include it.
                    gridView.CalculateAggregates();
                });
            }
        }
        /// <summary>
        /// Static, so one lock is shared by every instance of this view model.
        /// </summary>
        static readonly object orderLock = new object();

        public void RefreshInfo()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
        }

        /// <summary>
        /// 过滤订单条件
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        bool FilterOrderInfo(StockCommandInfoModel orderInfo)
        {
            //只接受操作方式为19的指令
            if (!string.IsNullOrWhiteSpace(orderInfo.Command_oper_way) && orderInfo.Command_oper_way != "19")
            {
                return false;
            }
            if (!IsTradCancelCheck)
            {
                //未勾选已撤指令时过滤已撤指令
                if (orderInfo.Command_status == "6" || orderInfo.Command_status == "5")
                {
                    return false;
                }
            }

            //未勾选执行中未全部成交指令时过滤此类指令
            if (!IsTradExeCheck && orderInfo.Command_status == "3" && orderInfo.Execution_status != "3")
            {
                return false;
            }
            //如果是否勾选返回全部成交指令并且订单成交状态为全部成交的情况下
            if (!IsTradDoneCheck && orderInfo.Execution_status == "3")
            {
                return false;
            }
            // Keeps only commands whose Command_operator text equals the current operator account.
            if (orderInfo.Command_operator.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
            {
                return false;
            }
            return true;

        }

        #region 重写
        /// <summary>
        /// Events are detached first so no update arrives during teardown. The flags are then saved
        /// before the base cleanup.
        /// </summary>
        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied -= InStockTradingDataCenter_OnStockCommandInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate -= InStockTradingDataCenter_OnStockCommandInfoUpdate;

            ForceToSave(null);
            base.UnInit();
        }
        #endregion
    }
}
