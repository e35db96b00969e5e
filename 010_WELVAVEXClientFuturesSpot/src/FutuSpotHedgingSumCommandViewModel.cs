/*
 * Shows futures-and-spot hedging command summaries in a grid, one row per command batch number,
 * and merges the futures summary and the spot summary that share that number into a single row.
 * Rows are built from the two trading data centers at startup and on query, and are then kept
 * current through the data centers' received and update events. Each new row sends one
 * asynchronous request, and its callback fills in the basket and base-difference fields. Three
 * check flags are loaded from and saved to a server-side setup template, and NeedRemove uses them
 * to decide which rows stay visible. Commands on the selected rows cancel or modify the child
 * commands, publish the selected batch numbers, choose grid columns or export the grid, and UnInit
 * saves the flags and detaches every handler.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// SetProperty, Dispatcher, myDispatachInvoke, EventAggregator, Alert and ShowDialog are
    /// inherited from LDWindowViewModel, because this class declares none of them and is not
    /// partial.
    /// </summary>
    public class FutuSpotHedgingSumCommandViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Grid row source. After each insert it is replaced by a new sorted collection, so the
        /// view must bind through the property and not keep the old instance.
        /// </summary>
        private ObservableCollection<FutuSpotCommandSumModel> _FutuSpotSumCommandList = new ObservableCollection<FutuSpotCommandSumModel>();
        public ObservableCollection<FutuSpotCommandSumModel> FutuSpotSumCommandList
        {
            get { return _FutuSpotSumCommandList; }
            set { SetProperty(ref _FutuSpotSumCommandList, value); }
        }

        /// <summary>
        /// Has no setter, so any selection change must modify this same instance. DoCancel,
        /// DoModify and SelectionChanged all read it.
        /// </summary>
        private ObservableCollection<FutuSpotCommandSumModel> _SelectedFutuSpotSumCommands = new ObservableCollection<FutuSpotCommandSumModel>();
        /// <summary>
        /// 选中的指令集合
        /// </summary>
        public ObservableCollection<FutuSpotCommandSumModel> SelectedFutuSpotSumCommands
        {
            get { return _SelectedFutuSpotSumCommands; }
        }
        /// <summary>
        /// 已取消指令
        /// </summary>
        private bool _IsTradCancelCheck;
        /// <summary>
        /// When false, NeedRemove drops rows whose combined state is cancelDone, and rows in
        /// partCancel whose cancelled plus filled quantities on both legs equal the total command
        /// quantity.
        /// </summary>
        public bool IsTradCancelCheck
        {
            get { return _IsTradCancelCheck; }
            set { SetProperty(ref _IsTradCancelCheck, value); }
        }
        /// <summary>
        /// 执行中指令
        /// </summary>
        private bool _IsTradExeCheck;
        /// <summary>
        /// When false, NeedRemove can drop rows in the strikeDone state where either leg has filled
        /// less than it commanded.
        /// </summary>
        public bool IsTradExeCheck
        {
            get { return _IsTradExeCheck; }
            set { SetProperty(ref _IsTradExeCheck, value); }
        }
        /// <summary>
        /// 已成交指令
        /// </summary>
        private bool _IsTradDoneCheck;
        /// <summary>
        /// When false, NeedRemove drops rows where both legs have filled exactly their command
        /// quantity. The flags are only checked when a row is processed, so changing one hides
        /// nothing already shown until OrderSelectCmd rebuilds the list.
        /// </summary>
        public bool IsTradDoneCheck
        {
            get { return _IsTradDoneCheck; }
            set { SetProperty(ref _IsTradDoneCheck, value); }
        }
        /// <summary>
        /// 配置实体
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// 配置实体类型
        /// </summary>
        ConfigType configtype = ConfigType.FutuSpotHedgingSumCommandViewModel;
        /// <summary>
        /// Order matters here. The flags are loaded before the first fill so that the saved choices
        /// filter it, and the data-center handlers are attached only after that fill.
        /// </summary>
        public FutuSpotHedgingSumCommandViewModel()
        {
            // Replaces the default template from the field initializer. SaveSetConfig later writes
            // the flags back into this same object, so template fields this class never touches go
            // back to the server unchanged.
            st = SetupTemplateHelper.LoadFromServer(configtype);

            this.IsTradDoneCheck = st.IsTraded;
            this.IsTradCancelCheck = st.IsCancel;
            this.IsTradExeCheck = st.IsExecuteButNotTraded;
            GetAllSumCommandList();

            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandSumInfoRecevied += Instance_OnFutuCommandSumInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandSumInfoUpdate += Instance_OnFutuCommandSumInfoUpdate;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoRecevied += Instance_OnSpotCommandSumInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoUpdate += Instance_OnSpotCommandSumInfoUpdated;
            // Saves the flags whenever a StopWorkEventArg is published, separately from UnInit.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        //获取全部现货和股指的指令汇总数据
        private void GetAllSumCommandList()
        {
            // Clearing first and then replaying every cached summary applies the current flags to
            // every batch. Futures summaries go first, so the spot pass mostly updates rows that
            // already exist.
            FutuSpotSumCommandList.Clear();
            // Each cached summary takes the same path as a live update, so startup and refresh
            // produce the same rows as event-driven updates.
            foreach (var item in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandSumInfo())
            {
                UpdateFutuSumCommandInfo(item);
            }
            foreach (var item in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockCommandSumInfo())
            {
                UpdateSpotSumCommandInfo(item);
            }
        }
        /// <summary>
        /// Saves the flags first, then removes exactly the delegates added in the constructor, so
        /// no data-center event reaches this instance after it is torn down.
        /// </summary>
        public override void UnInit()
        {
            SaveSetConfig();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandSumInfoRecevied -= Instance_OnFutuCommandSumInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandSumInfoUpdate -= Instance_OnFutuCommandSumInfoUpdate;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoRecevied -= Instance_OnSpotCommandSumInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoUpdate -= Instance_OnSpotCommandSumInfoUpdated;
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);

            base.UnInit();
        }
        /// <summary>
        /// 保存勾选的查询条件到服务器端
        /// </summary>
        public void SaveSetConfig()
        {
            // Copies the three check flags into the template loaded at construction before sending
            // the whole template back to the server.
            st.IsTraded = IsTradDoneCheck;
            st.IsCancel = IsTradCancelCheck;
            st.IsExecuteButNotTraded = IsTradExeCheck;
            SetupTemplateHelper.SaveToServer(st, configtype);
        }
        /// <summary>
        /// 软件关闭前保存查询条件
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        /// <summary>
        /// Batch event: each summary in the list is merged on its own, in list order.
        /// </summary>
        void Instance_OnFutuCommandSumInfoRecevied(List<FutuCommandSumInfoModel> obj)
        {
            foreach (var item in obj)
            {
                UpdateFutuSumCommandInfo(item);
            }
        }

        /// <summary>
        /// Single-summary event, merged the same way as a batch item.
        /// </summary>
        void Instance_OnFutuCommandSumInfoUpdate(FutuCommandSumInfoModel obj)
        {
            UpdateFutuSumCommandInfo(obj);
        }

        /// <summary>
        /// 更新汇总指令
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateFutuSumCommandInfo(FutuCommandSumInfoModel obj)
        {
            // The whole merge runs inside myDispatachInvoke. A throw anywhere is caught and logged
            // with its message only, and that summary is then dropped without a retry.
            myDispatachInvoke(() =>
            {
                try
                {
                    // The batch number is the row key. A futures summary and a spot summary with
                    // the same number always land on the same row.
                    var orderSumInfo = FutuSpotSumCommandList.FirstOrDefault(p => p.CommandBatchNo == obj.comm_batch_no);
                    if (orderSumInfo != null)
                    {
                        // Update path for an existing row: it overwrites the futures fields and
                        // the combined totals, and keeps the spot fields from the last spot
                        // update.
                        Dispatcher.Invoke(() =>
                        {
                            orderSumInfo.ContractCode = obj.contrc_code;
                            orderSumInfo.FutuDirection = obj.comm_dir;
                            orderSumInfo.ContractNum = obj.comm_qty;
                            orderSumInfo.FutuOrderQty = obj.order_qty;
                            orderSumInfo.FutuCancelQty = obj.comm_cancel_qty;
                            orderSumInfo.FutuAwaitCancelQty = obj.comm_await_cancel_qty;
                            orderSumInfo.FutuStrikeQty = obj.strike_qty;
                            orderSumInfo.FutuDealMarketValue = obj.strike_amt;
                            // The ratio is zero when command minus cancel minus awaiting-cancel is
                            // zero; otherwise it divides filled by command minus cancel only.
                            // Example: command 10, cancel 6, awaiting 4 gives 0, even though
                            // command minus cancel is 4.
                            orderSumInfo.FutuDealRatio = (obj.comm_qty - obj.comm_cancel_qty - obj.comm_await_cancel_qty) == 0 ? 0 : (obj.strike_qty / (obj.comm_qty - obj.comm_cancel_qty));
                            orderSumInfo.FutuAccount = obj.asset_acco_no;
                            orderSumInfo.FutuProduct = obj.pd_no;
                            orderSumInfo.FutuProductName = obj.Product_Name;
                            orderSumInfo.FutuExchangeGroupName = obj.Exch_group_name;
                            orderSumInfo.FutuAccountName = obj.Asset_account_name;
                            orderSumInfo.FutuExchangeGroup = obj.exch_group_no;
                            orderSumInfo.OpenClose = obj.contrc_dir;
                            // Each combined total is this futures value plus the spot value stored
                            // on the row. Example: comm_qty 5 and SpotCommandQty 1000 give
                            // CommandNum 1005.
                            orderSumInfo.CommandNum = obj.comm_qty + orderSumInfo.SpotCommandQty;
                            orderSumInfo.OrderNum = obj.order_qty + orderSumInfo.SpotOrderQty;
                            orderSumInfo.DealVolume = obj.strike_qty + orderSumInfo.SpotStrikeQty;   //编辑期现指令汇总：【成交数量】
                            orderSumInfo.Cancel_qty = obj.comm_cancel_qty + orderSumInfo.SpotCancelQty;   //编辑期现指令汇总：【撤销数量】
                            orderSumInfo.HedgeType = obj.hedge_type;
                            orderSumInfo.Command_date = obj.comm_date;
                            orderSumInfo.Command_time = obj.comm_time;
                            orderSumInfo.Command_end_date = obj.comm_end_date;
                            orderSumInfo.Command_end_time = obj.comm_end_time;

                            // The combined state is worked out from the summed command, order,
                            // cancel and awaiting-cancel quantities of both legs.
                            orderSumInfo.CommandState = GetCommandStatus(orderSumInfo.ContractNum + orderSumInfo.SpotCommandQty, orderSumInfo.FutuOrderQty + orderSumInfo.SpotOrderQty, orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty, orderSumInfo.FutuAwaitCancelQty + orderSumInfo.SpotAwaitCancelQty);
                            // A row that now fails the flags is taken out of the grid and returns
                            // before calcPanKou runs.
                            if (NeedRemove(orderSumInfo))
                            {
                                FutuSpotSumCommandList.Remove(orderSumInfo);
                                return;
                            }

                            //盘口差
                            orderSumInfo.calcPanKou();
                        });
                        // Returning here skips the filter and the basket request. Both run only
                        // when a row is first created.
                        return;
                    }

                    // Only new rows go through the operation-way and operator filter; rows already
                    // in the grid are updated without it.
                    if (!this.FilterFutuCommandInfo(obj))
                        return;

                    // Looks for the spot summary with the same batch number and operation way
                    // "76". If there is none, the spot fields default to zero or empty and
                    // SpotDirection to -1, which the basket callback reads as "no spot leg".
                    var spotCommand = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockCommandSumInfo().FirstOrDefault(o => o.Batch_no == obj.comm_batch_no && o.Command_oper_way == "76");

                    orderSumInfo = new FutuSpotCommandSumModel()
                    {
                        SpotDealMarketValue = spotCommand == null ? 0 : spotCommand.Execution_amt,
                        SpotDealRatio = spotCommand == null ? 0 : (spotCommand.Command_qty - spotCommand.Cancel_qty) == 0 ? 0 : (double)spotCommand.Execution_qty / (spotCommand.Command_qty - spotCommand.Cancel_qty),

                        SpotAccount = spotCommand == null ? 0 : spotCommand.AssetAccoNo,
                        SpotProduct = spotCommand == null ? 0 : spotCommand.Product_No,
                        SpotExchangeGroup = spotCommand == null ? 0 : spotCommand.Exch_group_No,
                        SpotAccountName = spotCommand == null ? "" : spotCommand.Asset_account_name,
                        SpotProductName = spotCommand == null ? "" : spotCommand.Product_Name,
                        SpotExchangeGroupName = spotCommand == null ? "" : spotCommand.Exch_group_name,
                        SpotDirection = spotCommand == null ? -1 : spotCommand.Command_dir,
                        SpotCommandQty = spotCommand == null ? 0 : spotCommand.Command_qty,
                        SpotOrderQty = spotCommand == null ? 0 : spotCommand.Order_qty,
                        SpotCancelQty = spotCommand == null ? 0 : spotCommand.Cancel_qty,
                        SpotStrikeQty = spotCommand == null ? 0 : spotCommand.Execution_qty,

                        CommandNum = obj.comm_qty + (spotCommand == null ? 0 : spotCommand.Command_qty),
                        OrderNum = obj.order_qty + (spotCommand == null ? 0 : spotCommand.Order_qty),
                        DealVolume = obj.strike_qty + (spotCommand == null ? 0 : spotCommand.Execution_qty),
                        Cancel_qty = obj.comm_cancel_qty + (spotCommand == null ? 0 : spotCommand.Cancel_qty),

                        CommandBatchNo = obj.comm_batch_no,
                        ContractCode = obj.contrc_code,
                        FutuDirection = obj.comm_dir,
                        ContractNum = obj.comm_qty,
                        FutuOrderQty = obj.order_qty,
                        FutuCancelQty = obj.comm_cancel_qty,
                        FutuAwaitCancelQty = obj.comm_await_cancel_qty,
                        FutuStrikeQty = obj.strike_qty,
                        FutuDealMarketValue = obj.strike_amt,
                        FutuDealRatio = (obj.comm_qty - obj.comm_cancel_qty - obj.comm_await_cancel_qty) == 0 ? 0 : (obj.strike_qty / (obj.comm_qty - obj.comm_cancel_qty)),
                        FutuAccount = obj.asset_acco_no,
                        FutuProduct = obj.pd_no,
                        FutuExchangeGroup = obj.exch_group_no,
                        FutuProductName = obj.Product_Name,
                        FutuExchangeGroupName = obj.Exch_group_name,
                        FutuAccountName = obj.Asset_account_name,
                        OpenClose = obj.contrc_dir,
                        Command_operator = obj.comm_opor,
                        Command_operator_name = obj.Command_operator_name,
                        HedgeType = obj.hedge_type,
                        Command_executor = obj.comm_executor,
                        Command_executor_name = obj.Command_executor_name,
                        
                        Command_date = obj.comm_date,
                        Command_time = obj.comm_time,
                        Command_end_date = obj.comm_end_date,
                        Command_end_time = obj.comm_end_time,

                    };
                    // Same state formula as the update path, here with the spot values taken from
                    // the paired summary.
                    orderSumInfo.CommandState = GetCommandStatus(orderSumInfo.ContractNum + orderSumInfo.SpotCommandQty, orderSumInfo.FutuOrderQty + orderSumInfo.SpotOrderQty, orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty, orderSumInfo.FutuAwaitCancelQty + orderSumInfo.SpotAwaitCancelQty);

                    // A new row that fails the flags is dropped without being inserted and without
                    // a basket request. A later update for that batch goes through the filter and
                    // create path again.
                    if (NeedRemove(orderSumInfo))
                        return;

                    //盘口差
                    orderSumInfo.calcPanKou();

                    // Inserts at the front, then rebuilds the collection sorted by batch number in
                    // descending order and assigns it through the property so a change
                    // notification is raised. Example: rows 12 and 7 plus a new 9 become 12, 9, 7.
                    Dispatcher.Invoke(() =>
                        {
                            FutuSpotSumCommandList.Insert(0, orderSumInfo);
                            FutuSpotSumCommandList = new ObservableCollection<FutuSpotCommandSumModel>(FutuSpotSumCommandList.OrderByDescending(o => o.CommandBatchNo).ToList());
                        });

                    // Asks for the batch's details (row_count -1), using the enum's integer code
                    // as the trade type. req_OnSpotSumReceviedCallBack fills the basket fields
                    // when the reply arrives.
                    var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                    var reqCommandInfoDTO = new ReqFuncpubL_17_126DTO(operatorInfo.CommonDTO);
                    reqCommandInfoDTO.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqCommandInfoDTO.CommonDTO.func_code);
                    reqCommandInfoDTO.record_batch_no = obj.comm_batch_no;
                    reqCommandInfoDTO.comm_trd_type = CommndTrdType.conditional_orders.GetHashCode();
                    reqCommandInfoDTO.row_count = -1;
                    string localKey;
                    operatorInfo.TradeLogic.AsyncSend(reqCommandInfoDTO, out localKey, req_OnSpotSumReceviedCallBack);
                }
                catch (Exception err)
                {
                    // Only the exception message is logged; the stack trace is not kept.
                    LogHelper.Logger.Error("期货对冲指令汇总订单报错：" + err.Message);
                }
            });
        }

        /// <summary>
        /// Accepts a futures summary only when its operation way is "76" and its operator is either
        /// the logged-in operator or the SuperAdmin_or_fundmanager_Authority code. Example:
        /// logged-in operator 1001 and command operator 2002 are rejected unless 2002 equals that
        /// code.
        /// </summary>
        private bool FilterFutuCommandInfo(FutuCommandSumInfoModel orderInfo)
        {
            if (orderInfo.comm_oper_way != "76")
                return false;
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            if (orderInfo.comm_opor != operatorInfo.CommonDTO.operator_no && DealType.SuperAdmin_or_fundmanager_Authority.GetHashCode() != orderInfo.comm_opor)
                return false;
            return true;
        }

        /// <summary>
        /// Batch event: each spot summary in the list is merged on its own.
        /// </summary>
        void Instance_OnSpotCommandSumInfoRecevied(List<StockCommandSumInfoModel> obj)
        {
            foreach (var item in obj)
            {
                UpdateSpotSumCommandInfo(item);
            }
        }

        /// <summary>
        /// Single spot summary event, merged the same way as a batch item.
        /// </summary>
        void Instance_OnSpotCommandSumInfoUpdated(StockCommandSumInfoModel obj)
        {
            UpdateSpotSumCommandInfo(obj);
        }

        /// <summary>
        /// Mirrors UpdateFutuSumCommandInfo with the legs swapped. It creates or updates the row
        /// for the spot summary's batch, filters new rows, and requests basket details for them.
        /// </summary>
        private void UpdateSpotSumCommandInfo(StockCommandSumInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                try
                {
                    // Batch_no is compared with the int CommandBatchNo. When a row is created it
                    // is cast to int.
                    var orderSumInfo = FutuSpotSumCommandList.FirstOrDefault(p => p.CommandBatchNo == obj.Batch_no);
                    if (orderSumInfo != null)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            // Overwrites only the spot fields and the combined totals; the futures
                            // fields keep their last values.
                            orderSumInfo.SpotDealMarketValue = obj.Execution_amt;
                            // The explicit double cast keeps the fraction. Example: command 1000,
                            // cancel 200, executed 400 gives 400 / 800 = 0.5; the ratio is 0 when
                            // command equals cancel.
                            orderSumInfo.SpotDealRatio = (obj.Command_qty - obj.Cancel_qty) == 0 ? 0 : (double)obj.Execution_qty / (obj.Command_qty - obj.Cancel_qty);
                            orderSumInfo.SpotAccount = obj.AssetAccoNo;
                            orderSumInfo.SpotProduct = obj.Product_No;
                            orderSumInfo.SpotExchangeGroup = obj.Exch_group_No;
                            orderSumInfo.SpotAccountName = obj.Asset_account_name;
                            orderSumInfo.SpotProductName = obj.Product_Name;
                            orderSumInfo.SpotExchangeGroupName = obj.Exch_group_name;
                            orderSumInfo.SpotDirection = obj.Command_dir;
                            orderSumInfo.SpotCommandQty = obj.Command_qty;
                            orderSumInfo.SpotOrderQty = obj.Order_qty;
                            orderSumInfo.SpotCancelQty = obj.Cancel_qty;
                            orderSumInfo.SpotStrikeQty = obj.Execution_qty;
                            orderSumInfo.CommandNum = obj.Command_qty + orderSumInfo.ContractNum;
                            orderSumInfo.OrderNum = obj.Order_qty + orderSumInfo.FutuOrderQty;
                            orderSumInfo.DealVolume = obj.Execution_qty + orderSumInfo.FutuStrikeQty;   //编辑期现指令汇总：【成交数量】
                            orderSumInfo.Cancel_qty = obj.Cancel_qty + orderSumInfo.FutuCancelQty;   //编辑期现指令汇总：【撤销数量】

                            // Dates and times come from the spot summary here and from the futures
                            // summary in the futures path, so whichever leg updates last sets
                            // them.
                            orderSumInfo.Command_date = obj.Command_date;
                            orderSumInfo.Command_time = obj.Command_time;
                            orderSumInfo.Command_end_date = obj.Command_end_date;
                            orderSumInfo.Command_end_time = obj.Command_end_time;
                            // Same combined-state formula as the futures path.
                            orderSumInfo.CommandState = GetCommandStatus(orderSumInfo.ContractNum + orderSumInfo.SpotCommandQty, orderSumInfo.FutuOrderQty + orderSumInfo.SpotOrderQty, orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty, orderSumInfo.FutuAwaitCancelQty + orderSumInfo.SpotAwaitCancelQty);

                            // A row that fails the flags after this update is removed and skips
                            // calcPanKou.
                            if (NeedRemove(orderSumInfo))
                            {
                                FutuSpotSumCommandList.Remove(orderSumInfo);
                                return;
                            }

                            //盘口差
                            orderSumInfo.calcPanKou();
                        });
                        return;
                    }

                    // The filter applies only when a row is created from a spot summary.
                    if (!this.FilterSpotCommandInfo(obj))
                        return;

                    // Finds the futures summary with the same batch number and operation way "76".
                    // If there is none, the futures quantities are 0, ContractCode is empty and
                    // FutuDirection is -1.
                    var futuCommand = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandSumInfo().FirstOrDefault(o => o.comm_batch_no == obj.Batch_no && o.comm_oper_way == "76");

                    orderSumInfo = new FutuSpotCommandSumModel()
                    {

                        CommandBatchNo = (int)obj.Batch_no,
                        ContractCode = futuCommand == null ? "" : futuCommand.contrc_code,
                        FutuDirection = futuCommand == null ? -1 : futuCommand.comm_dir,
                        ContractNum = futuCommand == null ? 0 : futuCommand.comm_qty,
                        FutuOrderQty = futuCommand == null ? 0 : futuCommand.order_qty,
                        FutuCancelQty = futuCommand == null ? 0 : futuCommand.comm_cancel_qty,
                        FutuAwaitCancelQty = futuCommand == null ? 0 : futuCommand.comm_await_cancel_qty,
                        FutuStrikeQty = futuCommand == null ? 0 : futuCommand.strike_qty,
                        FutuDealMarketValue = futuCommand == null ? 0 : futuCommand.strike_amt,
                        FutuDealRatio = futuCommand == null ? 0 : (futuCommand.comm_qty - futuCommand.comm_cancel_qty - futuCommand.comm_await_cancel_qty) == 0 ? 0 : (futuCommand.strike_qty / (futuCommand.comm_qty - futuCommand.comm_cancel_qty)),
                        FutuAccount = futuCommand == null ? 0 : futuCommand.asset_acco_no,
                        FutuProduct = futuCommand == null ? 0 : futuCommand.pd_no,
                        FutuExchangeGroup = futuCommand == null ? 0 : futuCommand.exch_group_no,
                        HedgeType = futuCommand == null ? 0 : futuCommand.hedge_type,
                        FutuProductName = futuCommand == null ? "" : futuCommand.Product_Name,
                        FutuExchangeGroupName = futuCommand == null ? "" : futuCommand.Exch_group_name,
                        FutuAccountName = futuCommand == null ? "" : futuCommand.Asset_account_name,
                        OpenClose = futuCommand == null ? 0 : futuCommand.contrc_dir,
                        SpotDealMarketValue = obj.Execution_amt,
                        SpotDealRatio = (obj.Command_qty - obj.Cancel_qty) == 0 ? 0 : (double)obj.Execution_qty / (obj.Command_qty - obj.Cancel_qty),
                        SpotAccount = obj.AssetAccoNo,
                        SpotProduct = obj.Product_No,
                        SpotExchangeGroup = obj.Exch_group_No,
                        SpotAccountName = obj.Asset_account_name,
                        SpotProductName = obj.Product_Name,
                        SpotExchangeGroupName = obj.Exch_group_name,
                        SpotDirection = obj.Command_dir,
                        SpotCommandQty = obj.Command_qty,
                        SpotOrderQty = obj.Order_qty,
                        SpotCancelQty = obj.Cancel_qty,
                        SpotStrikeQty = obj.Execution_qty,
                        CommandNum = obj.Command_qty + (futuCommand == null ? 0 : futuCommand.comm_qty),
                        OrderNum = obj.Order_qty + (futuCommand == null ? 0 : futuCommand.order_qty),
                        DealVolume = obj.Execution_qty + (futuCommand == null ? 0 : futuCommand.strike_qty),

                        Cancel_qty = obj.Cancel_qty + (futuCommand == null ? 0 : futuCommand.comm_cancel_qty),

                        Command_operator = obj.Command_operator,
                        Command_operator_name = obj.Command_operator_name,
                        Command_executor = obj.Command_executor,
                        Command_executor_name = obj.Command_executor_name,

                        Command_date = obj.Command_date,
                        Command_time = obj.Command_time,
                        Command_end_date = obj.Command_end_date,
                        Command_end_time = obj.Command_end_time,
                    };

                    // State from both legs' summed quantities, where the futures side may be all
                    // zeros.
                    orderSumInfo.CommandState = GetCommandStatus(orderSumInfo.ContractNum + orderSumInfo.SpotCommandQty, orderSumInfo.FutuOrderQty + orderSumInfo.SpotOrderQty, orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty, orderSumInfo.FutuAwaitCancelQty + orderSumInfo.SpotAwaitCancelQty);

                    // A new row rejected by the flags is neither inserted nor sent a basket
                    // request.
                    if (NeedRemove(orderSumInfo))
                        return;

                    //盘口差
                    orderSumInfo.calcPanKou();

                    // Front insert followed by a descending sort on batch number, the same as the
                    // futures path.
                    Dispatcher.Invoke(() =>
                        {
                            FutuSpotSumCommandList.Insert(0, orderSumInfo);
                            FutuSpotSumCommandList = new ObservableCollection<FutuSpotCommandSumModel>(FutuSpotSumCommandList.OrderByDescending(o => o.CommandBatchNo).ToList());
                        });

                    // Requests the batch's basket details. The callback finds the row again by
                    // record_batch_no in whichever collection is current when it runs.
                    var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                    var reqCommandInfoDTO = new ReqFuncpubL_17_126DTO(operatorInfo.CommonDTO);
                    reqCommandInfoDTO.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqCommandInfoDTO.CommonDTO.func_code);
                    reqCommandInfoDTO.record_batch_no = (int)obj.Batch_no;
                    reqCommandInfoDTO.comm_trd_type = CommndTrdType.conditional_orders.GetHashCode();
                    reqCommandInfoDTO.row_count = -1;
                    string localKey;
                    operatorInfo.TradeLogic.AsyncSend(reqCommandInfoDTO, out localKey, req_OnSpotSumReceviedCallBack);
                }
                catch (Exception err)
                {
                    LogHelper.Logger.Error("期货对冲交易汇总订单报错：" + err.Message);
                }
            });
        }

        /// <summary>
        /// Removes itself from the request first, so it handles this reply only once. Only the
        /// first returned record is used, and nothing happens if no row still has that batch
        /// number.
        /// </summary>
        private void req_OnSpotSumReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotSumReceviedCallBack;
            if (req.IsSuccess)
            {
                var results = BaseClient.GetFuncpubL_17_126Models(req, unpacker);
                if (results.Count > 0)
                {
                    var result = results[0];

                    var match = FutuSpotSumCommandList.FirstOrDefault(o => o.CommandBatchNo == result.record_batch_no);
                    if (match != null)
                    {
                        // The raw values are always stored and calcPanKou is rerun. The display
                        // strings below are filled only for the legs the row actually has.
                        match.BasketNum = result.basket_copies;
                        match.BasketName = result.basket_name;
                        match.OrderPanKou = result.hedging_pankou;
                        match.ReplaceCash = result.cash_replace_amt;
                        match.BasketsBaseDiff = result.basket_base_diff;
                        match.NominalBaseDiff = result.name_base_diff;
                        match.TrackingDeviation = result.track_base_diff;
                        match.calcPanKou();
                        // SpotDirection -1 marks a row created from a futures summary with no
                        // matching spot summary. Basket fields are shown only when a spot leg
                        // exists.
                        if (match.SpotDirection != -1)
                        {
                            match.ShowBasketNum = result.basket_copies.ToString();
                            match.ShowBasketName = result.basket_name;
                            // "N2" formats with two decimals and group separators in the current
                            // culture, so 1234.5 becomes 1,234.50 under an English culture.
                            match.ShowReplaceCash = result.cash_replace_amt.ToString("N2");
                        }
                        // The nominal base difference needs only the futures leg.
                        if (match.FutuDirection != -1)
                        {
                            match.ShowNominalBaseDiff = result.name_base_diff.ToString("N2");
                        }
                        // The basket base difference, the pankou and the tracking deviation are
                        // shown only when both legs exist.
                        if (match.SpotDirection != -1 && match.FutuDirection != -1)
                        {
                            match.ShowBasketsBaseDiff = result.basket_base_diff.ToString("N2");
                            match.ShowOrderPanKou = result.hedging_pankou.ToString("N2");
                            match.ShowTrackingDeviation = result.track_base_diff.ToString("N2");
                        }
                    }
                }
            }
            else
            {
                // On failure the row keeps default basket values and its display strings stay
                // unset.
                LogHelper.Logger.Error("期货对冲交易汇总订单获取对冲篮子信息失败：" + req.ErrorInfo);
            }
        }

        /// <summary>
        /// Same rule as FilterFutuCommandInfo, applied to the spot summary's operation way and
        /// operator fields.
        /// </summary>
        private bool FilterSpotCommandInfo(StockCommandSumInfoModel orderInfo)
        {
            if (orderInfo.Command_oper_way != "76")
                return false;
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            if (orderInfo.Command_operator != operatorInfo.CommonDTO.operator_no && DealType.SuperAdmin_or_fundmanager_Authority.GetHashCode() != orderInfo.Command_operator)
                return false;
            return true;
        }

        /// <summary>
        /// 通过状态 要不要移除此项
        /// </summary>
        /// <param name="orderSumInfo"></param>
        /// <returns></returns>
        private bool NeedRemove(FutuSpotCommandSumModel orderSumInfo)
        {
            // The flags are checked in order and the first match removes the row. Example for
            // partCancel: cancels 2 + 300 plus fills 8 + 700 equal 1010, and commands 10 + 1000
            // also equal 1010, so the row is removed.
            if (IsTradCancelCheck == false)
            {
                if (orderSumInfo.CommandState == CommandStatus.cancelDone.GetHashCode().ToString()
                || (orderSumInfo.CommandState == CommandStatus.partCancel.GetHashCode().ToString() && orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty + orderSumInfo.FutuStrikeQty + orderSumInfo.SpotStrikeQty == orderSumInfo.SpotCommandQty + orderSumInfo.ContractNum))
                {
                    return true;
                }
            }
            if (IsTradExeCheck == false)
            {
                if (orderSumInfo.CommandState == CommandStatus.strikeDone.GetHashCode().ToString())
                {
                    // Only reached for rows whose combined state equals strikeDone (3, the code of
                    // submitSuccess). The row is dropped when either side has filled less than
                    // commanded.
                    if (orderSumInfo.ContractNum > orderSumInfo.FutuStrikeQty || orderSumInfo.SpotCommandQty > orderSumInfo.SpotStrikeQty)
                    {
                        return true;
                    }
                }
            }
            // This check ignores state. A leg with zero commanded and zero filled counts as done,
            // so a spot-only row (ContractNum 0, FutuStrikeQty 0) is removed as soon as its spot
            // fills equal its spot command.
            if (IsTradDoneCheck == false)
            {
                if (orderSumInfo.ContractNum == orderSumInfo.FutuStrikeQty && orderSumInfo.SpotCommandQty == orderSumInfo.SpotStrikeQty)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rules are tested in order and the first match wins. The result is the enum code as a
        /// string, and other code compares it as a string. Example: command 10, order 12, no
        /// cancels matches no rule and falls back to noSubmit.
        /// </summary>
        private string GetCommandStatus(double commqty, double orderqty, double cancelqty, double awaitcancelqty)
        {
            //未提交
            if (orderqty == 0 && cancelqty == 0 && awaitcancelqty == 0) return CommandStatus.noSubmit.GetHashCode().ToString();

            // Partly ordered with no cancel activity. Example: command 10, order 4 gives
            // submitted.
            if ((orderqty > 0) && ((commqty > orderqty) && (cancelqty == 0) && (awaitcancelqty == 0))) return CommandStatus.submitted.GetHashCode().ToString();

            // Fully ordered with no cancel activity. Example: command 10, order 10 gives
            // submitSuccess.
            if ((commqty == orderqty) && (cancelqty == 0) && (awaitcancelqty == 0)) return CommandStatus.submitSuccess.GetHashCode().ToString();

            // Reached only when a cancel is pending and nothing has been cancelled yet.
            if ((cancelqty == 0) && (awaitcancelqty > 0)) return CommandStatus.AwaitingCancel.GetHashCode().ToString();

            // Any cancelled amount above zero and below the command quantity gives partCancel,
            // whatever is awaiting cancel. Example: command 10, cancel 3.
            if ((commqty > cancelqty) && (cancelqty > 0)) return CommandStatus.partCancel.GetHashCode().ToString();

            // Everything cancelled. Example: command 10, cancel 10.
            if ((commqty == cancelqty)) return CommandStatus.cancelDone.GetHashCode().ToString();

            return CommandStatus.noSubmit.GetHashCode().ToString();
        }

        #region 表格相关
        /// <summary>
        /// Set by the view through SetRadGridView and null until then. DoCustomColumn and
        /// ExportData both use it.
        /// </summary>
        RadGridView gridView;
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // Applies the stored column layout saved under this grid type's key.
            GridFieldManager.InitGridField(GridType.FutuSpotHedgingSumCommandView.ToString(), gridView);
        }
        /// <summary>
        /// 设置自选列命令 设置recordquerynavibar中的自选列表格列
        /// </summary>
        private ICommand _CustomColumnsCommand;
        /// <summary>
        /// Created on first read, so the view always binds the same command instance.
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (_CustomColumnsCommand == null)
                {
                    _CustomColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return _CustomColumnsCommand;
            }
        }
        /// <summary>
        /// 处理设置表格列命令
        /// </summary>
        private void DoCustomColumn()
        {
            // The column dialog gets the same key and grid as InitGridField, so its changes apply
            // to the layout stored under that key.
            var viewModel = new GridParamDlgViewModel(GridType.FutuSpotHedgingSumCommandView.ToString(), gridView, null);
            ShowDialog<GridParamDlgView>(viewModel);
        }

        private ICommand _ExportDataCommand;
        /// <summary>
        /// 导出表格数据
        /// </summary>
        public ICommand ExportDataCommand
        {
            get
            {
                if (_ExportDataCommand == null)
                {
                    _ExportDataCommand = new DelegateCommand(ExportData);
                }
                return _ExportDataCommand;
            }
        }

        /// <summary>
        /// 导出表格的数据到excel
        /// </summary>
        private void ExportData()
        {
            var helper = new GridViewExportHelper();
            // Exports whatever gridView currently shows; this needs SetRadGridView to have been
            // called.
            helper.Export(gridView, this);
        }

        #endregion

        #region 选中行

        private ICommand selectionChangedCommand;
        /// <summary>
        /// 选中变化命令
        /// </summary>
        public ICommand SelectionChangedCommand
        {
            get
            {
                if (selectionChangedCommand == null)
                {
                    selectionChangedCommand = new DelegateCommand(SelectionChanged);
                }
                return selectionChangedCommand;
            }
        }
        /// <summary>
        /// 选中变化的命令处理
        /// </summary>
        private void SelectionChanged()
        {
            // Runs on a worker thread: it copies the selected batch numbers into a new list and
            // publishes them. Subscribers that use Prism's default publisher-thread option also
            // run on this worker thread.
            Task.Run(() =>
            {
                var ea = new FutuSpotSumCommandClickEventArg();
                ea.BatchNos = new List<int>();
                foreach (var item in SelectedFutuSpotSumCommands)
                {
                    ea.BatchNos.Add(item.CommandBatchNo);
                }
                EventAggregator.GetEvent<PubSubEvent<FutuSpotSumCommandClickEventArg>>().Publish(ea);
            });
        }
        #endregion

        #region 撤销
        private ICommand _CancelCommand;
        /// <summary>
        /// 撤销汇总指令
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                {
                    _CancelCommand = new DelegateCommand(DoCancel);
                }
                return _CancelCommand;
            }
        }
        /// <summary>
        /// Collects the child commands of every selected batch from both data centers and keeps
        /// only those that can still be cancelled. It then either opens a confirmation dialog or
        /// sends the cancels directly.
        /// </summary>
        private void DoCancel()
        {
            if (SelectedFutuSpotSumCommands.Count == 0)
            {
                Alert("请选择需撤销的指令");
                return;
            }

            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            List<FutuSpotCommandCancelModel> futuCancels = new List<FutuSpotCommandCancelModel>();
            List<FutuSpotCommandCancelModel> spotCancels = new List<FutuSpotCommandCancelModel>();
            foreach (var item in SelectedFutuSpotSumCommands)
            {

                foreach (var command in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo(item.CommandBatchNo))
                {
                    // A child command can be cancelled when it is noSubmit or submitted, or
                    // submitSuccess with a strike status other than strikeDone.
                    if ((command.comm_status == CommandStatus.noSubmit.GetHashCode().ToString() || command.comm_status == CommandStatus.submitted.GetHashCode().ToString()) ||
                        (command.comm_status == CommandStatus.submitSuccess.GetHashCode().ToString() && command.strike_status != CommandStatus.strikeDone.GetHashCode().ToString()))
                    {
                        futuCancels.Add(new FutuSpotCommandCancelModel()
                        {
                            Product = command.Product_Name,
                            Account = command.Asset_account_name,
                            ExchangeGroup = command.Exch_group_name,

                            StockCode = command.contrc_code,
                            Command_Id = command.comm_id,
                            OpenClose = command.contrc_dir,
                            Exchange_no = command.exch_no,
                            Command_dir = command.comm_dir,
                            Command_qty = command.comm_qty,
                            Limit_price = command.comm_limit_price,
                            OrderMsg = "待确认撤销",
                        });
                    }
                }
                foreach (var command in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo(item.CommandBatchNo))
                {
                    if (command.Command_status == CommandStatus.noSubmit.GetHashCode().ToString() || command.Command_status == CommandStatus.submitted.GetHashCode().ToString() || (command.Command_status == CommandStatus.submitSuccess.GetHashCode().ToString() && command.Execution_status != CommandStatus.strikeDone.GetHashCode().ToString()))
                    {
                        // The spot account name is looked up from the asset account number and is
                        // empty when unknown; futures commands carry the name themselves.
                        var assetinfo = DataToNoMap.Instance.GetAssetAccountByNo(command.AssetAccoNo);
                        spotCancels.Add(new FutuSpotCommandCancelModel()
                        {
                            Product = command.Product_Name,
                            Account = assetinfo == null ? "" : assetinfo.asset_acco_name,
                            ExchangeGroup = command.Exch_group_name,
                            Command_Id = command.Command_id,
                            StockCode = command.StockCode,
                            StockName = command.StockName,
                            Exchange_no = command.Exchange_no,
                            Command_dir = command.Command_dir,
                            Command_qty = command.Command_qty,
                            Limit_price = command.Limit_price,
                            OrderMsg = "待确认撤销",
                        });
                    }
                }
            }
            // An alert is shown only when neither leg has a cancellable child command. One leg
            // alone is enough to continue.
            if (futuCancels.Count <= 0 && spotCancels.Count <= 0)
            {
                Alert("所选记录不满足撤销条件");
                return;
            }

            // This setting defaults to true and is read from FutuCommandToolBarViewModel's
            // configuration. When it is on, the dialog is left to do any sending and this method
            // sends nothing.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.FutuCommandToolBarViewModel, KeyList.befor_cancel_confirm.ToString(), true))
            {
                var vm = new FutuSpotCommandCancelDlgViewModel(futuCancels, spotCancels);
                ShowDialog<FutuSpotCommandCancelDlgView>(vm);
                return;
            }

            // One asynchronous cancel per futures child command, with is_withdraw set from
            // CancelType.Cancel.
            foreach (var item in futuCancels)
            {
                ReqFunctdfutuL_3_2DTO reqCancelInfo = new ReqFunctdfutuL_3_2DTO(operatorInfo.CommonDTO);
                reqCancelInfo.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqCancelInfo.CommonDTO.function_code);
                reqCancelInfo.exch_no = item.Exchange_no;
                reqCancelInfo.comm_id = item.Command_Id;
                reqCancelInfo.is_withdraw = CancelType.Cancel.GetHashCode();

                string localKey;
                operatorInfo.TradeLogic.AsyncSend(reqCancelInfo, out localKey, Instance_OnFutuCancelReceviedCallBack);
                LogHelper.Logger.Info("撤单:" + reqCancelInfo);
            }

            // One asynchronous cancel per spot child command, using the securities request type
            // instead.
            foreach (var item in spotCancels)
            {
                ReqFunctdsecuL_3_2DTO reqCancelInfo = new ReqFunctdsecuL_3_2DTO(operatorInfo.CommonDTO);
                reqCancelInfo.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqCancelInfo.CommonDTO.function_code);
                reqCancelInfo.exch_no = item.Exchange_no;
                reqCancelInfo.comm_id = item.Command_Id;
                reqCancelInfo.is_withdraw = CancelType.Cancel.GetHashCode();

                string localKey;
                operatorInfo.TradeLogic.AsyncSend(reqCancelInfo, out localKey, Instance_OnSpotCancelReceviedCallBack);
                LogHelper.Logger.Info("撤单:" + reqCancelInfo);
            }
        }

        /// <summary>
        /// Detaches itself, reports any failure to the message log, and then re-queries the futures
        /// summaries and child commands, whether or not the cancel succeeded.
        /// </summary>
        private void Instance_OnFutuCancelReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnFutuCancelReceviedCallBack;
            if (!req.IsSuccess) MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
            //撤单后 期现子单的撤销数量不为0时，不会进入到回报处理中
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryFutuCommandSumInfo();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryFutuCommandInfo();
        }

        /// <summary>
        /// Spot counterpart: detaches, reports any failure, and re-queries the stock summaries and
        /// child commands in every case.
        /// </summary>
        private void Instance_OnSpotCancelReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnSpotCancelReceviedCallBack;
            if (!req.IsSuccess) MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
            //撤单后 期现子单的撤销数量不为0时，不会进入到回报处理中
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
        }
        #endregion

        #region 修改
        private ICommand _ModifyCommand;
        /// <summary>
        /// 修改命令
        /// </summary>
        public ICommand ModifyCommand
        {
            get
            {
                if (_ModifyCommand == null)
                {
                    _ModifyCommand = new DelegateCommand(DoModify);
                }
                return _ModifyCommand;
            }
        }

        /// <summary>
        /// Uses the same selection and eligibility rule as DoCancel, but always opens the modify
        /// dialog. The new price and quantity start out equal to the current values, so an
        /// untouched entry changes nothing.
        /// </summary>
        private void DoModify()
        {
            if (SelectedFutuSpotSumCommands.Count == 0)
            {
                Alert("请选择需要修改的指令");
                return;
            }
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            List<FutuSpotCommandModifyModel> futuCommandModifyInfos = new List<FutuSpotCommandModifyModel>();
            List<FutuSpotCommandModifyModel> spotCommandModifyInfos = new List<FutuSpotCommandModifyModel>();
            foreach (var item in SelectedFutuSpotSumCommands)
            {
                foreach (var command in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo(item.CommandBatchNo))
                {
                    if (command.comm_status == CommandStatus.noSubmit.GetHashCode().ToString() || command.comm_status == CommandStatus.submitted.GetHashCode().ToString() || (command.comm_status == CommandStatus.submitSuccess.GetHashCode().ToString() && command.strike_status != CommandStatus.strikeDone.GetHashCode().ToString()))
                    {
                        futuCommandModifyInfos.Add(new FutuSpotCommandModifyModel()
                        {
                            Product = command.Product_Name,
                            Account = command.Asset_account_name,
                            ExchangeGroup = command.Exch_group_name,
                            StockCode = command.contrc_code,
                            Command_Id = command.comm_id,
                            CommandBatchNo = command.comm_batch_no,
                            OpenClose = command.contrc_dir,
                            Command_dir = command.comm_dir,
                            Command_qty = command.comm_qty,
                            Limit_price = command.comm_limit_price,
                            Step_price = command.Step_price,
                            NewCommand_price = command.comm_limit_price,
                            NewCommand_qty = command.comm_qty,
                            Command_begin_date = command.comm_begin_date,
                            Command_begin_time = command.comm_begin_time,
                            Command_end_date = command.comm_end_date,
                            Command_end_time = command.comm_end_time,
                            OrderMsg = "待修改"
                        });
                    }
                }
                foreach (var command in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo(item.CommandBatchNo))
                {
                    if (command.Command_status == CommandStatus.noSubmit.GetHashCode().ToString() || command.Command_status == CommandStatus.submitted.GetHashCode().ToString() || (command.Command_status == CommandStatus.submitSuccess.GetHashCode().ToString() && command.Execution_status != CommandStatus.strikeDone.GetHashCode().ToString()))
                    {
                        // As in DoCancel, the spot account name comes from the account map and is
                        // empty when the number is unknown.
                        var assetinfo = DataToNoMap.Instance.GetAssetAccountByNo(command.AssetAccoNo);
                        spotCommandModifyInfos.Add(new FutuSpotCommandModifyModel()
                        {
                            Product = command.Product_Name,
                            Account = assetinfo == null ? "" : assetinfo.asset_acco_name,
                            ExchangeGroup = command.Exch_group_name,
                            Command_Id = command.Command_id,
                            CommandBatchNo = (int)command.Batch_no,
                            StockCode = command.StockCode,
                            StockName = command.StockName,
                            Exchange_no = command.Exchange_no,
                            Command_dir = command.Command_dir,
                            Command_qty = command.Command_qty,
                            Limit_price = command.Limit_price,
                            NewCommand_price = command.Limit_price,
                            NewCommand_qty = command.Command_qty,
                            Command_begin_date = command.Command_begin_date,
                            Command_begin_time = command.Command_begin_time,
                            Command_end_date = command.Command_end_date,
                            Command_end_time = command.Command_end_time,
                            OrderMsg = "待修改"
                        });
                    }
                }
            }
            // Alerts and stops only when neither leg has a modifiable child command.
            if (futuCommandModifyInfos.Count == 0 && spotCommandModifyInfos.Count == 0)
            {
                Alert("所选指令状态无法修改");
                return;
            }
            FutuSpotCommandModifyDlgViewModel viewModel = new FutuSpotCommandModifyDlgViewModel(futuCommandModifyInfos, spotCommandModifyInfos);
            ShowDialog<FutuSpotCommandModifyDlgView>(viewModel);
        }
        #endregion

        #region 查询

        private ICommand _OrderSelectCmd;
        /// <summary>
        /// 查询命令 主机管理菜单下能够用到
        /// </summary>
        public ICommand OrderSelectCmd
        {
            get
            {
                if (_OrderSelectCmd == null)
                {
                    _OrderSelectCmd = new DelegateCommand(DoOrderSelect);
                }
                return _OrderSelectCmd;
            }
        }

        /// <summary>
        /// Rebuilds the grid from the data centers' cached summaries and reapplies the current
        /// flags. Nothing new is fetched from the server.
        /// </summary>
        private void DoOrderSelect()
        {
            GetAllSumCommandList();
        }

        //刷新汇总指令表与子单指令表信息
        public void DoRefurbish()
        {
            // Asks both data centers to re-query their summaries. The results come back through
            // the received and update handlers attached in the constructor.
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryFutuCommandSumInfo();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
        }
        #endregion
    }
}
