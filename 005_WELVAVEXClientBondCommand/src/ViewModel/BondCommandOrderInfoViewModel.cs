/*
 * Backs a grid of bond execution instructions for the signed-in operator, with cancel, modify,
 * refresh, export and column-setup commands. Init subscribes to the trading data center and loads
 * a snapshot through GetCommandInfos; later pushes go through UpdateOldOrderInfo, and both paths
 * use FilterOrderInfo and the static orderLock. Every change to OrderInfos is queued to the UI
 * dispatcher. Cancel and modify open a confirm dialog and then a hint dialog, whose
 * OnSendCommandInfo event sends the async requests and whose replies come back while the hint view
 * model field is set. The three status check boxes are loaded when the object is built and saved
 * on UnInit or a StopWorkEventArg.
 */
using WELVAVEX.Client.ContractCode;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Telerik.Windows.Controls;
using WELVAVEX.Client.TradingInfo;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;
using System.Linq;
using LDsdkDefineEx;
using WELVAVEX.Client.MessageManager;
using Telerik.Windows.Data;
using System.Windows.Input;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.BondCommand.ViewModel
{
    /// <summary>
    /// 股票条件单列表
    /// </summary>
    public class BondCommandOrderInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// When false, FilterOrderInfo hides rows whose Command_status is "3" and whose
        /// Execution_status is not "3".
        /// </summary>
        private bool _isTradExeCheck = false;
        /// <summary>
        /// Null until SetRadGridView runs; the column dialog, the export and the aggregate refresh
        /// all use it.
        /// </summary>
        private RadGridView gridView;

        /// <summary>
        /// Reused for each cancel: it is cleared and refilled with the eligible rows every time
        /// before the confirm dialog opens.
        /// </summary>
        private List<StockCommandInfoRsp> commandCancelInfoReps;
        /// <summary>
        /// Set only while the cancel hint dialog is being shown; the cancel callback forwards
        /// replies only when this is not null.
        /// </summary>
        private BondCommand.ParamDialog.ViewModel.DlgBondCommandCancelHintViewModel hintCancelVm;

        /// <summary>
        /// Reused for each modify, like commandCancelInfoReps.
        /// </summary>
        private List<StockModifyCommandInfo> commandModifyInfoReps;
        /// <summary>
        /// Set only while the modify hint dialog is being shown, so modify replies that arrive
        /// after it is cleared are dropped.
        /// </summary>
        private BondCommand.ParamDialog.ViewModel.DlgBondCommandModifyHintViewModel hintModifyVm;

        public BondCommandOrderInfoViewModel()
        {
            //加载配置
            st = SetupTemplateHelper.LoadFromServer(configtype);
            // Field initializers run before this body, so configtype is already set for the load
            // above. If the load returns null, the three check boxes keep their false defaults.
            IntSetConfig();

            //注册事件
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        private void IntSetConfig()
        {
            // Copies the saved flags into the bound properties; the filter reads these properties,
            // not st.
            if (st != null)
            {
                this.IsTradCancelCheck = st.IsCancel;
                this.IsTradExeCheck = st.IsExecuteButNotTraded;
                this.IsTradDoneCheck = st.IsAllTraded;
            }
        }

        /// <summary>
        /// Writes the current check-box states back into st and stores them under the same
        /// configtype used for loading.
        /// </summary>
        public void SaveSetConfig()
        {
            st.IsCancel = this.IsTradCancelCheck;
            st.IsExecuteButNotTraded = this.IsTradExeCheck;
            st.IsAllTraded = this.IsTradDoneCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set { SetProperty(ref _isTradExeCheck, value); }
        }
        /// <summary>
        /// Replaced in the constructor by the template loaded from the server.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        private ConfigType configtype = ConfigType.BondCommandOrderInfo;

        //强制存盘
        private void ForceToSave(StopWorkEventArg obj)
        {
            // Runs on a StopWorkEventArg so the filter settings are stored even if UnInit is never
            // called.
            SaveSetConfig();
        }

        private List<StockCommandInfo> HintInfoList = new List<StockCommandInfo>();

        /// <summary>
        /// Whole-list loads replace this instance through the setter; push updates add, update or
        /// remove items in it on the dispatcher.
        /// </summary>
        private ObservableCollection<StockCommandInfo> orderInfos = new ObservableCollection<StockCommandInfo>();
        public ObservableCollection<StockCommandInfo> OrderInfos
        {
            get { return orderInfos; }
            set { SetProperty(ref orderInfos, value); }
        }

        /// <summary>
        /// Read-only: the reference never changes, and cancel and modify read whatever the grid
        /// selection has put into it.
        /// </summary>
        public ObservableCollection<StockCommandInfo> SelectOrderInfos
        {
            get { return _selectorderInfos; }
        }

        private bool _isTradCancelCheck = false;
        /// <summary>
        /// When false, FilterOrderInfo hides rows with Command_status "5" or "6".
        /// </summary>
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set { SetProperty(ref _isTradCancelCheck, value);}
        }
        private bool _isTradDoneCheck = false;
        /// <summary>
        /// When false, FilterOrderInfo hides rows whose Execution_status is "3" (execution
        /// complete).
        /// </summary>
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set { SetProperty(ref _isTradDoneCheck, value); }
        }

        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // The grid is registered under the key "BondCommandOrderInfoView", and DoCustomColumn
            // uses the same key so the column settings match.
            GridFieldManager.InitGridField("BondCommandOrderInfoView", gridView);
        }

        private ICommand customColumnsCommand;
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

        private void DoCustomColumn()
        {
            // Opens the column settings dialog for the same grid key and grid instance.
            GridParamDlgViewModel vm = new GridParamDlgViewModel("BondCommandOrderInfoView", gridView);
            ShowDialog<GridParamDlgView>(vm);
        }

        private ICommand _exportDataCommand;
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

        private void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            // Exports whatever the grid currently shows, so the output follows the active filters
            // and columns.
            helper.Export(gridView, this);
        }

        private ICommand _doubleClickPositionCmd;

        /// <summary>
        /// 双击撤单
        /// </summary>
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

        /// <summary>
        /// The command parameter is the double-clicked row. It is cast straight to StockCommandInfo
        /// and sent through the same cancel path as a button cancel on a single row.
        /// </summary>
        private void DBClickOrderInfo(object obj)
        {
            if (obj == null)
            {
                this.Alert("请选择指令记录再操作!");
                return;
            }
            this.CancelSelectedInfos(new List<StockCommandInfo> { (StockCommandInfo)obj });
        }

        private ICommand cancelOrderBySelectCommand;

        /// <summary>
        /// 选中撤单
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

        private void DoCancelSelectedOrderInfo()
        {
            // Checks whether the selection is empty. ToList below takes a snapshot, so later
            // selection changes do not affect this cancel.
            if (SelectOrderInfos == null || SelectOrderInfos.Count == 0)
            {
                this.Alert("请选择指令记录再操作!");
                return;
            }
            this.CancelSelectedInfos(SelectOrderInfos.ToList());
        }

        //双击和撤单点击都进入这个函数
        private void CancelSelectedInfos(List<StockCommandInfo> list)
        {
            // A row can be cancelled if its status is "1", "2" or "7", or "3" with execution not
            // complete. For example, status "3" with execution "1" passes, and status "3" with
            // execution "3" does not. The modify check in ReOrder accepts the same states except
            // "7".
            List<StockCommandInfo> _comInfos = list.Where(o => o.Command_status == "1" || o.Command_status == "2" || o.Command_status == "7" || (o.Command_status == "3" && o.Execution_status != "3")).ToList();
            if (_comInfos == null || _comInfos.Count == 0)
            {
                this.Alert("所选记录的状态均不符合撤销操作！");
                return;
            }

            if (commandCancelInfoReps == null)
            {
                commandCancelInfoReps = new List<StockCommandInfoRsp>();
            }
            // Clears the list so rows from an earlier cancel do not show up again.
            commandCancelInfoReps.Clear();

            foreach (StockCommandInfo stockOrder in _comInfos)
            {
                commandCancelInfoReps.Add(new StockCommandInfoRsp(stockOrder) { OrderMsg = "指令撤销发送中..." });
            }

            BondCommand.ParamDialog.ViewModel.DlgBondCommandCancelConfirmViewModel confirmVm = new ParamDialog.ViewModel.DlgBondCommandCancelConfirmViewModel();
            // The confirm dialog gets the whole list and its count; a cancel there leaves the
            // instructions untouched.
            confirmVm.ShowOrderInfoRsps(commandCancelInfoReps, commandCancelInfoReps.Count);
            bool? r = ShowDialog<ParamDialog.View.DlgBondCommandCancelConfirmView>(confirmVm);
            if (r == true)
            {
                hintCancelVm = new ParamDialog.ViewModel.DlgBondCommandCancelHintViewModel();
                // The handler is attached only for the life of the hint dialog. Once ShowDialog
                // returns, it is detached and the field is nulled, so later replies are ignored.
                hintCancelVm.OnSendCommandInfo += OnSendCancelInfo;
                hintCancelVm.ShowCommandInfoRsps(commandCancelInfoReps, 0, 0);
                ShowDialog<ParamDialog.View.DlgBondCommandCancelHintView>(hintCancelVm);
                hintCancelVm.OnSendCommandInfo -= OnSendCancelInfo;
                hintCancelVm = null;
            }
        }

        private void OnSendCancelInfo(List<StockCommandInfoRsp> orderInfos)
        {
            // Sends one withdraw request per row; the operator and its common DTO are read again
            // for each row.
            foreach (StockCommandInfoRsp tmpinfo in orderInfos)
            {
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_3_2DTO req = new ReqFunctdsecuL_3_2DTO(op.CommonDTO);
                // The menu number is looked up from the DTO's own function code, not fixed here.
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                req.comm_id = tmpinfo.Command_id;
                req.is_withdraw = 1;
                req.exch_no = tmpinfo.Exchange_no;
                req.OperatorID = tmpinfo.OperatorID;
                // The command id is carried as text in StrTag alongside the request.
                req.StrTag = tmpinfo.Command_id.ToString();
                string msg;
                // AsyncSend reports through the callback. The msg output is not checked, so
                // failures show only through whatever the callback delivers.
                op.TradeLogic.AsyncSend(req, out msg, Instance_OnCommandCancelReceviedCallBack, 5000);
            }
        }

        void Instance_OnCommandCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            //ODT1618 收到onPushed回报之后 也会收到回调函数超时的消息  所以这里把回调函数注销  避免超时消息回到错误的listbox中
            req.OnReceviedCallBack -= this.Instance_OnCommandCancelReceviedCallBack;
            // Only replies that arrive while the cancel hint dialog is set are shown; others are
            // dropped after the handler detaches.
            if (hintCancelVm != null)
            {
                hintCancelVm.Instance_OnReceviedCommandCallBack(req, unpacker);
            }
        }

        private ICommand refreshOrderInfoCmd;
        public ICommand RefreshOrderInfoCmd
        {
            get
            {
                if (refreshOrderInfoCmd == null)
                {
                    refreshOrderInfoCmd = new DelegateCommand(() =>
                    {
                        // Starts a server query. Its results are not read here, so the grid
                        // changes only through the data-center events or GetCommandInfos.
                        RefreshInfo();
                    });
                }
                return refreshOrderInfoCmd;
            }
        }

        private bool isfinshed = true;
        public void RefreshInfo()
        {
            try
            {
                // isfinshed is reset in finally, so this guard skips only a call made while
                // QueryStockCommandInfo is still running.
                if (!isfinshed)
                {
                    return;
                }

                isfinshed = false;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                isfinshed = true;
            }
        }

        private ICommand _orderSelectCmd;
        public ICommand OrderSelectCmd
        {
            get
            {
                if (_orderSelectCmd == null)
                {
                    // Rebuilds the whole list from the data center cache with the current
                    // check-box filters applied.
                    _orderSelectCmd = new DelegateCommand(() => {
                        GetCommandInfos();
                    });
                }
                return _orderSelectCmd;
            }
        }

        private ICommand _reOrderCmd;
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

        //修改  双击修改搬过来的  故需检查是否能修改
        private void ReOrder()
        {
            // Checks the selection before the status filter below; an empty selection and an
            // ineligible selection give different alerts.
            if (SelectOrderInfos == null || SelectOrderInfos.Count == 0)
            {
                this.Alert("请选择指令记录再操作!");
                return;
            }

            // Eligible states are "1", "2", or "3" with execution not "3"; unlike cancel, status
            // "7" is not allowed here.
            List<StockCommandInfo> list = SelectOrderInfos.Where(o => o.Command_status == "1" || o.Command_status == "2" || (o.Command_status == "3" && o.Execution_status != "3")).ToList();

            if (list == null || list.Count == 0)
            {
                this.Alert("所选记录的状态均不符合修改操作！");
                return;
            }

            if (commandModifyInfoReps == null)
            {
                commandModifyInfoReps = new List<StockModifyCommandInfo>();
            }
            commandModifyInfoReps.Clear();

            BondCommand.ParamDialog.ViewModel.DlgBondCommandModifyConfirmViewModel modifyVm = new ParamDialog.ViewModel.DlgBondCommandModifyConfirmViewModel();
            foreach (StockCommandInfo stockOrder in list)
            {
                // Each row is given the dialog's ChangeOthersPrice and marked IsChangeOthers, so
                // the confirm dialog can change the other selected rows together.
                StockModifyCommandInfo newInfo = new StockModifyCommandInfo(stockOrder, modifyVm.ChangeOthersPrice) { OrderMsg = "指令修改发送中..." };
                commandModifyInfoReps.Add(newInfo);
                newInfo.IsChangeOthers = true;
            }
            modifyVm.ShowCommandInfos(commandModifyInfoReps, commandModifyInfoReps.Count, WELVAVEX.Client.Commom.Enums.ClientType.BondCommand);
            bool? r = ShowDialog<BondCommand.ParamDialog.View.DlgBondCommandModifyConfirmView>(modifyVm);
            if (r == true)
            {
                // The rows that are sent are those the confirm dialog gives back, carrying the
                // edited values, not commandModifyInfoReps itself.
                List<StockModifyCommandInfo> vinfos = modifyVm.GetNewCommandInfo();
                hintModifyVm = new ParamDialog.ViewModel.DlgBondCommandModifyHintViewModel();
                // The handler is attached only for the life of the modify hint dialog, like the
                // cancel flow.
                hintModifyVm.OnSendCommandInfo += OnSendModifyInfo;
                hintModifyVm.ShowOrderInfoRsps(vinfos, 0, 0);
                ShowDialog<BondCommand.ParamDialog.View.DlgBondCommandModifyHintView>(hintModifyVm);
                hintModifyVm.OnSendCommandInfo -= OnSendModifyInfo;
                hintModifyVm = null;
            }
        }

        private void OnSendModifyInfo(List<StockModifyCommandInfo> orderInfos)
        {
            // Sends one modify request per row, with the new price, volume and time window taken
            // from the row.
            foreach (StockModifyCommandInfo tmpinfo in orderInfos)
            {
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_3_3DTO req = new ReqFunctdsecuL_3_3DTO(op.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                req.comm_id = tmpinfo.Command_id;
                req.comm_dir = tmpinfo.Command_dir;
                req.comm_limit_price = (double)tmpinfo.NewLimitPrice;
                req.comm_qty = (double)tmpinfo.NewCommandVolume;
                req.comm_begin_date = tmpinfo.NewBeginDate;
                req.comm_begin_time = tmpinfo.NewBeginTime;
                req.comm_end_date = tmpinfo.NewEndDate;
                req.comm_end_time = tmpinfo.NewEndTime;
                req.OperatorID = tmpinfo.OperatorID;
                // The amount is the new volume times the new limit price, both as double; for
                // example, 1000 × 101.5 gives 101500.
                req.comm_amt = (double)tmpinfo.NewCommandVolume * (double)tmpinfo.NewLimitPrice;
                req.StrTag = tmpinfo.Command_id.ToString();
                req.comm_remark_info = tmpinfo.Comm_Remark_Info;

                string msg;
                // Replies go to Instance_OnModifyReceviedCallBack.
                op.TradeLogic.AsyncSend(req, out msg, Instance_OnModifyReceviedCallBack, 5000);
            }
        }

        void Instance_OnModifyReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            //ODT1618 收到onPushed回报之后 也会收到回调函数超时的消息  所以这里把回调函数注销  避免超时消息回到错误的listbox中
            req.OnReceviedCallBack -= this.Instance_OnModifyReceviedCallBack;
            // Modify replies are shown only while the modify hint dialog is set.
            if (hintModifyVm != null)
            {
                hintModifyVm.Instance_OnReceviedCommandCallBack(req, unpacker);
            }
        }



        /// <summary>
        /// Must be called before live updates reach the grid. It subscribes to both data-center
        /// events and then loads a snapshot, and any exception in these steps is swallowed.
        /// </summary>
        public bool Init()
        {
            bool result = false;
            try
            {
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied += InStockTradingDataCenter_OnStockCommandInfoRecevied;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate += InStockTradingDataCenter_OnStockCommandInfoUpdate;
                GetCommandInfos();
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// orderLock is static, so this handler and GetCommandInfos block each other across every
        /// instance of this view model.
        /// </summary>
        private void InStockTradingDataCenter_OnStockCommandInfoUpdate(StockCommandInfoModel obj)
        {
            lock (orderLock)
            {
                UpdateOldOrderInfo(obj);
            }
        }

        /// <summary>
        /// A batch is applied one item at a time under a single lock, using the same insert, update
        /// or remove rules as a single push.
        /// </summary>
        private void InStockTradingDataCenter_OnStockCommandInfoRecevied(List<StockCommandInfoModel> obj)
        {
            lock (orderLock)
            {
                foreach (StockCommandInfoModel item in obj)
                {
                    UpdateOldOrderInfo(item);
                }
            }
        }

        /// <summary>
        /// Builds the filtered list under the lock from the data center's cached commands. Nothing
        /// reaches the UI until the dispatcher swaps in the new collection.
        /// </summary>
        private void GetCommandInfos()
        {
            try
            {
                lock (orderLock)
                {
                    List<StockCommandInfo> _orderInfos = new List<StockCommandInfo>();
                    List<StockCommandInfoModel> list = null;
                    list = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo();
                    // A null result from the data center produces an empty grid instead of an
                    // error.
                    if (list != null)
                    {
                        foreach (StockCommandInfoModel tmpinfo in list)
                        {
                            if (FilterOrderInfo(tmpinfo))
                            {
                                StockCommandInfo _info = new StockCommandInfo(tmpinfo);
                                _orderInfos.Add(_info);
                            }
                        }
                    }

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Sorts newest command id first; for example, ids 5, 12 and 9 are shown as
                        // 12, 9, 5. The collection is replaced through the setter, not cleared in
                        // place.
                        OrderInfos = new ObservableCollection<StockCommandInfo>(_orderInfos.OrderByDescending(p => p.Command_id));
                    }), "GetCommandInfos");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only execution instructions are handled, and there are three cases. A row already shown
        /// is removed if it now fails the filter, or updated in place if it passes. A command not
        /// yet shown is added only if it passes the filter.
        /// </summary>
        private void UpdateOldOrderInfo(StockCommandInfoModel obj)
        {
            if (obj.Command_oper_way == "17")//FIX_OPER_WAY_EXECUTIVE
            {
                // This lookup runs on the caller's thread, before any queued dispatcher work is
                // done.
                StockCommandInfo findinfo = OrderInfos.FirstOrDefault(p => p.Command_id == obj.Command_id);

                if (findinfo != null)
                {
                    // For example, a row shown while IsTradDoneCheck is off leaves the grid when
                    // its Execution_status turns "3".
                    if (!FilterOrderInfo(obj))
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            OrderInfos.Remove(findinfo);
                        }), "UpdateOldOrderInfo");
                        return;
                    }

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        findinfo.Update(obj);
                    }), "UpdateOldOrderInfo");

                    // Updates in place change values that feed the grid aggregates, so they are
                    // recomputed here.
                    UpdateCalculateAggregates(gridView);
                    return;
                }

                if (FilterOrderInfo(obj))
                {
                    findinfo = new StockCommandInfo(obj);

                    // New instructions go to the top, which matches the descending command-id
                    // order used on a full load. The insert is queued to the UI thread, and a row
                    // already queued for the same command id is updated instead.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        StockCommandInfo shown = OrderInfos.FirstOrDefault(p => p.Command_id == obj.Command_id);
                        if (shown == null)
                        {
                            OrderInfos.Insert(0, findinfo);
                        }
                        else
                        {
                            shown.Update(obj);
                        }
                    }), "UpdateOldOrderInfo");
                }
            }
        }

        /// <summary>
        /// 过滤无效的状态值,和用户的设置过滤函数
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns>是否添加到List中</returns>
        private bool FilterOrderInfo(StockCommandInfoModel orderInfo)
        {
            // 只显示执行指令状态有效的
            if ((!string.IsNullOrWhiteSpace(orderInfo.Command_oper_way)) &&
               orderInfo.Command_oper_way !=
               "17")
                return false;

            // A blank Command_oper_way passes the oper-way check above; the checks below then run
            // in order, and the first one that fails rejects the row.
            if (!IsTradCancelCheck)
            {
                if (orderInfo.Command_status == "6" ||
                    orderInfo.Command_status == "5"
                    )
                {
                    return false;
                }
            }

            // A row with status "3" and execution "3" passes this check but is still rejected
            // below by the completed check if IsTradDoneCheck is off.
            if (!IsTradExeCheck)
            {
                if (orderInfo.Command_status == "3" &&
                    orderInfo.Execution_status != "3")
                {
                    return false;
                }
            }

            if (!IsTradDoneCheck)
            {
                if (orderInfo.Execution_status == "3")//执行完成
                {
                    return false;
                }
            }

            // Only the current operator's own instructions are kept, compared as text against the
            // operator account.
            if (orderInfo.Command_operator.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Detaches the stop-work and data-center handlers first, so no push can arrive while the
        /// settings are being saved.
        /// </summary>
        public override void UnInit()
        {
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied -= InStockTradingDataCenter_OnStockCommandInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate -= InStockTradingDataCenter_OnStockCommandInfoUpdate;
            SaveSetConfig();
            base.UnInit();
        }

        /// <summary>
        /// Shared by every instance, so windows of this type serialize their list rebuilds and push
        /// handling.
        /// </summary>
        private readonly static object orderLock = new object();

        /// <summary>
        /// Filled by the grid selection; cancel and modify copy its contents before using them.
        /// </summary>
        private ObservableCollection<StockCommandInfo> _selectorderInfos = new ObservableCollection<StockCommandInfo>();
    }
}
