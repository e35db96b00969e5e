/*
 * Backs the pledged-bond instruction list. It keeps an ObservableCollection of instructions taken
 * from the stock trading data center, filtered to operating way "22", to the current operator and
 * to three status checkboxes, and it offers cancel, modify, refresh, export and column-setup
 * commands. Init fills the list and subscribes to data-center events; after that, receive and
 * update events merge changes into the list under a static lock and marshal collection changes
 * onto the dispatcher. Cancel and modify each show a confirm dialog, then a hint dialog whose
 * OnSendCommandInfo event sends one async request per instruction and whose view model gets each
 * reply. The checkbox states are loaded from a server template at construction and saved back on a
 * stop-work event or in UnInit.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Input;

using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.BondCommand.ParamDialog.View;
using WELVAVEX.Client.BondCommand.ParamDialog.ViewModel;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.BondCommand.ViewModel
{
    /// <summary>
    /// 质押债指令主界面 ：指令列表
    /// </summary>
    public class ImpawnBondCommandOrderInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Template holding the three checkbox states. The constructor replaces it with the copy
        /// loaded from the server, and ForceToSave writes it back.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();

        /// <summary>
        /// Key under which the template is both loaded and saved.
        /// </summary>
        ConfigType configtype = ConfigType.ImpawnBondCommandOrderInfoConfig;

        bool _isTradExeCheck;
        /// <summary>
        /// When false, FilterOrderInfo hides instructions in status "3" whose execution status is
        /// not "3". The code's own comment calls these partly traded.
        /// </summary>
        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set
            {
                this.SetProperty(ref _isTradExeCheck, value, () => this.IsTradExeCheck);
            }
        }

        public ImpawnBondCommandOrderInfoViewModel()
        {


            // Loading comes before IntSetConfig so the checkboxes start from the saved values. If
            // the result is null, all three flags stay false.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            // Saves the checkbox states whenever a StopWorkEventArg is published. UnInit removes
            // this subscription.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);



        }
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
        /// Copies the three checkbox flags into the template and sends it to the server. The
        /// argument is never read, which is why UnInit can call this with null.
        /// </summary>
        void ForceToSave(StopWorkEventArg obj)
        {


            st.IsCancel = IsTradCancelCheck;
            st.IsExecuteButNotTraded = IsTradExeCheck;
            st.IsAllTraded = IsTradDoneCheck;

            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }


        ObservableCollection<StockCommandInfo> orderInfos = new ObservableCollection<StockCommandInfo>();
        public ObservableCollection<StockCommandInfo> OrderInfos
        {
            get { return orderInfos; }
            set { this.SetProperty(ref orderInfos, value, () => this.OrderInfos); }
        }

        ObservableCollection<StockCommandInfo> _selectorderInfos = new ObservableCollection<StockCommandInfo>();
        /// <summary>
        /// Has no setter, so one collection instance stays bound for the life of the view model.
        /// The cancel and modify commands read the current selection from it.
        /// </summary>
        public ObservableCollection<StockCommandInfo> SelectOrderInfos
        {
            get { return _selectorderInfos; }
        }

        bool _isTradCancelCheck;
        /// <summary>
        /// When false, FilterOrderInfo filters out instructions in status "5" or "6".
        /// </summary>
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set
            {
                this.SetProperty(ref _isTradCancelCheck, value, () => this.IsTradCancelCheck);
            }
        }

        bool _isTradDoneCheck;
        /// <summary>
        /// When false, FilterOrderInfo filters out instructions whose execution status is "3",
        /// whatever their command status.
        /// </summary>
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set
            {
                this.SetProperty(ref _isTradDoneCheck, value, () => this.IsTradDoneCheck);
            }
        }

        RadGridView gridView;
        /// <summary>
        /// Stores the grid that the column and export commands later act on, and applies the column
        /// settings kept under the view key "ImpawnBondCommandOrderInfoView".
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;

            GridFieldManager.InitGridField("ImpawnBondCommandOrderInfoView", gridView);

        }

        ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                // Created on first access and reused afterwards; the other command properties
                // follow the same pattern.
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        void DoCustomColumn()
        {
            // Opens the column settings dialog for the same view key and grid that SetRadGridView
            // uses.
            var viewmodel = new GridParamDlgViewModel("ImpawnBondCommandOrderInfoView", gridView);
            ShowDialog<GridParamDlgView>(viewmodel);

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
            new GridViewExportHelper().Export(gridView, this);
        }

        ICommand _doubleClickPositionCmd;
        public ICommand DoubleClickPositionCmd
        {
            get
            {
                if (_doubleClickPositionCmd == null)
                {
                    _doubleClickPositionCmd = new DelegateCommand<Object>(DBClickOrderInfo);
                }
                return _doubleClickPositionCmd;
            }
        }

        void DBClickOrderInfo(Object obj)
        {


        }
        #region 撤单

        ICommand cancelOrderBySelectCommand;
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
        /// Reused across cancel runs and cleared each time. The same list instance goes to both the
        /// confirm dialog and the hint dialog.
        /// </summary>
        List<StockCommandInfoRsp> commandCancelInfoReps;

        /// <summary>
        /// Non-null only while the cancel hint dialog is open. The reply callback uses it to route
        /// each reply.
        /// </summary>
        DlgBondCommandCancelHintViewModel hintCancelVm;
        /// <summary>
        /// Filters the selection to cancellable instructions, asks for confirmation, then shows the
        /// hint dialog that drives sending. It stops with an alert if nothing is selected or
        /// nothing qualifies.
        /// </summary>
        void DoCancelSelectedOrderInfo()
        {
            if (SelectOrderInfos == null || SelectOrderInfos.Count == 0)
            {
                Alert("请选择指令记录再操作!");
                return;
            }
            // Cancellable statuses are "1", "7" and "2", plus "3" unless the execution status is
            // "3". For example, status "3" with execution "2" is kept, while status "3" with
            // execution "3" is dropped. Selected rows that do not match are left out without
            // notice.
            var filterOrders = SelectOrderInfos.Where(o => o.Command_status == "1" || o.Command_status == "7" || o.Command_status == "2" || (o.Command_status == "3" && o.Execution_status != "3")).ToList();
            if (filterOrders == null || filterOrders.Count == 0)
            {
                Alert("所选记录的状态均不符合撤销操作！");
                return;
            }
            if (commandCancelInfoReps == null)
                commandCancelInfoReps = new List<StockCommandInfoRsp>();

            commandCancelInfoReps.Clear();


            foreach (StockCommandInfo info in filterOrders)
            {
                StockCommandInfoRsp rsp = new StockCommandInfoRsp(info) { OrderMsg = "指令撤销发送中..." };
                commandCancelInfoReps.Add(rsp);
            }

            var confirmcancelvm = new DlgBondCommandCancelConfirmViewModel();
            confirmcancelvm.ShowOrderInfoRsps(commandCancelInfoReps, commandCancelInfoReps.Count());
            // ShowDialog returns a nullable bool. Only an explicit true continues, so closing the
            // dialog any other way cancels nothing.
            var res = ShowDialog<DlgBondCommandCancelConfirmView>(confirmcancelvm);
            if (res == true)
            {
                hintCancelVm = new DlgBondCommandCancelHintViewModel();
                // The handler stays attached only while the modal hint dialog is open. Raising
                // OnSendCommandInfo from the hint view model is what starts the sending.
                hintCancelVm.OnSendCommandInfo += new Action<List<StockCommandInfoRsp>>(OnSendCancelInfo);
                hintCancelVm.ShowCommandInfoRsps(commandCancelInfoReps, 0, 0);
                ShowDialog<DlgBondCommandCancelHintView>(hintCancelVm);
                hintCancelVm.OnSendCommandInfo -= new Action<List<StockCommandInfoRsp>>(OnSendCancelInfo);
                // Once this field is cleared, any reply that arrives afterwards is ignored by
                // Instance_OnCommandCancelReceviedCallBack.
                hintCancelVm = null;
                // Asks the data center to re-query instructions after the hint dialog closes.
                RefreshInfo();


            }
        }

        /// <summary>
        /// Sends one withdraw request (is_withdraw = 1) per instruction, each through AsyncSend
        /// with a 5000 timeout argument. The loop does not wait for replies, which come back
        /// through Instance_OnCommandCancelReceviedCallBack.
        /// </summary>
        void OnSendCancelInfo(List<StockCommandInfoRsp> orderInfos)
        {
            foreach (StockCommandInfoRsp info in orderInfos)
            {
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                var req = new ReqFunctdsecuL_3_2DTO(op.CommonDTO);

                // The menu number is looked up from the request's own function code.
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

                req.comm_id = info.Command_id;
                req.is_withdraw = 1;
                req.exch_no = info.Exchange_no;
                req.OperatorID = info.OperatorID;

                req.StrTag = info.Command_id.ToString();

                string seriano;
                op.TradeLogic.AsyncSend(req, out seriano, Instance_OnCommandCancelReceviedCallBack, 5000);
            }

        }

        /// <summary>
        /// Removes this handler from the request's OnReceviedCallBack event, then forwards the
        /// reply to the cancel hint view model if that dialog is still open.
        /// </summary>
        private void Instance_OnCommandCancelReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnCommandCancelReceviedCallBack;
            if (hintCancelVm != null)
                hintCancelVm.Instance_OnReceviedCommandCallBack(req, unpacker);
        }

        #endregion

        #region 刷新
        ICommand refreshOrderInfoCmd;
        public ICommand RefreshOrderInfoCmd
        {
            get
            {
                if (refreshOrderInfoCmd == null)
                {
                    refreshOrderInfoCmd = new DelegateCommand(() =>
                    {
                        RefreshInfo();
                    });
                }
                return refreshOrderInfoCmd;
            }
        }

        /// <summary>
        /// Only starts a query. Within this class, the list itself changes only through
        /// GetCommandInfos and the data-center event handlers.
        /// </summary>
        public void RefreshInfo()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
        }

        #endregion

        #region 指令卡


        ICommand _orderSelectCmd;
        /// <summary>
        /// Rebuilds the whole list through GetCommandInfos, which reapplies the filter after a
        /// checkbox changes. The checkbox setters do not refilter on their own.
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

        #endregion

        #region 修改
        ICommand _reOrderCmd;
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
        /// Rows shown in the modify confirm dialog; reused across runs and cleared each time.
        /// </summary>
        List<StockModifyCommandInfo> commandModifyInfoReps;
        /// <summary>
        /// Non-null only while the modify hint dialog is open, so modify replies arriving after it
        /// closes are dropped.
        /// </summary>
        DlgBondCommandModifyHintViewModel hintModifyVm;
        void ReOrder()
        {
            if (SelectOrderInfos == null || SelectOrderInfos.Count == 0)
            {
                Alert("请选择指令记录再操作!");
                return;
            }
            // Modifiable statuses are the cancellable ones without "7".
            var filterOrders = SelectOrderInfos.Where(o => o.Command_status == "1" || o.Command_status == "2" || (o.Command_status == "3" && o.Execution_status != "3")).ToList();
            if (filterOrders == null || filterOrders.Count == 0)
            {
                Alert("所选记录的状态均不符合修改操作！");
                return;
            }
            if (commandModifyInfoReps == null)
                commandModifyInfoReps = new List<StockModifyCommandInfo>();

            commandModifyInfoReps.Clear();
            List<StockModifyCommandInfo> newCommandInfos;

            var confirmmodifyvm = new DlgBondCommandModifyConfirmViewModel();
            foreach (StockCommandInfo info in filterOrders)
            {

                // Each row starts with a MinUnit of 10 and IsChangeOthers set, and is given the
                // confirm view model's ChangeOthersPrice.
                StockModifyCommandInfo rsp = new StockModifyCommandInfo(info, confirmmodifyvm.ChangeOthersPrice) { OrderMsg = "指令修改发送中...", MinUnit = 10 };
                commandModifyInfoReps.Add(rsp);
                rsp.IsChangeOthers = true;
            }


            confirmmodifyvm.ShowCommandInfos(commandModifyInfoReps, commandModifyInfoReps.Count(), ClientType.xhb);

            var res = ShowDialog<DlgBondCommandModifyConfirmView>(confirmmodifyvm);
            if (res == true)
            {
                // The hint dialog receives the edited rows from GetNewCommandInfo, not
                // commandModifyInfoReps. Unlike cancel, no refresh follows when it closes.
                newCommandInfos = confirmmodifyvm.GetNewCommandInfo();
                hintModifyVm = new DlgBondCommandModifyHintViewModel();
                hintModifyVm.OnSendCommandInfo += new Action<List<StockModifyCommandInfo>>(OnSendModifyInfo);
                hintModifyVm.ShowOrderInfoRsps(newCommandInfos, 0, 0);
                ShowDialog<DlgBondCommandModifyHintView>(hintModifyVm);
                hintModifyVm.OnSendCommandInfo -= new Action<List<StockModifyCommandInfo>>(OnSendModifyInfo);
                hintModifyVm = null;


            }


        }
        /// <summary>
        /// Sends one modify request per instruction, carrying the new price, volume and start/end
        /// date and time. Replies arrive through Instance_OnModifyReceviedCallBack.
        /// </summary>
        void OnSendModifyInfo(List<StockModifyCommandInfo> orderInfos)
        {
            foreach (StockModifyCommandInfo info in orderInfos)
            {
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                var req = new ReqFunctdsecuL_3_3DTO(op.CommonDTO);

                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);

                req.comm_id = info.Command_id;
                req.comm_dir = info.Command_dir;
                req.comm_limit_price = (double)info.NewLimitPrice;
                req.comm_qty = (double)info.NewCommandVolume;
                req.comm_begin_date = info.NewBeginDate;
                req.comm_begin_time = info.NewBeginTime;
                req.comm_end_date = info.NewEndDate;
                req.comm_end_time = info.NewEndTime;
                req.OperatorID = info.OperatorID;
                // The amount is recomputed from the new values. For example, volume 1000 at limit
                // price 100.5 gives 100500.
                req.comm_amt = (double)info.NewCommandVolume * (double)info.NewLimitPrice;
                req.StrTag = info.Command_id.ToString();
                req.comm_remark_info = info.Comm_Remark_Info;
                string seriano;
                op.TradeLogic.AsyncSend(req, out seriano, Instance_OnModifyReceviedCallBack, 5000);
            }
        }
        /// <summary>
        /// Detaches itself from the request's OnReceviedCallBack, then forwards the reply only
        /// while the modify hint dialog is open.
        /// </summary>
        private void Instance_OnModifyReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnModifyReceviedCallBack;
            if (hintModifyVm != null)
                hintModifyVm.Instance_OnReceviedCommandCallBack(req, unpacker);
        }

        #endregion

        #region 实现订单薄操作
        /// <summary>
        /// Static, so one lock is shared by every instance of this view model. It serialises the
        /// full rebuild against incremental updates.
        /// </summary>
        static readonly object orderLock = new object();

        /// <summary>
        /// Loads the current snapshot, then subscribes to data-center events. An exception is only
        /// logged, and the method returns the value of res.
        /// </summary>
        public bool Init()
        {
            bool res = false;
            try
            {
                // The snapshot is taken before subscribing, and both sides take orderLock.
                GetCommandInfos();
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied += InStockTradingDataCenter_OnStockCommandInfoRecevied;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate += InStockTradingDataCenter_OnStockCommandInfoUpdate;
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Debug(ex.ToString());
            }
            return res;
        }

        /// <summary>
        /// Merges a single changed instruction under the lock and then sets NeedUpdate.
        /// </summary>
        void InStockTradingDataCenter_OnStockCommandInfoUpdate(StockCommandInfoModel obj)
        {
            try
            {
                lock (orderLock)
                {
                    UpdateOldOrderInfo(obj);
                    NeedUpdate = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Debug(ex.ToString());
            }


        }

        /// <summary>
        /// Merges a batch of instructions under the lock. NeedUpdate is set once, after the whole
        /// batch.
        /// </summary>
        void InStockTradingDataCenter_OnStockCommandInfoRecevied(List<StockCommandInfoModel> obj)
        {
            try
            {
                lock (orderLock)
                {
                    foreach (StockCommandInfoModel model in obj)
                    {
                        UpdateOldOrderInfo(model);
                    }
                    NeedUpdate = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Debug(ex.ToString());
            }

        }

        /// <summary>
        /// Rebuilds the list from the data center's full instruction set, keeping only rows that
        /// pass FilterOrderInfo. The new collection is swapped in on the dispatcher.
        /// </summary>
        void GetCommandInfos()
        {
            try
            {
                lock (orderLock)
                {
                    List<StockCommandInfo> _orderInfos = new List<StockCommandInfo>();
                    List<StockCommandInfoModel> dcOrderInfos = null;

                    dcOrderInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo();
                    if (dcOrderInfos != null)
                    {
                        foreach (StockCommandInfoModel model in dcOrderInfos)
                        {
                            if (FilterOrderInfo(model))
                            {
                                StockCommandInfo orderInfo = new StockCommandInfo(model);
                                _orderInfos.Add(orderInfo);
                            }

                        }
                    }
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Replaces the whole collection rather than editing it, sorted by
                        // Command_id descending. For example, ids 5, 12, 9 are shown as 12, 9, 5.
                        OrderInfos = new ObservableCollection<StockCommandInfo>(_orderInfos.OrderByDescending<StockCommandInfo, UInt64>(p => p.Command_id));
                    }), "GetCommandInfos");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Debug(ex.ToString());
            }
        }

        /// <summary>
        /// 更新指令信息
        /// </summary>
        /// <param name="obj"></param>
        void UpdateOldOrderInfo(StockCommandInfoModel obj)
        {
            try
            {
                // This runs on the data-center thread and reads OrderInfos without the dispatcher,
                // while changes to the collection itself are marshalled through Dispatcher.BeginInvoke.
                // BeginInvoke queues the change, so the caller does not wait on the UI thread under orderLock.
                StockCommandInfo commandInfo = OrderInfos.FirstOrDefault<StockCommandInfo>(p => p.Command_id == obj.Command_id);
                // A known row that still passes the filter is updated in place, and one that no
                // longer passes is removed. An unknown row is added only if it passes.
                if (commandInfo != null)
                {
                    if (FilterOrderInfo(obj))
                    {
                        commandInfo.Update(obj);
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            OrderInfos.Remove(commandInfo);
                        }), "UpdateOldOrderInfo");
                    }
                }
                else
                {
                    if (FilterOrderInfo(obj))
                    {
                        commandInfo = new StockCommandInfo(obj);
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // New instructions go to the top, matching the descending Command_id
                            // order used by GetCommandInfos. A row already queued for the same
                            // command id is updated instead.
                            StockCommandInfo shown = OrderInfos.FirstOrDefault(p => p.Command_id == obj.Command_id);
                            if (shown == null)
                                OrderInfos.Insert(0, commandInfo);
                            else
                                shown.Update(obj);
                        }), "UpdateOldOrderInfo");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error("质押指令--指令信息" + ex);
            }
        }

        /// <summary>
        /// Decides whether an instruction belongs in the list. Its rules are operating way "22",
        /// the three checkbox rules and ownership by the logged-in operator.
        /// </summary>
        bool FilterOrderInfo(StockCommandInfoModel orderInfo)
        {
            if (!string.IsNullOrWhiteSpace(orderInfo.Command_oper_way) && orderInfo.Command_oper_way != @"22")
            {
                return false;
            }

            // Any value other than "22", including null or blank, is rejected here.
            if (orderInfo.Command_oper_way != @"22")
            {
                return false;
            }
            if (!IsTradCancelCheck && (orderInfo.Command_status == @"6" || orderInfo.Command_status == @"5"))
            {
                return false;
            }

            //部分成交状态的指令订单
            if (!IsTradExeCheck && orderInfo.Command_status == @"3" && orderInfo.Execution_status != @"3")
            {
                return false;
            }

            if (!IsTradDoneCheck && (orderInfo.Execution_status == @"3"))
            {
                return false;
            }
            // Only instructions whose Command_operator, as text, equals the current operator's
            // account are shown.
            if (orderInfo.Command_operator.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
            {
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Unsubscribes from the stop-work event and from both data-center events before saving,
        /// then saves the checkbox states one last time.
        /// </summary>
        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied -= InStockTradingDataCenter_OnStockCommandInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate -= InStockTradingDataCenter_OnStockCommandInfoUpdate;
            ForceToSave(null);
            base.UnInit();
        }
    }
}
