/*
 * Shows the current operator's external stock commands from the trading data center and keeps the
 * grid in step with pushed updates. It also enforces a rule on which commands may be ticked
 * together, and publishes a summary of the ticked commands through the event aggregator. Commands
 * can be hidden, shown or cancelled, each through an asynchronous trade request. The three filter
 * checkboxes are loaded from a server-side template in the constructor and saved back on
 * StopWorkEventArg and in UnInit. SetRadGridView must run before FiliterOrderInfos or select-all
 * can see any rows, and Init performs the first load and attaches the data-center handlers that
 * UnInit removes.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter.Data;
using System.Collections.ObjectModel;
using WELVAVEX.Client.Commom.Model;

namespace WELVAVEX.Client.ExternalCommand
{
    /// <summary>
    /// 指令Viewmodel
    /// </summary>
    public class ExternalCommandInfoViewModel : LDWindowViewModel
    {
        private bool _isTradExeCheck;
        /// <summary>
        /// 批量执行
        /// </summary>
        public bool IsTradExeCheck
        {
            get { return _isTradExeCheck; }
            set
            {
                SetProperty(ref _isTradExeCheck, value, "IsTradExeCheck");
            }
        }
        //设置模板InBound && OutBound
        SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Template key used both by LoadFromServer in the constructor and by
        /// SaveListCheckBoxToServer in ForceToSave, so the two must stay the same for saved
        /// checkbox state to come back.
        /// </summary>
        ConfigType configtype = ConfigType.TradeAppBizWindow_StockExternalCommand_MultiCommandExecute_And_Filter_Commands;
        /// <summary>
        /// Set by ItemIsSelectedChanged when it rejects a tick; the IsSelectAll loop reads it to
        /// stop selecting further items once one was refused.
        /// </summary>
        bool _itemSelectedError = false;
        /// <summary>
        /// True only inside setIsSelectAll, so the IsSelectAll setter updates the checkbox display
        /// without pushing the value down to every item.
        /// </summary>
        bool _isSelectCount = false;
        /// <summary>
        /// True while IsSelectAll is walking the items, so each item's change handler skips
        /// ChangeSelectAll instead of recomputing the select-all box after every single item.
        /// </summary>
        bool _isSetAllSelect = false;
        /// <summary>
        /// 强制保存界面Config
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            // The StopWorkEventArg argument is not read here, which is why UnInit can call this
            // with null; only the three filter checkboxes are written into the template.
            st.IsCancel = IsTradCancelCheck;
            st.IsAllTraded = IsTradDoneCheck;
            st.IsFailure = IsShowHideCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }
        //写勾选框状态保存
        private void IntSetConfig()
        {
            // When st is null the three checkboxes keep their false field defaults.
            if (st != null)
            {
                IsTradDoneCheck = st.IsAllTraded;
                IsTradCancelCheck = st.IsCancel;
                IsShowHideCheck = st.IsFailure;
            }

        }
        public ExternalCommandInfoViewModel()
        {
            // The template is loaded before IntSetConfig so the filter flags are already set when
            // Init runs its first GetCommandInfos; the StopWorkEventArg subscription is removed
            // again in UnInit.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        ObservableCollection<StockCommandInfo> orderInfos = new ObservableCollection<StockCommandInfo>();
       
        public ObservableCollection<StockCommandInfo> OrderInfos
        {
            get { return orderInfos; }
            set
            {
                // Each newly assigned collection gets ItemIsSelectedChanged attached to all of its
                // items; this is how the items built by GetCommandInfos are wired, while single
                // items added in UpdateOldOrderInfo are wired where they are inserted.
                SetProperty(ref orderInfos, value, "OrderInfos");
                foreach (var o in orderInfos)
                {
                    o.OnIsSelectedChanged += ItemIsSelectedChanged;
                }
            }
        }

        /// <summary>
        /// 界面表格显示的数据
        /// </summary>
        public IEnumerable<StockCommandInfo> FiliterOrderInfos
        {
            get
            {
                // Returns only the commands that are also present in the grid's Items, so rows
                // removed by the grid's own filtering are excluded; with no grid set yet the
                // result is empty. The query is evaluated again on each enumeration.
                if (gridView != null)
                {
                    return OrderInfos.Where(o => gridView.Items.Contains(o));
                }
                else
                {
                    return new ObservableCollection<StockCommandInfo>();
                }
            }
        }

        /// <summary>
        /// 集团指令批次的指令
        /// </summary>
        List<ulong> _commBatchNos = new List<ulong>();


        /// <summary>
        /// Changes only the checkbox value: with _isSelectCount raised, the IsSelectAll setter
        /// skips the loop that would tick or untick the items.
        /// </summary>
        void setIsSelectAll(bool value)
        {
            _isSelectCount = true;
            IsSelectAll = value;
            _isSelectCount = false;
        }

        bool _isSelectAll;
        /// <summary>
        /// 全选
        /// </summary>
        public bool IsSelectAll
        {
            get { return _isSelectAll; }
            set
            {
                // Setting the value the box already holds does nothing, so no items are touched.
                if (value != _isSelectAll)
                {
                    SetProperty(ref _isSelectAll, value, "IsSelectAll");
                    if (!_isSelectCount)
                    {
                        // With no batch list every command is a target; otherwise only commands
                        // whose Command_id is in _commBatchNos are, e.g. batch {101,102} over ids
                        // 100,101,102 touches just 101 and 102.
                        List<StockCommandInfo> lst=null;

                        if (_commBatchNos.Count == 0)
                        {
                            lst = OrderInfos.ToList();
                        }
                        else
                        {
                            lst = OrderInfos.Where(p => _commBatchNos.Contains(p.Command_id)).ToList();
                        }
                     
                        _isSetAllSelect = true;

                        // Cleared before the loop so an error left over from an earlier tick does
                        // not end this pass at once.
                        _itemSelectedError = false;

                        foreach (var lt in lst)
                        {
                            // If ItemIsSelectedChanged refused the previous item (different
                            // security, direction or exchange), items set earlier stay ticked and
                            // the rest are left alone.
                            if (_itemSelectedError == true)
                            {
                                //如果已经出错就打断操作
                                return;
                            }
                            // Targets not visible in the grid are skipped; the flag is also
                            // dropped here, so later items in this pass run ChangeSelectAll from
                            // their own change handler.
                            if (!FiliterOrderInfos.Contains(lt))
                            {
                                _isSetAllSelect = false;
                                continue;
                            }
                            lt.IsSelected = value;
                        }
                        _isSetAllSelect = false;
                    }
                }
            }
        }


        /// <summary>
        /// 体外指令是通过批次Id来查询的 查询的时候吧上次选择的批次记录清空
        /// </summary>
        public void ClearSelected(List<ulong> commBatchNos)
        {
            // Ticks are cleared with SetIsSelect rather than the IsSelected setter; when
            // OrderInfos is empty the new batch list is not stored at all.
            if (OrderInfos != null && OrderInfos.Count() > 0)
            {
                foreach (StockCommandInfo item in OrderInfos)
                {
                    if (item.IsSelected)
                    {
                        item.SetIsSelect(false);
                    }
                }
                // The caller's list is kept by reference, so later changes the caller makes to it
                // also change which commands select-all targets.
                _commBatchNos = commBatchNos;
                ChangeSelectAll();
            }
        }
        /// <summary>
        /// 修改全选状态
        /// </summary>
        private void ChangeSelectAll()
        {
            // With a batch list, the box is ticked when the number of ticked commands equals the
            // batch count; e.g. 3 batch ids and 3 ticked rows gives true, 2 gives false. The count
            // covers all ticked rows in OrderInfos, not only those in the batch.
            if (_commBatchNos.Count > 0)
            {
                //这里是计算集团体外指令LIST中被选中的数据量  如果集团指令中的数据全部被选中让SelectAll选中状态，反之如果集团体外指令中的集团指令有一个或者多个没有被选中的情况下，SelectAll置为全部不选中的状态
                //每一次选中的时候都需要重复验证  如果后台的数据推上来了也会有同样的处理
                if (OrderInfos.Where(o => o.IsSelected).Count() == _commBatchNos.Count)
                {
                    setIsSelectAll(true);
                }
                else
                {
                    setIsSelectAll(false);
                }
            }
            else
            {
                //所有指令中全选中可更改SelectAll状态
                if (OrderInfos.Where(o => o.IsSelected).Count() == OrderInfos.Count())
                {
                    // An empty OrderInfos also lands here, since 0 ticked equals 0 rows.
                    setIsSelectAll(true);
                }
                else
                {
                    setIsSelectAll(false);
                }
            }
        }



        /// <summary>
        /// 当有一个指令选中状态被修改时  避免集体体外指令所有选秀释放出来，保留未选指令选择后又被全部勾选的情况
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isSelect"></param>
        private void ItemIsSelectedChanged(StockCommandInfo sender, bool isSelect)
        {
            // Cleared on every change, so only a rejection in this call can make IsSelectAll stop.
            _itemSelectedError = false;
            //当选中的Item中选中数大于1个时 并且当前选中的Item与其他选中的Item不是同证券同方向 执行此操作
            if (sender.IsSelected)
            {
                // A new tick is refused when other rows are already ticked and the sender is the
                // only ticked row with its StockCode, Command_dir and Exchange_no. For example, A
                // ticked as code X buy, then ticking B as code Y buy gives 2 ticked and 1 match,
                // so B is unticked; if B were also code X buy on the same exchange, the match
                // count would be 2 and the tick stays.
                if (OrderInfos.Where(o => o.IsSelected).ToList().Count > 1
                    && OrderInfos.Where(o => o.IsSelected && o.StockCode == sender.StockCode && o.Command_dir == sender.Command_dir && o.Exchange_no == sender.Exchange_no).ToList().Count == 1)
                {
                        //取消当前选择
                        sender.SetIsSelect(false);

                        //将sender变成曾经选中的那个Item来做外面提示
                        sender = OrderInfos.FirstOrDefault(o => o.IsSelected);

                        // The select-all box is forced off without touching items, since the
                        // refused row can no longer be part of an all-selected state.
                        setIsSelectAll(false);

                        _itemSelectedError = true;
                        // The alert is marshalled through the dispatcher; returning here skips
                        // PushMsg and ChangeSelectAll because the ticked set is back to what it
                        // was before.
                        this.Dispatcher.Invoke(() => { Alert("仅支持同证券同方向的多条指令同时执行！"); });
                        return;
                }
            }

            // Every accepted tick or untick republishes the summary of ticked commands.
            PushMsg();

            // During an IsSelectAll pass the select-all box is being driven from above, so
            // recomputing it per item is skipped.
            if (!_isSetAllSelect)
            {
                ChangeSelectAll();
            }
        }

        StockCommandInfo orderInfo;
        /// <summary>
        /// The grid's current row, kept separately from the checkbox ticks that PushMsg and
        /// cancelling work on.
        /// </summary>
        public StockCommandInfo SelectedOrderInfo
        {
            get { return orderInfo; }
            set
            {
                SetProperty(ref orderInfo, value, "SelectedOrderInfo");
            }
        }

        ObservableCollection<StockCommandInfo> _selectorderInfos = new ObservableCollection<StockCommandInfo>();
        public ObservableCollection<StockCommandInfo> SelectOrderInfos
        {
            get { return _selectorderInfos; }
        }

        /// <summary>
        /// The summary's Command_id ends up as the last ticked command in collection order.
        /// RemainQty adds IncompleteQty minus Cancel_qty over the ticked rows, e.g. (1000,200) and
        /// (500,0) give 1300. With nothing ticked, IsNull is still false, the id list is empty and
        /// RemainQty is 0. IsNull is true only when orderInfos itself is null.
        /// </summary>
        void PushMsg()
        {
            if (orderInfos != null)
            {
                SelectExternalCommandEventArg arg = new SelectExternalCommandEventArg();
                arg.IsNull = false;
                arg.OperatorID = 1;
                List<ulong> commandIdList = new List<ulong>();
                long tempRemain = 0;
                foreach (var t in orderInfos.Where(p => p.IsSelected))
                {
                    commandIdList.Add(t.Command_id);
                    arg.Command_id = t.Command_id;
                    tempRemain += t.IncompleteQty - t.Cancel_qty;
                }
                arg.CommandIdList = commandIdList;
                arg.RemainQty = tempRemain;
                EventAggregator.GetEvent<PubSubEvent<SelectExternalCommandEventArg>>().Publish(arg);
            }
            else
            {
                SelectExternalCommandEventArg arg = new SelectExternalCommandEventArg();
                arg.IsNull = true;
                EventAggregator.GetEvent<PubSubEvent<SelectExternalCommandEventArg>>().Publish(arg);
            }
        }

        /// <summary>
        /// The three filter flags are read by FilterOrderInfo and FilterHidedCommand; their setters
        /// only notify, so the list is re-filtered when CommSelectCmd runs GetCommandInfos or when
        /// an update passes through UpdateOldOrderInfo.
        /// </summary>
        bool _isTradCancelCheck = false;
        /// <summary>
        /// 委托已撤
        /// </summary>
        public bool IsTradCancelCheck
        {
            get { return _isTradCancelCheck; }
            set
            {
                SetProperty(ref _isTradCancelCheck, value, "IsTradCancelCheck");
            }
        }

        bool _isTradDoneCheck = false;
        /// <summary>
        /// 委托已成
        /// </summary>
        public bool IsTradDoneCheck
        {
            get { return _isTradDoneCheck; }
            set
            {
                SetProperty(ref _isTradDoneCheck, value, "IsTradDoneCheck");
            }
        }

        bool isShowHideCheck = false;
        /// <summary>
        /// 显示已隐藏
        /// </summary>
        public bool IsShowHideCheck
        {
            get { return isShowHideCheck; }
            set
            {
                SetProperty(ref isShowHideCheck, value, "IsShowHideCheck");
            }
        }

        /// <summary>
        /// Null until SetRadGridView; FiliterOrderInfos, the column dialog and export all read it.
        /// </summary>
        Telerik.Windows.Controls.RadGridView gridView;
        /// <summary>
        /// 初始化自定义表格
        /// </summary>
        /// <param name="grid"></param>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;

            // The same "ExternalCommandInfoView" key is passed to GridParamDlgViewModel, so the
            // column dialog edits the layout that was loaded here.
            GridFieldManager.InitGridField("ExternalCommandInfoView", this.gridView);
        }




        ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    // Each command object is created on first read and reused for the life of the
                    // view model.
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
        private void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(this.gridView, this);
        }


        ICommand refurbishCommand;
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
        private void DoRefurbish()
        {
            // No result comes back here; the queried data arrives later through the data-center
            // events attached in Init.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
        }

        ICommand _commSelectCmd;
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
        private void DoCheckStatusCommand()
        {
            // Rebuilds the grid from the data center's cached commands using the current checkbox
            // filters, without querying the server.
            GetCommandInfos();
        }

        ICommand _commHideCmd;
        public ICommand CommHideCmd
        {
            get
            {
                if (_commHideCmd == null)
                {
                    _commHideCmd = new DelegateCommand<StockCommandInfo>(DoHideCommand);
                }
                return _commHideCmd;
            }
        }


        private void DoHideCommand(StockCommandInfo comm)
        {

            if (comm == null)
            {
                Alert("选择的指令不存在或异常，请稍后重试");
                return;
            }

            // Sets the "隐藏" key of the remark JSON to "1", refreshes the item's HideCommand from
            // the new remark, then sends the modified remark; the grid is reloaded only after the
            // server reports success.
            string hideValue = JSONHelper.ModifyJSONValue("隐藏", "1", comm.Comm_Remark_Info);
            comm.Comm_Remark_Info = hideValue;
            comm.GetIsHideCommandByRemakInfo();
            ChangeCommandReamrkInfo(comm);
        }
        ICommand _commShowCmd;
        public ICommand CommShowCmd
        {
            get
            {
                if (_commShowCmd == null)
                {
                    _commShowCmd = new DelegateCommand<StockCommandInfo>(DoShowCommand);
                }
                return _commShowCmd;
            }
        }



        private void DoShowCommand(StockCommandInfo comm)
        {

            if (comm == null)
            {
                Alert("选择的指令不存在或异常，请稍后重试");
                return;
            }

            // Same as hiding, but writes "0" under the "隐藏" key.
            string hideValue = JSONHelper.ModifyJSONValue("隐藏", "0", comm.Comm_Remark_Info);
            comm.Comm_Remark_Info = hideValue;
            comm.GetIsHideCommandByRemakInfo();
            ChangeCommandReamrkInfo(comm);
        }


        private void ChangeCommandReamrkInfo(StockCommandInfo comm)
        {
            if (comm == null)
            {
                LogHelper.Logger.Debug("体外指令修改指令信息为空");
                return;
            }
            //发起操作员是否能持久执行的指令请求
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            // Every command field is copied unchanged from the item, so only the remark differs
            // from what the server already holds.
            ReqFunctdsecuL_3_3DTO req = new ReqFunctdsecuL_3_3DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.comm_id = comm.Command_id;
            req.comm_dir = comm.Command_dir;
            req.comm_qty = comm.Command_qty;
            req.comm_limit_price = comm.Limit_price;
            req.limit_actual_price = comm.LimitActualPrice;
            req.comm_begin_date = comm.Command_begin_date;
            req.comm_begin_time = comm.Command_begin_time;
            req.comm_end_date = comm.Command_end_date;
            req.comm_end_time = comm.Command_end_time;
            // Amount is derived from the request's own price and quantity, e.g. 10.5 × 1000 gives
            // 10500.
            req.comm_amt = req.comm_limit_price * req.comm_qty;
            req.comm_remark_info = comm.Comm_Remark_Info;

            string msg = string.Empty;
            // A send that fails immediately is reported through the message log and the callback
            // is the only path for server replies.
            if (!op.TradeLogic.AsyncSend(req, out msg, Instance_OnModifyReceviedCallBack))
            {
                MessageLogCenter.Instance.AddErrorMessage(msg);
            }
        }

        private void Instance_OnModifyReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpcker)
        {
            // On success the grid is rebuilt on the UI thread so a newly hidden command drops out
            // (unless show-hidden is ticked); a failure is only written to the debug log.
            if (req.IsSuccess)
            {
                this.myDispatachInvoke(() => { GetCommandInfos(); });
            }
            else
            {
                LogHelper.Logger.Debug("体外指令修改指令信息失败" + req.ErrorMessage);
            }
        }

        public void Init()
        {
            // The first load happens before the handlers are attached, and UnInit detaches these
            // same two handlers.
            GetCommandInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied += Instance_OnCommandInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate += Instance_OnCommandInfoUpdated;
        }

        private void Instance_OnCommandInfoUpdated(StockCommandInfoModel obj)
        {
            // Pushed updates are applied on the UI thread, then the summary is republished so
            // RemainQty reflects the new quantities.
            this.myDispatachInvoke(() =>
            {
                UpdateOldOrderInfo(obj);
                PushMsg();
            });
        }

        private void Instance_OnCommandInfosUpdated(List<StockCommandInfoModel> obj)
        {
            this.myDispatachInvoke(() =>
            {
                foreach (var o in obj)
                {
                    UpdateOldOrderInfo(o);
                }
                PushMsg();
            });
        }

        /// <summary>
        /// 更新当前的指令信息
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateOldOrderInfo(StockCommandInfoModel obj)
        {
            //体外指令的查询
            if (obj.Exter_comm_flag != 2)
            {
                // Models with any other Exter_comm_flag are ignored, the same check
                // GetCommandInfos makes.
                return;
            }

            // Existing rows are matched by Command_id. A matched row that now fails either filter
            // is removed, otherwise updated in place; an unmatched model is added only if it
            // passes both filters.
            var commandInfo = OrderInfos.FirstOrDefault(p => p.Command_id == obj.Command_id);

            //判断订阅的指令是否存在
            if (commandInfo != null)
            {
                //判断当前订阅的指令集团方指令信息是否符合要求  不符合
                if (!(FilterOrderInfo(obj) && !FilterHidedCommand(commandInfo)))
                {
                    //不符合就从界面移除
                    this.Dispatcher.Invoke(() => { OrderInfos.Remove(commandInfo); }); 
                }
                else
                {
                    //符合就刷新界面
                    commandInfo.Update(obj);
                    NeedUpdate = true;
                }
            }
            else
            {
                if (FilterOrderInfo(obj))//如果状态合符就加入实体
                {
                    commandInfo = new StockCommandInfo(obj);
                    commandInfo.IsSelected = false;
                    //如果集团方的指令不去符合显示要求，或者隐藏指令也不符合要求，则添加新指令在界面
                    if (!FilterHidedCommand(commandInfo))//处理显示隐藏指令
                    {
                        commandInfo.IsSelected = false;
                        // Inserting at index 0 keeps newer commands at the top, like the
                        // descending Command_id order from GetCommandInfos; the handler is
                        // attached here because the OrderInfos setter does not run for single
                        // inserts.
                        this.Dispatcher.Invoke(() => 
                        { 
                            OrderInfos.Insert(0, commandInfo);
                            commandInfo.OnIsSelectedChanged += ItemIsSelectedChanged;
                        });
                    }
                }
            }

        }

        /// <summary>
        /// Non-null only while the batch cancel hint dialog is open; the cancel callback checks it
        /// so replies arriving after the dialog closes are dropped.
        /// </summary>
        StockCommandCancelHintViewModel hintCancelVm;
        /// <summary>
        /// Reused across batch cancels and cleared at the start of each one.
        /// </summary>
        List<StockCommandInfoRsp> commandCancelInfoReps;

        /// <summary>
        /// 查询体外指令 传0 就是日常 传0以上的指令批次就是查询指定集团指令的指令数据
        /// </summary>
        private void QueryCommandInfos()
        {
            // Results are not returned; they come back through the data-center events handled in
            // Instance_OnCommandInfosUpdated.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockExternalCommandInfo(0);
        }

        /// <summary>
        /// 获取体外指令
        /// </summary>
        private void GetCommandInfos()
        {
            // The current collection is emptied at once, while its replacement is built below and
            // assigned later through the dispatcher.
            OrderInfos.Clear();

            List<StockCommandInfo> _orderInfos = new List<StockCommandInfo>();
            List<StockCommandInfoModel> models = null;
     
            // Reads the data center's cached commands; a null result leaves the grid empty.
            models = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo();
            if (models != null)
            {
                foreach (StockCommandInfoModel item in models)
                {
                    if (item.Exter_comm_flag != 2)
                    {
                        continue;
                    }

                    if (FilterOrderInfo(item))
                    {
                        StockCommandInfo obj = new StockCommandInfo(item);

                        // FilterHidedCommand returns true for rows to hide, so only rows it
                        // rejects are kept.
                        if (!FilterHidedCommand(obj))
                        {
                            _orderInfos.Add(obj);
                        }
                        // Set before the OrderInfos setter attaches ItemIsSelectedChanged, so this
                        // reset does not reach that handler or republish the summary.
                        obj.IsSelected = false;

                    }
                }
            }
            // The new collection is sorted by Command_id descending, e.g. ids 5, 9, 7 become 9, 7,
            // 5; assigning it through the setter wires every item's selection handler.
            this.Dispatcher.BeginInvoke(new Action(() => { OrderInfos = new ObservableCollection<StockCommandInfo>(from p in _orderInfos orderby p.Command_id descending select p); }));
        }

        /// <summary>
        /// Returns true when a command should be listed: approval status "2" or "4", not dropped by
        /// either checkbox rule, and executed by the current operator.
        /// </summary>
        private bool FilterOrderInfo(StockCommandInfoModel item)
        {
            //根据页面条件刷新委托列表
            if (item.Comm_appr_status != "2" && item.Comm_appr_status != "4")
            {
                return false;
            }
            else
            {
                // With the cancel checkbox off, commands with Command_status "5" or "6" are
                // dropped.
                if (IsTradCancelCheck == false)//不显示已撤
                {
                    if (item.Command_status == "5" || item.Command_status == "6")
                    {
                        return false;
                    }
                }

                // With the done checkbox off, commands with Execution_status "3" are dropped.
                if (IsTradDoneCheck == false)//不显示已成
                {
                    if (item.Execution_status == "3")
                    {
                        return false;
                    }
                }

                // int.Parse throws FormatException if OperatorAccount is not a number, and this
                // runs for every command that gets this far.
                if (item.Command_executor != int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount))//是否是当前操作员
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Returns true when the item should be left out; a null item is never treated as hidden.
        /// </summary>
        private bool FilterHidedCommand(StockCommandInfo item)
        {
            if (item == null)
            {
                return false;
            }

            // HideCommand is refreshed from the remark on every check, so remark edits take effect
            // without further calls.
            item.GetIsHideCommandByRemakInfo(); 

            // With show-hidden ticked nothing is filtered out, whatever HideCommand says.
            if(IsShowHideCheck)//显示已隐藏
            {
                return false;
            }
            else 
            {
                if(item.HideCommand)
                {
                    return true;
                }
            }

            return false;
        }

        ICommand refreshCommand;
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
        /// 刷新指令
        /// </summary>
        public void RefreshCommandInfo()
        {
            QueryCommandInfos();
        }

        ICommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new DelegateCommand(DoCancelSelectCommand);
                }
                return cancelCommand;
            }
        }

        /// <summary>
        /// 指令撤销事件
        /// </summary>
        private void DoCancelSelectCommand()
        {
            // One ticked row takes the single-confirm path, none raises an alert, and several go
            // through the batch confirm and hint dialogs.
            if (OrderInfos == null || OrderInfos.Count == 0)
            {
                return;
            }

            if (OrderInfos.Where(p => p.IsSelected).Count() == 1)
            {
                DoDBOrderInfoCommand(OrderInfos.Where(p => p.IsSelected).FirstOrDefault());
            }
            else if (OrderInfos.Where(p => p.IsSelected).Count() == 0)
            {
                Alert("请选择指令记录再操作!");
            }
            else
            {
                if (commandCancelInfoReps == null)
                {
                    commandCancelInfoReps = new List<StockCommandInfoRsp>();
                }
                // Only ticked rows in the listed states are offered: Command_status "1", "2" or
                // "7", or "3" with Execution_status other than "3". For example, ticked rows with
                // status "1", "5" and "3"/"2" give two entries. Status "9" is accepted by the
                // single-row path in DoDBOrderInfoCommand but not here.
                commandCancelInfoReps.Clear();

                //预申报或申报中的指令均可撤销
                foreach (StockCommandInfo item in OrderInfos.Where(p => p.IsSelected && (p.Command_status == "1" || p.Command_status == "2" || p.Command_status == "7" || (p.Command_status == "3" && p.Execution_status != "3"))))
                {
                    commandCancelInfoReps.Add(new StockCommandInfoRsp(item) { OrderMsg = "指令撤销发送中..." });
                }

                if (commandCancelInfoReps.Count() == 0)
                {
                    Alert("可撤销指令数为0!");
                    return;
                }

                StockCommandCancelConfirmViewModel vm = new StockCommandCancelConfirmViewModel();
                vm.ShowOrderInfoRsps(commandCancelInfoReps, commandCancelInfoReps.Count());
                // Anything other than an explicit true from the confirm dialog cancels the whole
                // batch.
                if (this.ShowDialog<StockCommandCancelConfirmView>(vm) != true)
                    return;
                hintCancelVm = new StockCommandCancelHintViewModel();
                // The send handler is attached before the dialog is shown, and it is removed and
                // the field cleared once the dialog call returns, so later replies are not
                // forwarded.
                hintCancelVm.OnSendCommandInfo += OnSendCancelInfo;
                hintCancelVm.ShowCommandInfoRsps(commandCancelInfoReps, 0, 0);
                this.ShowDialog<StockCommandCancelHintView>(hintCancelVm);

                hintCancelVm.OnSendCommandInfo -= OnSendCancelInfo;
                hintCancelVm = null;
            }

        }

        /// <summary>
        /// One cancel request is sent per row; StrTag carries the command id as text, and the send
        /// result message is not checked.
        /// </summary>
        private void OnSendCancelInfo(List<StockCommandInfoRsp> orderInfos)
        {
            foreach (StockCommandInfoRsp item in orderInfos)
            {
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_3_2DTO req = new ReqFunctdsecuL_3_2DTO(op.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                req.comm_id = item.Command_id;
                req.is_withdraw = 1;
                req.exch_no = item.Exchange_no;
                req.OperatorID = item.OperatorID;
                req.StrTag = item.Command_id.ToString();
                string msg;
                op.TradeLogic.AsyncSend(req, out msg, Instance_OnCommandCancelReceviedCallBack);
            }
        }

        private void Instance_OnCommandCancelReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // The callback removes itself from the request, then hands the reply to the hint
            // dialog only while that dialog is still open.
            req.OnReceviedCallBack -= Instance_OnCommandCancelReceviedCallBack;
            if (hintCancelVm != null)
            {
                hintCancelVm.Instance_OnReceviedCommandCallBack(req, unpacker);
            }
        }

        /// <summary>
        /// 撤销指令数据库的指令
        /// </summary>
        /// <param name="OrderInfo"></param>
        private void DoDBOrderInfoCommand(StockCommandInfo OrderInfo)
        {
            if (OrderInfo == null)
                return;

            // The single-row path allows Command_status "1", "2", "7" or "9", or "3" while
            // Execution_status is not "3"; any other state gets an alert and nothing is sent.
            if (OrderInfo.Command_status != "1" && OrderInfo.Command_status != "7" && OrderInfo.Command_status != "2" && OrderInfo.Command_status != "9"
                && !(OrderInfo.Command_status == "3" && OrderInfo.Execution_status != "3"))
            {
                Alert("该指令状态无法撤销");
                return;
            }

            string msg = string.Empty;
            // The confirm text lists id, code, direction name from the data dictionary, and
            // quantity.
            msg = "指令序号：" + OrderInfo.Command_id + "\t\n";
            msg += "证券代码：" + OrderInfo.StockCode + "\t\n";
            msg += "订单方向：" + DataDictionaryCenter.Instance.GetNameByFieldValue("comm_dir", OrderInfo.Command_dir.ToString()) + "\t\n";
            msg += "指令数量：" + OrderInfo.Command_qty + "\t\n";
       

            if (ConfirmObject(CreateStackPanel("您确认要撤销该笔指令吗?", msg), "提示") == true)
            {
                DoCancelOrder(OrderInfo);
            }
        }

        /// <summary>
        /// 撤销指令
        /// </summary>
        private void DoCancelOrder(StockCommandInfo order)
        {
            if (order == null)
            {
                return;
            }

            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_3_2DTO req = new ReqFunctdsecuL_3_2DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.exch_no = order.Exchange_no;
            req.comm_id = order.Command_id;
            req.is_withdraw = 1;
            string msg;
            // The send result is not checked here; success or failure is reported from
            // Instance_OnReceviedCallBack.
            op.TradeLogic.AsyncSend(req, out msg, Instance_OnReceviedCallBack);
            LogHelper.Logger.Info("发送指令撤销:" + req.comm_id);
        }

        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself first, then shows the alert on the UI thread or writes
            // the error to the message log.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;

            if (req.IsSuccess)
            {
                this.Dispatcher.Invoke(() => { Alert("指令撤销发送成功！"); });
            }

            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
            }
        }

        public override void UnInit()
        {
            // Only the items of the current collection are detached from ItemIsSelectedChanged.
            foreach(var o in orderInfos)
            {
                o.OnIsSelectedChanged -= ItemIsSelectedChanged;
            }
            EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg>>().Unsubscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied -= Instance_OnCommandInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate -= Instance_OnCommandInfoUpdated;
            // Saves the filter checkboxes once more on teardown; passing null works because
            // ForceToSave does not read its argument.
            ForceToSave(null);
            base.UnInit();
        }
    }
}
