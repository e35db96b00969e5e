/*
 * A view model for a grid of external trading commands. Rows come from the trading data center's
 * cached command list, are filtered by approval status, executor and three checkbox flags, and are
 * then held in OrderInfos. GetCommandInfos rebuilds the whole list, while the data center's
 * received and update events patch single rows through UpdateOldOrderInfo. Hiding or showing a
 * command edits a JSON remark, sends a modify request and reloads the list when the request
 * succeeds. The checkbox flags are loaded from a server-side setup template when the view model is
 * built, and are saved back when a stop-work event arrives or UnInit runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.ExternalCommand
{
    public class FutuExternalCommandInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Holds the checkbox settings loaded in the constructor. ForceToSave writes the current
        /// flags back into this same object before saving it.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// The config type is used for both the load and the save, so the flags round-trip through
        /// one server template.
        /// </summary>
        private ConfigType configtype = ConfigType.OutSideOrderPara;

        #region 设置全局参数
        private bool _isTradExeCheck;
        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set { SetProperty(ref _isTradExeCheck, value); }
        }

        public FutuExternalCommandInfoViewModel()
        {
            // The template is loaded before the stop-work subscription, so the flags are set
            // before any save can happen.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        /// <summary>
        /// Copies the saved flags into the checkbox properties only when a template was returned.
        /// Otherwise all three stay false.
        /// </summary>
        private void IntSetConfig()
        {
            if (st != null)
            {
                IsTradDoneCheck = st.IsAllTraded;
                IsTradCancelCheck = st.IsCancel;
                IsShowHideCheck = st.IsFailure;
            }
        }

        /// <summary>
        /// Ignores its argument, which is why UnInit can call it with null.
        /// </summary>
        private void ForceToSave(WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg obj)
        {
            //修改标志位
            this.st.IsCancel = this.IsTradCancelCheck;
            this.st.IsAllTraded = this.IsTradDoneCheck;
            this.st.IsFailure = this.IsShowHideCheck;
            // This writes the current state of the three checkboxes, including changes the user
            // made that never caused a list rebuild.
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }
        #endregion
        #region  显示界面
        private ObservableCollection<StockCommandInfo> orderInfos = new ObservableCollection<StockCommandInfo>();

        public ObservableCollection<StockCommandInfo> OrderInfos
        {
            get { return orderInfos; }
            set { SetProperty(ref orderInfos, value); }
        }

        private StockCommandInfo orderInfo;
        /// <summary>
        /// Every assignment publishes a selection event, even when SetProperty sees the same value.
        /// Subscribers get the command's identifying fields, or IsNull = true when the selection is
        /// cleared.
        /// </summary>
        public StockCommandInfo SelectedOrderInfo
        {
            get { return orderInfo; }
            set
            {
                SetProperty(ref orderInfo, value);
                if (value != null)
                {
                    WELVAVEX.Client.Commom.EventArgs.SelectExternalCommandEventArg e = new WELVAVEX.Client.Commom.EventArgs.SelectExternalCommandEventArg();
                    e.IsNull = false;
                    e.OperatorID = value.OperatorID;
                    e.BatchNo = value.Batch_no;
                    e.Command_id = value.Command_id;
                    e.Command_dir = value.Command_dir;
                    e.Qty_Unit = value.Qty_Unit;
                    EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.SelectExternalCommandEventArg>>().Publish(e);
                }
                else
                {
                    WELVAVEX.Client.Commom.EventArgs.SelectExternalCommandEventArg e = new WELVAVEX.Client.Commom.EventArgs.SelectExternalCommandEventArg();
                    e.IsNull = true;
                    EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.SelectExternalCommandEventArg>>().Publish(e);
                }
            }
        }

        /// <summary>
        /// None of the three checkbox setters refilters the list. A change shows only when
        /// CommSelectCmd runs GetCommandInfos or when a later update event passes the row through
        /// the filters.
        /// </summary>
        private bool _isTradCancelCheck;
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set { SetProperty(ref _isTradCancelCheck, value); }
        }

        private bool _isTradDoneCheck;
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set { SetProperty(ref _isTradDoneCheck, value); }
        }

        private bool isShowHideCheck;
        public bool IsShowHideCheck
        {
            get { return isShowHideCheck; }
            set { SetProperty(ref isShowHideCheck, value); }
        }

        private RadGridView gridView;
        /// <summary>
        /// This must be called before the custom-column, export or update paths run, because each
        /// of them uses gridView. The same layout key "ExternalCommandInfoView" is passed to the
        /// column dialog.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("ExternalCommandInfoView", gridView);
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
            GridParamDlgViewModel vm = new GridParamDlgViewModel("ExternalCommandInfoView", this.gridView);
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
            var exportHelp = new GridViewExportHelper();
            exportHelp.Export(gridView, this);
        }

        private ICommand refurbishCommand;
        public ICommand RefurbishCommand
        {
            get
            {
                if (refurbishCommand == null)
                {
                    refurbishCommand = new DelegateCommand(DoRefurbish);
                }
                return refurbishCommand;
            }
        }

        /// <summary>
        /// Asks the data center to query commands. OrderInfos is not touched here, so the grid
        /// changes only through the events subscribed in Init or a later GetCommandInfos.
        /// </summary>
        private void DoRefurbish()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
        }
        #endregion

        #region 显示指令 联动RadGrid
        private ICommand _commSelectCmd;
        public ICommand CommSelectCmd
        {
            get
            {
                if (_commSelectCmd == null)
                {
                    _commSelectCmd = new DelegateCommand(DoCheckStatusCommand);
                }
                return _commSelectCmd;
            }
        }

        /// <summary>
        /// Rebuilds the list from the cache with the current checkbox values. This is how a
        /// checkbox change gets applied to rows that are already shown.
        /// </summary>
        private void DoCheckStatusCommand()
        {
            GetCommandInfos();
        }
        #endregion

        #region 指令隐藏 显示
        private ICommand _commHideCmd;

        public ICommand CommHideCmd
        {
            get
            {
                if (_commHideCmd == null)
                {
                    _commHideCmd = new DelegateCommand<WELVAVEX.Client.TradingInfo.StockCommandInfo>(DoHideCommand);
                }
                return _commHideCmd;
            }
        }

        /// <summary>
        /// Sets the remark JSON key "隐藏" to "1" on the local row and refreshes its HideCommand
        /// flag. It then sends the full command back in a modify request. The local row keeps the
        /// edit even if the server later rejects the request.
        /// </summary>
        private void DoHideCommand(WELVAVEX.Client.TradingInfo.StockCommandInfo comm)
        {
            if (comm == null)
            {
                Alert("选择的指令不存在或异常，请稍后重试");
                return;
            }
            string strCommRemarkInfo = WELVAVEX.Client.Commom.Helper.JSONHelper.ModifyJSONValue("隐藏", "1", comm.Comm_Remark_Info);
            comm.Comm_Remark_Info = strCommRemarkInfo;
            comm.GetIsHideCommandByRemakInfo();
            ChangeCommandReamrkInfo(comm);
        }

        private ICommand _commShowCmd;

        public ICommand CommShowCmd
        {
            get
            {
                if (_commShowCmd == null)
                {
                    _commShowCmd = new DelegateCommand<WELVAVEX.Client.TradingInfo.StockCommandInfo>(DoShowCommand);
                }
                return _commShowCmd;
            }
        }

        /// <summary>
        /// Mirrors DoHideCommand but writes "0" to the same key.
        /// </summary>
        private void DoShowCommand(WELVAVEX.Client.TradingInfo.StockCommandInfo comm)
        {
            if (comm == null)
            {
                Alert("选择的指令不存在或异常，请稍后重试");
                return;
            }

            string strCommRemarkInfo = WELVAVEX.Client.Commom.Helper.JSONHelper.ModifyJSONValue("隐藏", "0", comm.Comm_Remark_Info);
            comm.Comm_Remark_Info = strCommRemarkInfo;
            comm.GetIsHideCommandByRemakInfo();
            ChangeCommandReamrkInfo(comm);
        }

        /// <summary>
        /// Builds the modify request from the row's current fields, so everything except the remark
        /// is resent unchanged. AsyncSend returning false means the request was not sent; the error
        /// is posted and no callback follows.
        /// </summary>
        private void ChangeCommandReamrkInfo(WELVAVEX.Client.TradingInfo.StockCommandInfo comm)
        {
            if (comm == null)
            {
                LogHelper.Logger.Debug("体外指令修改指令信息为空");
                return;
            }
            Operator info = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_3_3DTO req = new ReqFunctdsecuL_3_3DTO(info.CommonDTO);
            // The menu number is looked up from the function code that the request object already
            // carries.
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.comm_id = comm.Command_id;
            req.comm_dir = comm.Command_dir;
            req.comm_qty = (double)comm.Command_qty;
            req.comm_limit_price = comm.Limit_price;
            req.limit_actual_price = comm.LimitActualPrice;
            req.comm_begin_date = comm.Command_begin_date;
            req.comm_begin_time = comm.Command_begin_time;
            req.comm_end_date = comm.Command_end_date;
            req.comm_end_time = comm.Command_end_time;
            // The amount is derived rather than copied. For example, a limit price of 10.5 and a
            // quantity of 1000 give a comm_amt of 10500.
            req.comm_amt = req.comm_limit_price * req.comm_qty;
            req.comm_remark_info = comm.Comm_Remark_Info;
            string error = string.Empty;
            if (!info.TradeLogic.AsyncSend(req, out error, Instance_OnModifyReceviedCallBack))
            {
                MessageLogCenter.Instance.AddErrorMessage(error, 0, 0);
            }
        }

        /// <summary>
        /// On success the list is rebuilt through myDispatachInvoke, because GetCommandInfos clears
        /// the bound collection. On failure the message is only logged, and the displayed row keeps
        /// its edited remark.
        /// </summary>
        void Instance_OnModifyReceviedCallBack(
            WELVAVEX.Client.Contract.ReqBaseDTO req,
            LDsdkDefineEx.LDFastMessageAdapter unpcker)
        {
            if (req.IsSuccess)
            {
                myDispatachInvoke(() => { GetCommandInfos(); });
            }
            else
            {
                LogHelper.Logger.Debug("体外指令修改指令信息失败" + req.ErrorMessage);
            }
        }
        #endregion

        /// <summary>
        /// Loads the current rows first and then starts listening for changes. UnInit removes these
        /// handlers, so each Init should be paired with one UnInit.
        /// </summary>
        public void Init()
        {
            GetCommandInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied += Instance_OnCommandInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate += Instance_OnCommandInfoUpdated;
        }

        void Instance_OnCommandInfoUpdated(StockCommandInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateOldOrderInfo(obj);
            });
        }

        /// <summary>
        /// The whole batch is applied inside one dispatcher call. Each item goes through the same
        /// add, update or remove rules as a single update.
        /// </summary>
        void Instance_OnCommandInfosUpdated(List<StockCommandInfoModel> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var item in obj)
                {
                    UpdateOldOrderInfo(item);
                }
            });
        }

        /// <summary>
        /// Keeps OrderInfos in step with one changed command. A row already present is updated in
        /// place if it still passes both filters, or removed if not. A new row that passes is
        /// inserted.
        /// </summary>
        private void UpdateOldOrderInfo(StockCommandInfoModel obj)
        {
            if (obj.Exter_comm_flag != 2)
                return; //为了DQ指令

            var frontCommandinfo = OrderInfos.FirstOrDefault(p => p.Command_id == obj.Command_id);
            if (frontCommandinfo != null)
            {
                //对于在的数据，判断是否需要过滤
                if (FilterOrderInfo(obj) && !FilterHidedCommand(new StockCommandInfo(obj)))
                {
                    frontCommandinfo.Update(obj);
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // Aggregates are recalculated because an in-place update does not change
                        // the collection, so the grid would not refresh its totals by itself.
                        gridView.CalculateAggregates();
                    }));
                }
                else
                {
                    Dispatcher.Invoke((Action)(() =>
                    {
                        OrderInfos.Remove(frontCommandinfo);
                    }));
                }
            }
            else
            {
                if (FilterOrderInfo(obj))
                {
                    frontCommandinfo = new StockCommandInfo(obj);
                    if (!FilterHidedCommand(frontCommandinfo))
                    {
                        frontCommandinfo.IsSelected = false;
                        Dispatcher.Invoke((Action)(() =>
                        {
                            // New rows go to the top, not to their place in the Command_id order
                            // that GetCommandInfos uses.
                            OrderInfos.Insert(0, frontCommandinfo);
                        }));
                    }
                }
            }
        }
        #region 查询指令信息
        private void QueryCommandInfos()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockExternalCommandInfo(0);
        }

        /// <summary>
        /// Clears the bound list at once and filters the cached commands on the calling thread. It
        /// then replaces the collection later through BeginInvoke, so the grid is empty for a
        /// moment. The new collection is sorted by Command_id descending; for example, ids 101, 105
        /// and 103 show as 105, 103, 101.
        /// </summary>
        private void GetCommandInfos()
        {
            OrderInfos.Clear();
            List<StockCommandInfo> _orderInfos = new List<StockCommandInfo>();
            List<StockCommandInfoModel> commandinfos = null;

            // Only the data center's cached list is read here. No query is sent to the server.
            commandinfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo();


            if (commandinfos != null)
            {
                //过滤指令的条件
                foreach (var item in commandinfos)
                {
                    if (item.Exter_comm_flag != 2)
                        continue;  //为了DQ指令，才需要判断EXTERNAL指令是否需要过

                    // 基准状态不是已经批准的，则过滤
                    // 是否过了 已撤单的，已撤单的
                    if (FilterOrderInfo(item))
                    {
                        var newcommandInfo = new StockCommandInfo(item);
                        //是否过滤隐藏指令
                        if (!FilterHidedCommand(newcommandInfo))
                        {
                            _orderInfos.Add(newcommandInfo);
                        }
                    }
                }
            }

            Dispatcher.BeginInvoke((Action)(() =>
            {
                // Assigning a new collection, rather than refilling the old one, raises the
                // property change so the grid rebinds.
                OrderInfos = new ObservableCollection<StockCommandInfo>(_orderInfos.OrderByDescending(p => p.Command_id));
            }));

        }

        /// <summary>
        /// Returns true to keep a row. Approval status must be "2" or "4". Command statuses "5" and
        /// "6" are dropped unless IsTradCancelCheck is set, and execution status "3" is dropped
        /// unless IsTradDoneCheck is set. The executor must also be the current operator. For
        /// example, approval "4" with command status "5" and the cancel box unchecked returns
        /// false.
        /// </summary>
        private bool FilterOrderInfo(StockCommandInfoModel item)
        {
            if (item.Comm_appr_status != "2" && item.Comm_appr_status != "4")
            {
                return false;
            }
            if (!IsTradCancelCheck)
            {
                if (item.Command_status == "5" || item.Command_status == "6")
                {
                    return false;
                }
            }
            if (!IsTradDoneCheck)
            {
                //  执行状态 为已执行
                if (item.Execution_status == "3")
                {
                    return false;
                }
            }
            // The operator account string is parsed with Int32.Parse on every call, so it must
            // hold a numeric value.
            if (item.Command_executor != Int32.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true to drop a row; a null item is kept. HideCommand is re-read from the remark
        /// before it is checked. When IsShowHideCheck is set, hidden commands are shown as well.
        /// </summary>
        private bool FilterHidedCommand(WELVAVEX.Client.TradingInfo.StockCommandInfo item)
        {
            if (item == null)
            {
                return false;
            }

            item.GetIsHideCommandByRemakInfo();
            if (IsShowHideCheck)
            {
                return false;
            }
            else
            {
                if (item.HideCommand)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Command.RefreshCommand
        private ICommand refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                {
                    refreshCommand = new DelegateCommand(RefreshCommandInfo);
                }
                return refreshCommand;
            }
        }

        /// <summary>
        /// Sends a query for external commands with the argument 0. Like DoRefurbish, it does not
        /// change OrderInfos directly.
        /// </summary>
        public void RefreshCommandInfo()
        {
            QueryCommandInfos();
        }
        #endregion



        /// <summary>
        /// Detaches the stop-work handler first, then the data center handlers, so no event can
        /// rebuild the list during teardown. The flags are then saved once directly.
        /// </summary>
        public override void UnInit()
        {
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg>>().Unsubscribe(ForceToSave);
            //移除事件
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied -= Instance_OnCommandInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate -= Instance_OnCommandInfoUpdated;
            ForceToSave(null);
            base.UnInit();
        }
    }
}
