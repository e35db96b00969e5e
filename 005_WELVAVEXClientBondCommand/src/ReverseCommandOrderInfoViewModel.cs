/*
 * Backs a grid of the current operator's commands, keeps it in step with the stock trading data
 * center, and lets the user cancel or modify selected rows. Init hooks the data center's bulk and
 * single-record push events and loads a snapshot. Each change this class makes to OrderInfos is
 * posted to the UI thread through Dispatcher.BeginInvoke, and a static lock serialises the work
 * that feeds those posts. Three checkbox properties are loaded from and saved to the settings
 * object st, and through FilterOrderInfo they decide which records are shown. Cancel and modify
 * each show a confirm dialog, then a hint dialog whose send event fires one asynchronous request
 * per row and routes each reply back to that dialog.
 */
using WELVAVEX.Client.BondCommand.ParamDialog.View;
using WELVAVEX.Client.BondCommand.ParamDialog.ViewModel;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.MessageManager;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using WELVAVEX.Client.SetParamDlg;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.BondCommand
{
    public class ReverseCommandOrderInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// 方案设置ST
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// 用户方案设置配置码
        /// </summary>
        ConfigType configtype = ConfigType.配置码1116;
        private bool _isTradExeCheck;
        private bool isSelectDetail;
        /// <summary>
        /// Reused by every cancel action: cleared and refilled with one response row per eligible
        /// selected command each time.
        /// </summary>
        private List<StockCommandInfoRsp> commandCancelInfoReps;
        /// <summary>
        /// Non-null only while the cancel hint dialog is open; the reply callback forwards to it
        /// only then.
        /// </summary>
        DlgReverseCommandCancelHintViewModel hintCancelVm;
        private List<StockModifyCommandInfo> commandModifyInfoReps;
        /// <summary>
        /// Non-null only while the modify hint dialog is open; the modify reply callback checks it
        /// the same way.
        /// </summary>
        DlgReverseCommandModifyHintViewModel hintModifyVm;
        private List<StockCommandInfo> HintInfoList = new List<StockCommandInfo>();
        private ObservableCollection<StockCommandInfo> _selectedorderInfos;
        private bool _isTradCancelCheck;
        private bool _isTradDoneCheck;
        private ObservableCollection<StockCommandInfo> orderInfos = new ObservableCollection<StockCommandInfo>();
        private ICommand _orderSelectCmd;
        /// <summary>
        /// Set only by SetRadGridView; the column-setup and export actions both read it.
        /// </summary>
        private RadGridView gridView;
        private ICommand customColumnsCommand;
        private ICommand _exportDataCommand;
        private ICommand _doubleClickPositionCmd;
        private ICommand cancelOrderCommand;
        private ICommand _reOrderCmd;
        private ICommand _refreshCmd;
        /// <summary>
        /// Guard for RefreshInfo; false only while a query call is in progress.
        /// </summary>
        private bool isfinshed = true;

        /// <summary>
        /// Settings are loaded before IntSetConfig copies them into the checkboxes, and the
        /// StopWorkEventArg subscription lets a stop-work broadcast save them through ForceToSave.
        /// </summary>
        public ReverseCommandOrderInfoViewModel()
        {
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        /// <summary>
        /// 初始化配置
        /// </summary>
        private void IntSetConfig()
        {
            // When the server returns no settings, all three checkboxes stay false, so
            // FilterOrderInfo hides records of every status group that they control.
            if (st != null)
            {
                //已撤已废
                IsTradCancelCheck = st.IsCancel;
                //已执行未成交
                IsTradExeCheck = st.IsExecuteButNotTraded;
                //已全成。
                IsTradDoneCheck = st.IsAllTraded;
            }
        }

        /// <summary>
        /// 已执行未成交
        /// </summary>
        public bool IsTradExeCheck
        {
            get
            {
                return _isTradExeCheck;
            }

            set
            {
                SetProperty<bool>(ref _isTradExeCheck, value, "IsTradExeCheck");
            }
        }

        #region 保存方案设置

        /// <summary>
        /// 强制保存
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            // The argument is ignored, which lets UnInit pass null; the current checkbox values
            // overwrite those in st before the whole object is sent back under the same configtype
            // it was loaded with.
            st.IsCancel = IsTradCancelCheck;
            st.IsExecuteButNotTraded = IsTradExeCheck;
            st.IsAllTraded = IsTradDoneCheck;

            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        #endregion 保存方案设置
        /// <summary>
        /// This constructor first runs the default constructor, so st and the checkboxes are
        /// loaded and ForceToSave is subscribed before isSelectDetail is set. UnInit saves st
        /// under configtype.
        /// </summary>
        public ReverseCommandOrderInfoViewModel(bool isDetail = false) : this()
        {
            this.isSelectDetail = isDetail;
        }


        /// <summary>
        /// 指令列表
        /// </summary>
        public ObservableCollection<StockCommandInfo> OrderInfos
        {
            get
            {
                return orderInfos;
            }

            set
            {
                SetProperty<ObservableCollection<StockCommandInfo>>(ref orderInfos, value, "OrderInfos");
            }
        }

        /// <summary>
        /// 选中指令单列表
        /// </summary>
        public ObservableCollection<StockCommandInfo> SelectedOrderInfos
        {
            get
            {
                // Created lazily and has no setter, so the view and the cancel and modify actions
                // share this one instance.
                if (_selectedorderInfos == null)
                {
                    _selectedorderInfos = new ObservableCollection<StockCommandInfo>();
                }
                return _selectedorderInfos;
            }
        }

        /// <summary>
        /// 已撤已废
        /// </summary>
        public bool IsTradCancelCheck
        {
            get
            {
                return _isTradCancelCheck;
            }

            set
            {
                SetProperty<bool>(ref _isTradCancelCheck, value, "IsTradCancelCheck");
            }
        }

        /// <summary>
        /// 已全成
        /// </summary>
        public bool IsTradDoneCheck
        {
            get
            {
                return _isTradDoneCheck;
            }

            set
            {
                SetProperty<bool>(ref _isTradDoneCheck, value, "IsTradDoneCheck");
            }
        }

        /// <summary>
        /// 选择指令后的返回事件
        /// </summary>
        public ICommand OrderSelectCmd
        {
            get
            {
                if (_orderSelectCmd == null)
                {
                    // Executing this rebuilds the whole list through GetCommandInfos, so the
                    // current checkbox values are applied to every record again.
                    _orderSelectCmd = new DelegateCommand(GetCommandInfos);
                }
                return _orderSelectCmd;
            }
        }

        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            // The grid's columns are keyed by this view name; DoCustomColumn passes the same key
            // and grid to the column dialog.
            GridFieldManager.InitGridField("ReverseCommandOrderInfoView", gridView);
        }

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
            GridParamDlgViewModel dlg = new GridParamDlgViewModel("ReverseCommandOrderInfoView", gridView);
            ShowDialog<GridParamDlgView>(dlg);
        }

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
            GridViewExportHelper expHelper = new GridViewExportHelper();
            // Exports from gridView, which is set only by SetRadGridView.
            expHelper.Export(this.gridView, this);
        }

        /// <summary>
        /// 双击指令事件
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

        private void DBClickOrderInfo(object obj)
        {
        }

        /// <summary>
        /// 撤单
        /// </summary>
        public ICommand CancelSelectOrderCommand
        {
            get
            {
                if (cancelOrderCommand == null)
                {
                    cancelOrderCommand = new DelegateCommand(DoCancelSelectedOrderInfo);
                }
                return cancelOrderCommand;
            }
        }

        private void DoCancelSelectedOrderInfo()
        {
            if (SelectedOrderInfos == null || SelectedOrderInfos.Count == 0)
            {
                Alert("请选择指令记录再操作!");
                return;
            }

            // A row is eligible when its command status is 1, 7 or 2, or is 3 with an execution
            // status other than 3. For example, status 3 with execution 3 is dropped, while status
            // 3 with execution 1 is kept.
            List<StockCommandInfo> list = SelectedOrderInfos.Where(o => o.Command_status == "1" || o.Command_status == "7" || o.Command_status == "2" || (o.Command_status == "3" && o.Execution_status != "3")).ToList();

            if (list == null || list.Count == 0)
            {
                Alert("所选记录的状态均不符合撤销操作！");
                return;
            }

            if (commandCancelInfoReps == null)
            {
                commandCancelInfoReps = new List<StockCommandInfoRsp>();
            }
            // Cleared before refilling so rows from an earlier cancel are not sent again; each row
            // starts with the pending text in OrderMsg.
            commandCancelInfoReps.Clear();
            foreach (StockCommandInfo info in list)
            {
                commandCancelInfoReps.Add(new StockCommandInfoRsp(info) { OrderMsg = "指令撤销发送中..." });
            }

            DlgRepurchaseCommandCancelConfirmViewModel vm = new DlgRepurchaseCommandCancelConfirmViewModel();
            vm.ShowOrderInfoRsps(commandCancelInfoReps, commandCancelInfoReps.Count());
            // Anything but an explicit true, including a dialog closed with null, returns here
            // without sending.
            bool? confirmSend = ShowDialog<DlgBondCommandCancelConfirmView>(vm);
            if (confirmSend != true) return;

            hintCancelVm = new DlgReverseCommandCancelHintViewModel();
            // The send handler is attached only while the hint dialog is shown and is detached
            // once ShowDialog returns. hintCancelVm is then cleared, so the callback drops any
            // reply that arrives afterwards, and the list is requeried.
            hintCancelVm.OnSendCommandInfo += OnSendCancelInfo;
            hintCancelVm.ShowCommandInfoRsps(commandCancelInfoReps, 0, 0);
            ShowDialog<DlgBondCommandCancelHintView>(hintCancelVm);
            hintCancelVm.OnSendCommandInfo -= OnSendCancelInfo;
            hintCancelVm = null;
            RefreshInfo();
        }

        private void OnSendCancelInfo(List<StockCommandInfoRsp> orderInfos)
        {
            // Raised by the hint dialog's send event. Sends one cancel request per row without
            // waiting for replies, carrying the row's command id, exchange and operator, with the
            // id repeated as a string tag. Operator info is fetched again for each row.
            foreach (StockCommandInfoRsp info in orderInfos)
            {
                var unit = OperatorManager.Instance.GetOperatorInfo();
                var req = new ReqFunctdsecuL_3_2DTO(unit.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                req.comm_id = info.Command_id;
                req.is_withdraw = 1;   //0指撤单1指废单2均可
                req.exch_no = info.Exchange_no;
                req.OperatorID = info.OperatorID;
                req.StrTag = info.Command_id.ToString();
                string errInfo;
                unit.TradeLogic.AsyncSend(req, out errInfo, Instance_OnCommandCancelReceviedCallBack, 5000);
            }
        }

        private void Instance_OnCommandCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler is removed from the request first, so later raises on the same request
            // do not reach this method again. The reply then goes to the open hint dialog, if any.
            req.OnReceviedCallBack -= Instance_OnCommandCancelReceviedCallBack;
            if (hintCancelVm != null)
                hintCancelVm.Instance_OnReceviedCommandCallBack(req, unpacker);
        }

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

        private void ReOrder()
        {
            if (SelectedOrderInfos == null || SelectedOrderInfos.Count == 0)
            {
                Alert("请选择指令记录再操作!");
                return;
            }

            // Same eligibility as cancelling except that status 7 is left out, so a status 7 row
            // can be cancelled but not modified.
            List<StockCommandInfo> list = SelectedOrderInfos.Where(o => o.Command_status == "1" || o.Command_status == "2" || (o.Command_status == "3" && o.Execution_status != "3")).ToList();

            if (list == null || list.Count == 0)
            {
                Alert("所选记录的状态均不符合修改操作！");
                return;
            }

            if (commandModifyInfoReps == null)
            {
                commandModifyInfoReps = new List<StockModifyCommandInfo>();
            }
            commandModifyInfoReps.Clear();
            DlgReverseCommandModifyConfirmViewMode vm = new DlgReverseCommandModifyConfirmViewMode();
            foreach (StockCommandInfo info in list)
            {
                // Each row is bound to the confirm dialog's ChangeOthersPrice and gets a value
                // change unit of 10. IsChangeOthers is set after the row is added, on the same
                // object the list holds.
                var commandInfo = new StockModifyCommandInfo(info, vm.ChangeOthersPrice) { OrderMsg = "指令修改发送中..." };
                commandInfo.ValueChangeUnit = 10;
                commandModifyInfoReps.Add(commandInfo);
                commandInfo.IsChangeOthers = true;
            }
            vm.ShowCommandInfos(commandModifyInfoReps, commandModifyInfoReps.Count());
            bool? confirmSend = ShowDialog<DlgBondCommandModifyConfirmView>(vm);
            if (confirmSend != true) return;

            // The rows to send are taken from the confirm dialog after the user has edited them.
            List<StockModifyCommandInfo> orderInfos = vm.GetNewCommandInfo();

            hintModifyVm = new DlgReverseCommandModifyHintViewModel();
            // As with cancelling, the send handler is attached only while the hint dialog is
            // shown, and hintModifyVm is cleared afterwards so late replies are dropped.
            hintModifyVm.OnSendCommandInfo += OnSendModifyInfo;
            hintModifyVm.ShowOrderInfoRsps(orderInfos, 0, 0);
            ShowDialog<DlgBondCommandModifyHintView>(hintModifyVm);
            hintModifyVm.OnSendCommandInfo -= OnSendModifyInfo;
            hintModifyVm = null;
        }

        private void OnSendModifyInfo(List<StockModifyCommandInfo> orderInfos)
        {
            foreach (StockModifyCommandInfo info in orderInfos)
            {
                var unit = OperatorManager.Instance.GetOperatorInfo();
                var req = new ReqFunctdsecuL_3_3DTO(unit.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                // Each request takes the row's edited price, volume, begin and end date and time,
                // and remark, plus its original id, direction and operator.
                req.comm_id = info.Command_id;
                req.comm_dir = info.Command_dir;
                req.comm_limit_price = (double)info.NewLimitPrice;
                req.comm_qty = (double)info.NewCommandVolume;
                req.comm_begin_date = info.NewBeginDate;
                req.comm_begin_time = info.NewBeginTime;
                req.comm_end_date = info.NewEndDate;
                req.comm_end_time = info.NewEndTime;
                req.OperatorID = info.OperatorID;
                // The amount is the new volume times the new limit price; for example, 1000 at
                // 100.5 gives 100500.
                req.comm_amt = (double)info.NewCommandVolume * (double)info.NewLimitPrice;
                req.StrTag = info.Command_id.ToString();
                req.comm_remark_info = info.Comm_Remark_Info;
                string errInfo;
                unit.TradeLogic.AsyncSend(req, out errInfo, Instance_OnModifyReceviedCallBack, 5000);
            }
        }

        private void Instance_OnModifyReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches itself from the request before forwarding, in the same way as the cancel
            // callback.
            req.OnReceviedCallBack -= Instance_OnModifyReceviedCallBack;
            if (hintModifyVm != null)
                hintModifyVm.Instance_OnReceviedCommandCallBack(req, unpacker);
        }

        #region 刷新查询
        public ICommand RefreshCmd
        {
            get
            {
                if (_refreshCmd == null)
                {
                    _refreshCmd = new DelegateCommand(RefreshInfo);
                }
                return _refreshCmd;
            }
        }

        public void RefreshInfo()
        {
            try
            {
                //防止频繁点击搜索
                if (!isfinshed)
                {
                    return;
                }
                // The flag is cleared before querying and restored in finally, so it is true again
                // even when QueryStockCommandInfo throws. The query's return value is not used;
                // the list changes only through the pushes subscribed in Init and through
                // GetCommandInfos.
                isfinshed = false;
                var center = TraderDataCenterManager.Instance.InStockTradingDataCenter;
                center.QueryStockCommandInfo();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                isfinshed = true;
            }
        }
        #endregion
        public void Init()
        {
            // Handlers are attached before the snapshot is read, so a push that arrives in between
            // is still handled. UnInit detaches both.
            var center = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            center.OnStockCommandInfoRecevied += InStockTradingDataCenter_OnStockCommandInfoRecevied;
            center.OnStockCommandInfoUpdate += InStockTradingDataCenter_OnStockCommandInfoUpdate;
            GetCommandInfos();
        }
        /// <summary>
        /// Static, so every instance of this view model shares it. It serialises the two push
        /// handlers and GetCommandInfos, while the list itself changes later on the UI thread.
        /// </summary>
        private static readonly object orderLock = new object();
        private void InStockTradingDataCenter_OnStockCommandInfoUpdate(StockCommandInfoModel obj)
        {
            try
            {
                lock (orderLock)
                {
                    UpdateOldOrderInfo(obj);
                    // Sets the base class NeedUpdate flag after each handled single push.
                    NeedUpdate = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex.Message);
            }
        }

        private void InStockTradingDataCenter_OnStockCommandInfoRecevied(List<StockCommandInfoModel> obj)
        {
            try
            {
                lock (orderLock)
                {
                    // Each record in a bulk push takes the same per-record path as a single
                    // update. An exception raised here is logged and not rethrown.
                    foreach (StockCommandInfoModel info in obj)
                    {
                        UpdateOldOrderInfo(info);
                    }
                    NeedUpdate = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex.Message);
            }
        }
        /// <summary>
        /// 获取指令列表
        /// </summary>
        private void GetCommandInfos()
        {
            lock (orderLock)
            {
                // Builds the filtered list on the calling thread, then on the UI thread replaces
                // OrderInfos with a new collection sorted by Command_id descending; ids 5, 9, 7
                // become 9, 7, 5. Replacing the collection goes through the property setter, so
                // change notification is raised.
                List<StockCommandInfo> _orderInfos = new List<StockCommandInfo>();
                List<StockCommandInfoModel> commandInfos = null;
                commandInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo();
                if (commandInfos != null)
                {
                    foreach (StockCommandInfoModel order in commandInfos)
                    {
                        if (!FilterOrderInfo(order))//过滤
                        {
                            continue;
                        }
                        StockCommandInfo info = new StockCommandInfo(order);
                        _orderInfos.Add(info);
                    }
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    OrderInfos = new ObservableCollection<StockCommandInfo>(_orderInfos.OrderByDescending(p => p.Command_id));
                }));
            }
        }

        private void UpdateOldOrderInfo(StockCommandInfoModel obj)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
            try
            {
                // Only records with oper way 18 and direction 4 are considered. Others are ignored
                // even though FilterOrderInfo would also accept an empty oper way.
                if (obj.Command_oper_way == "18" && obj.Command_dir == 4)
                {
                    // This body runs on the UI thread, where every change to OrderInfos is made.
                    StockCommandInfo findinfo = OrderInfos.FirstOrDefault(p => p.Command_id == obj.Command_id);
                    if (findinfo != null)
                    {
                        // An existing row that no longer passes the filter is removed, for example
                        // when its execution status turns 3 while IsTradDoneCheck is off.
                        // Otherwise it is updated in place.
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
                        // A record not yet listed is added only if it passes the filter. It goes
                        // to the top, which matches the descending order only when its id is the
                        // largest.
                        if (FilterOrderInfo(obj))
                        {
                            findinfo = new StockCommandInfo(obj);
                            // The row is inserted at once, so it is in the list before a later
                            // push for the same id looks it up, and no duplicate is added.
                            OrderInfos.Insert(0, findinfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex.Message);
            }
            }));
        }

        #region 过滤实时推送过来的委托单
        /// <summary>
        /// Returns true when a record should be shown. The checks run in order: a non-empty oper
        /// way other than 18 is rejected; statuses 5 and 6 need IsTradCancelCheck; status 3 with
        /// execution not 3 needs IsTradExeCheck; execution 3 needs IsTradDoneCheck. For example,
        /// status 3 with execution 3 and only IsTradExeCheck on passes the third check but fails
        /// the fourth.
        /// </summary>
        private bool FilterOrderInfo(StockCommandInfoModel orderInfo)
        {
            if (!string.IsNullOrWhiteSpace(orderInfo.Command_oper_way) && orderInfo.Command_oper_way != "18")
            {
                return false;
            }

            if (!IsTradCancelCheck)
            {
                if (orderInfo.Command_status == "6" || orderInfo.Command_status == "5")
                {
                    return false;
                }
            }
            if (!IsTradExeCheck)
            {
                if (orderInfo.Command_status == "3" && orderInfo.Execution_status != "3")
                {
                    return false;
                }
            }
            if (!IsTradDoneCheck)
            {
                //全成
                if (orderInfo.Execution_status == "3")
                {
                    return false;
                }
            }
            // Last check: the record's operator, compared as a string, must equal the logged-in
            // operator account, so other operators' records are hidden whatever the checkboxes
            // say.
            if (orderInfo.Command_operator.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
            {
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Every subscription is removed before the final save, so no push or stop-work event
        /// reaches this instance after its settings are written.
        /// </summary>
        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);

            var center = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            center.OnStockCommandInfoRecevied -= InStockTradingDataCenter_OnStockCommandInfoRecevied;
            center.OnStockCommandInfoUpdate -= InStockTradingDataCenter_OnStockCommandInfoUpdate;
            ForceToSave(null);
            base.UnInit();
        }
    }
}
