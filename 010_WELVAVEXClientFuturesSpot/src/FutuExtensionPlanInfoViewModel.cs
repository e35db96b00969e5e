/*
 * Keeps a grid of futures roll tasks, each pairing a near contract with a far contract, and places
 * their orders automatically. An initial query fills both the task list and the wait-order list;
 * pushes from the trading data center then update or add rows, and fills with status "6" send
 * trade cost back to the server. Three background loops poll once a second: one sends a
 * near-close/far-open pair when the far ask minus the near bid exceeds the task's control spread,
 * one works wait orders one lot at a time, and one reprices traced orders that have rested too
 * long. When the spread falls back, further orders stop until a confirm dialog is answered, and
 * that answer arrives as an event. UnInit stops the loops and removes every subscription made in
 * the constructor.
 */
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom.Extensions;
using System.Threading;
using WELVAVEX.Client.MessageManager;
using LDsdkDefineEx;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// Registers itself with the quotation center as the subscriber for every contract in listsubs.
    /// Prices are read by polling the last quotation rather than through the callback at the end of
    /// the class.
    /// </summary>
    public class FutuExtensionPlanInfoViewModel : LDWindowViewModel, WELVAVEX.Client.Commom.Interface.IQuotaCallBack
    {
        /// <summary>
        /// Bound to the grid. The task reply replaces the whole collection and plan pushes insert
        /// into it, both on the UI thread. The three loops read it through a ToList snapshot taken
        /// at the start of each pass, so a replacement only reaches a loop on its next pass.
        /// </summary>
        public ObservableCollection<FutuExtensionPlanInfoModel> FutuExtensionPlanInfoList
        {
            get { return _FutuExtensionPlanInfoList; }
            set { SetProperty(ref _FutuExtensionPlanInfoList, value, "FutuExtensionPlanInfoList"); }
        }

        /// <summary>
        /// Set from the grid selection. Deleting reads TaskNo from it, and both click commands read
        /// OrderBatchNoStr from it. A plan push for this same object republishes the single-click
        /// event.
        /// </summary>
        public FutuExtensionPlanInfoModel SelectedFutuExtensionPlanInfo
        {
            get { return _SelectedFutuExtensionPlanInfo; }
            set
            {
                SetProperty(ref _SelectedFutuExtensionPlanInfo, value, "SelectedFutuExtensionPlanInfo");
            }
        }

        private ObservableCollection<FutuExtensionPlanInfoModel> _FutuExtensionPlanInfoList = new ObservableCollection<FutuExtensionPlanInfoModel>();
        private FutuExtensionPlanInfoModel _SelectedFutuExtensionPlanInfo;
        /// <summary>
        /// Stays null until SetRadGridView is called. The custom-column and export commands pass it
        /// on as it is.
        /// </summary>
        private RadGridView gridView;

        /// <summary>
        /// Both queries are asynchronous, so plan pushes may arrive before the task reply. When the
        /// reply lands it replaces the whole collection and carries over only the confirm flags of
        /// rows whose TaskNo matches.
        /// </summary>
        public FutuExtensionPlanInfoViewModel()
        {
            GetFutuExtensionPlanInfoList();
            GetFutuExtensionWaitOrderList();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnFutuExtensionPlanInfoUpdate += InStockTradingDataCenter_OnFutuExtensionPlanInfoUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnFutuExtensionWaitOrderUpdate += InStockTradingDataCenter_OnFutuExtensionWaitOrderUpdate;

            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoRecevied += InFutuTradingDataCenter_OnOrderInfoRecevied;

            EventAggregator.GetEvent<PubSubEvent<FutuSpotSyncConfirmEventArg>>().Subscribe(DoFutuExtensionConfirm);

            // Set before the tasks start, because each loop checks it before its first pass and
            // would exit at once if it were false. Each loop then runs on a thread-pool thread
            // until UnInit clears the flag.
            NeedRunning = true;
            Task.Run(() => { RunDoOrder(); });
            Task.Run(() => { RunDoWaitOrder(); });
            Task.Run(() => { RunModifyOrder(); });
        }

        /// <summary>
        /// A push is matched to a row by TaskNo against row_id, cast to int. A known row gets its
        /// quantities, spread settings, trace settings, batch strings and cost refreshed, while its
        /// names and contract codes stay as they were. An unknown row is built from scratch, and
        /// its names are resolved through DataToNoMap.
        /// </summary>
        void InStockTradingDataCenter_OnFutuExtensionPlanInfoUpdate(FuncpubL_19_419Model obj)
        {
            if (obj != null)
            {
                // Pushes arrive on the data center's thread. The lookup, the field updates and the
                // insert all run on the UI thread, where the collection bound to the grid changes,
                // so a second update for the same task finds the row the first inserted.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var item = FutuExtensionPlanInfoList.FirstOrDefault(o => o.TaskNo == (int)obj.row_id);
                    if (item != null)
                    {
                        // Both branches set the text to one of two fixed display strings, chosen
                        // by whether auto_order is 1. IsAutoOrder keeps the raw value, and
                        // RunDoOrder tests that value.
                        item.AutoOrder = obj.auto_order == 1 ? "是" : "否";
                        item.IsAutoOrder = obj.auto_order;
                        // FarOrderNum and NearOrderNum both come from ordered_qty, so they are
                        // equal after every push. RunDoOrder's readiness test therefore turns on
                        // the two strike counts.
                        item.FarOrderNum = obj.ordered_qty;
                        item.FarStrikeNum = obj.far_strike_qty;
                        item.FutuPriceType = obj.futu_price_type;
                        item.FarOrderBatchNoStr = obj.far_strike_order_batch_no_str;
                        item.HedgeType = obj.hedge_type;
                        item.SpreadControlValue = obj.spread_control_value;
                        item.SpreadMaxValue = obj.spread_max_value;
                        item.SpreadMinValue = obj.spread_min_value;
                        // MoniTerm is a fixed label followed by the control value. For example, a
                        // SpreadControlValue of 15 gives the label text followed by "15".
                        item.MoniTerm = "实际价差大于";
                        item.MoniTerm += item.SpreadControlValue;
                        item.NearOrderNum = obj.ordered_qty;
                        item.NearStrikeNum = obj.near_strike_qty;
                        item.NearOrderBatchNoStr = obj.near_strike_order_batch_no_str;
                        item.OneNum = obj.one_qty;
                        item.PriceDeviation = obj.futu_offset_change;
                        item.TargetNum = obj.target_qty;
                        item.IsTrace = obj.is_trace;
                        item.TracePriceType = obj.trace_price_type;
                        item.TraceDeviation = obj.trace_price_offset;
                        item.TraceInterval = obj.trig_time_intrv;
                        item.TraceTimes = obj.trace_times;
                        item.OrderBatchNoStr = obj.order_batch_no_str;
                        item.TradeCost = obj.trade_cost;
                        // The zero test guards the division. For example, TradeCost 1200 with
                        // NearStrikeNum 4 gives 300, and NearStrikeNum 0 gives 0 whatever the
                        // cost.
                        item.AvgTradeCost = item.NearStrikeNum == 0 ? 0 : item.TradeCost / item.NearStrikeNum;
                        //如果双击了就重发一下
                        if (item == SelectedFutuExtensionPlanInfo)
                        {
                            // DoSingleClick splits the freshly assigned OrderBatchNoStr again, so
                            // listeners of the single-click event receive the task's current batch
                            // numbers, including any added by this push.
                            DoSingleClick();
                        }
                    }
                    else
                    {
                        FutuExtensionPlanInfoModel model = new FutuExtensionPlanInfoModel();
                        model.AccountNo = obj.futu_asset_acco_no;
                        // Each lookup that returns null leaves its name field unset. The row is
                        // still added and shows only the number.
                        AssetInfoModel acc = DataToNoMap.Instance.GetAssetAccountByNo(obj.futu_asset_acco_no);
                        if (acc != null)
                        {
                            model.AccountName = acc.asset_acco_name;
                        }
                        model.AutoOrder = obj.auto_order == 1 ? "是" : "否";
                        model.IsAutoOrder = obj.auto_order;
                        model.Exch_group_No = obj.futu_exch_group_no;
                        ExchGroupInfoDatasModel exch = DataToNoMap.Instance.GetExchGroupByNo(obj.futu_exch_group_no);
                        if (exch != null)
                        {
                            model.Exch_group_Name = exch.exch_group_name;
                        }
                        model.FarContractCodeNo = obj.far_contrc_code_no;
                        ContractCodeInfo code1 = DataToNoMap.Instance.GetContractCodeInfo(obj.far_contrc_code_no);
                        if (code1 != null)
                        {
                            // The contract is queued in listsubs before the SubQuotation call
                            // below. The loops can only price the task once quotes for both legs
                            // exist.
                            AddSubCode(code1.Contrc_code_no, code1.Contract_code, code1.Exchange_no);
                            model.FarContractCode = code1.Contract_code;
                        }
                        model.FarOrderNum = obj.ordered_qty;
                        model.FarStrikeNum = obj.far_strike_qty;
                        model.FutuPriceType = obj.futu_price_type;
                        model.FarOrderBatchNoStr = obj.far_strike_order_batch_no_str;
                        model.HedgeType = obj.hedge_type;
                        model.IsTrace = obj.is_trace;
                        model.SpreadControlValue = obj.spread_control_value;
                        model.SpreadMaxValue = obj.spread_max_value;
                        model.SpreadMinValue = obj.spread_min_value;
                        model.MoniTerm = "实际价差大于";
                        model.MoniTerm += model.SpreadControlValue;
                        model.NearContractCodeNo = obj.near_contrc_code_no;
                        ContractCodeInfo code2 = DataToNoMap.Instance.GetContractCodeInfo(obj.near_contrc_code_no);
                        if (code2 != null)
                        {
                            AddSubCode(code2.Contrc_code_no, code2.Contract_code, code2.Exchange_no);
                            model.NearContractCode = code2.Contract_code;
                        }
                        model.NearOrderNum = obj.ordered_qty;
                        model.NearStrikeNum = obj.near_strike_qty;
                        model.NearOrderBatchNoStr = obj.near_strike_order_batch_no_str;
                        // The spread starts at zero. The next pass of RunDoOrder fills it from
                        // live quotes, and until then the order and modify loops compare their
                        // thresholds against 0.
                        model.NowBaseDiff = 0;
                        model.NowBaseDiffY = 0;
                        model.OneNum = obj.one_qty;
                        model.OrderBatchNoStr = obj.order_batch_no_str;
                        model.PriceDeviation = obj.futu_offset_change;
                        model.Product_No = obj.futu_order_pd_no;
                        ProductInfoDataModel pro = DataToNoMap.Instance.GetProductInfoByNo(obj.futu_order_pd_no);
                        if (pro != null)
                        {
                            model.Product_Name = pro.pd_name;
                        }
                        model.TargetNum = obj.target_qty;
                        model.TaskNo = (int)obj.row_id;
                        model.TraceDeviation = obj.trace_price_offset;
                        model.TraceInterval = obj.trig_time_intrv;
                        model.TracePriceType = obj.trace_price_type;
                        model.TraceTimes = obj.trace_times;
                        model.TradeCost = obj.trade_cost;
                        model.AvgTradeCost = model.NearStrikeNum == 0 ? 0 : model.TradeCost / model.NearStrikeNum;

                        // The whole of listsubs is passed each time, not only the two contracts of
                        // this row.
                        QuotationDataCenter.Instance.SubQuotation(listsubs, this);
                        // Inserting at index 0 puts the newest task at the top of the grid.
                        FutuExtensionPlanInfoList.Insert(0, model);
                    }
                }));
            }
        }

        /// <summary>
        /// Runs on the caller's thread without going through the dispatcher, because WaitOrderList
        /// is not bound to the UI. A row is matched by row_id. Only quantities, the batch string,
        /// the price type, the price offset and the hedge type are copied into it, and task_no
        /// keeps its first value.
        /// </summary>
        void InStockTradingDataCenter_OnFutuExtensionWaitOrderUpdate(FuncpubL_19_424Model obj)
        {
            if (obj != null)
            {
                FutuExtensionWaitOrderDoOrderModel item = WaitOrderList.FirstOrDefault(o => o.model.row_id == obj.row_id);
                if (item != null)
                {
                    item.model.order_qty = obj.order_qty;
                    item.model.ordered_qty = obj.ordered_qty;
                    item.model.near_strike_qty = obj.near_strike_qty;
                    item.model.far_strike_qty = obj.far_strike_qty;
                    item.model.order_batch_no_str = obj.order_batch_no_str;
                    item.model.futu_price_type = obj.futu_price_type;
                    item.model.futu_offset_change = obj.futu_offset_change;
                    item.model.hedge_type = obj.hedge_type;
                }
                else
                {
                    // An unknown row is appended with whatever stop, dialog and confirm state the
                    // wrapper starts with. RunDoWaitOrder picks it up on its next pass if its
                    // counts qualify.
                    WaitOrderList.Add(new FutuExtensionWaitOrderDoOrderModel { model = obj });
                }
            }
        }

        void InFutuTradingDataCenter_OnOrderInfoRecevied(OrderInfo obj)
        {
            // Only orders reported with status "6" are handled. Every other status is ignored
            // here.
            if (obj != null && obj.OrderStatus == "6")
            {
                // The fill arrives on the data center's thread; the task is looked up on the UI
                // thread, where the list bound to the grid changes.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A semicolon is placed on both sides of the list and around the batch number, so
                    // "12" matches "…;12;" but not "112", including the first number in the list.
                    var item = FutuExtensionPlanInfoList.FirstOrDefault(o => (";" + o.OrderBatchNoStr + ";").Contains(";" + obj.Batch_no + ";"));
                    //更新交易成本，累加
                    if (item != null)
                    {
                        Operator oper = OperatorManager.Instance.GetOperatorInfo();
                        // The 426 request names the task and the order batch so the server can add
                        // this fill's amount and volume to that task.
                        ReqFuncpubL_19_426DTO req = new ReqFuncpubL_19_426DTO(oper.CommonDTO);
                        req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                        req.task_no = item.TaskNo;
                        req.order_batch_no = obj.Batch_no;
                        // An open fill counts toward the far leg and a close fill toward the near
                        // leg. This matches DoOrderFutu, which closes the near contract and opens
                        // the far one. For example, a close fill of 3 lots sends near_strike_qty 3
                        // and far_strike_qty 0.
                        if (obj.CombOffsetFlag == (int)EnumOFFFlagType.OFF_OPEN) //开仓
                        {
                            req.strike_amt = obj.Execution_amt;
                            req.near_strike_qty = 0;
                            req.far_strike_qty = (int)obj.VolumeTraded;
                        }
                        else if (obj.CombOffsetFlag == (int)EnumOFFFlagType.OFF_CLOSE) //平仓
                        {
                            req.strike_amt = obj.Execution_amt;
                            req.near_strike_qty = (int)obj.VolumeTraded;
                            req.far_strike_qty = 0;
                        }
                        string strMsg;
                        // A false return means the request was not sent. The failure is only
                        // logged here and no alert is shown; a reply that arrives with an error is
                        // logged by the callback instead.
                        if (!oper.TradeLogic.AsyncSend(req, out strMsg, req_OnUpdateTradeCostReceviedCallBack))
                        {
                            WELVAVEX.Client.Commom.LogHelper.Logger.Error("更新期货移仓交易成本报错" + strMsg + ";任务编号：" + req.task_no);
                        }
                    }
                }));
            }
        }

        void req_OnUpdateTradeCostReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself from the request before anything else, so the same
            // request object cannot call it a second time.
            req.OnReceviedCallBack -= req_OnUpdateTradeCostReceviedCallBack;
            if (!req.IsSuccess)
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Error("更新期货移仓交易成本报错" + req.ErrorMessage + ";任务编号：" + (req as ReqFuncpubL_19_426DTO).task_no);
            }
        }

        /// <summary>
        /// Applies the answers from the confirm dialog. Each id in the order list is matched both
        /// as a wait order's row_id and as a task's TaskNo, and setting the confirm flag lets the
        /// next loop pass resume orders. Ids in the cancel list only mark a task's cancel confirm,
        /// which RunModifyOrder reads.
        /// </summary>
        void DoFutuExtensionConfirm(FutuSpotSyncConfirmEventArg arg)
        {
            if (arg != null)
            {
                foreach (ulong id in arg.FutuExtensionOrderConfirmRowIdList)
                {
                    FutuExtensionWaitOrderDoOrderModel item1 = WaitOrderList.FirstOrDefault(o => o.model.row_id == id);
                    if (item1 != null)
                    {
                        item1.IsConfirm = true;
                    }
                    FutuExtensionPlanInfoModel item2 = FutuExtensionPlanInfoList.FirstOrDefault(o => o.TaskNo == (int)id);
                    if (item2 != null)
                    {
                        item2.IsOrderConfirm = true;
                    }
                }
                foreach (ulong id in arg.FutuExtensionCancelOrderConfirmRowIdList)
                {
                    FutuExtensionPlanInfoModel item = FutuExtensionPlanInfoList.FirstOrDefault(o => o.TaskNo == (int)id);
                    if (item != null)
                    {
                        item.IsCancelOrderConfirm = true;
                    }
                }
            }
        }

        public override void UnInit()
        {
            // Cleared first so the loops leave after their current pass and one-second sleep. A
            // pass already running can still send orders before it ends.
            NeedRunning = false;

            // Detaching these handlers stops pushes, fills and confirm events from reaching this
            // instance after it is closed.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnFutuExtensionPlanInfoUpdate -= InStockTradingDataCenter_OnFutuExtensionPlanInfoUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnFutuExtensionWaitOrderUpdate -= InStockTradingDataCenter_OnFutuExtensionWaitOrderUpdate;

            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoRecevied -= InFutuTradingDataCenter_OnOrderInfoRecevied;

            EventAggregator.GetEvent<PubSubEvent<FutuSpotSyncConfirmEventArg>>().Unsubscribe(DoFutuExtensionConfirm);

            base.UnInit();
        }

        /// <summary>
        /// Contracts to subscribe to. Entries are only ever added, and AddSubCode keeps out
        /// duplicates.
        /// </summary>
        private List<SubQuotationCode> listsubs = new List<SubQuotationCode>();

        private void AddSubCode(int CodeNo, string Code, int ExchangeNo)
        {
            // An entry counts as present only when code number, code text and exchange all match.
            // For example, adding the same contract for a task's near leg and for another task's
            // far leg leaves a single entry.
            SubQuotationCode listSubCode = listsubs.FirstOrDefault(o => o.StockCodeNo == CodeNo && o.Code == Code && o.ExchangeNo == ExchangeNo);
            if (listSubCode == null)
            {
                listsubs.Add(new SubQuotationCode()
                {
                    Code = Code,
                    ExchangeNo = ExchangeNo,
                    StockCodeNo = CodeNo
                });
            }
        }

        /// <summary>
        /// Asks the server for the operator's roll tasks. OperatorAccount must parse as an int, or
        /// int.Parse throws before anything is sent. A send failure is logged and then shown with a
        /// blocking Invoke onto the UI thread.
        /// </summary>
        private void GetFutuExtensionPlanInfoList()
        {
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_419DTO req = new ReqFuncpubL_19_419DTO(oper.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.query_opor_no = int.Parse(oper.OperatorAccount);
            string strMsg;
            if (!oper.TradeLogic.AsyncSend(req, out strMsg, req_OnFutuExtensionPlanInfoReceviedCallBack))
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Error("查询期货移仓任务报错" + strMsg);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Alert("查询期货移仓任务报错" + strMsg);
                }));
            }
        }

        void req_OnFutuExtensionPlanInfoReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself first, as every reply handler in this class does.
            req.OnReceviedCallBack -= req_OnFutuExtensionPlanInfoReceviedCallBack;
            if (req.IsSuccess)
            {
                // The models are built on the reply thread into tmpList, and the bound collection
                // is only touched at the end on the UI thread. Lookups and field mapping match the
                // new-row branch of the plan push handler.
                var lists = UserClient.GetFuncpubL_19_419Models(req, unpacker);
                List<FutuExtensionPlanInfoModel> tmpList = new List<FutuExtensionPlanInfoModel>();
                foreach (var item in lists)
                {
                    //保留原有的报单信息
                    FutuExtensionPlanInfoModel oldItem = FutuExtensionPlanInfoList.FirstOrDefault(o => o.TaskNo == (int)item.row_id);

                    FutuExtensionPlanInfoModel model = new FutuExtensionPlanInfoModel();
                    model.AccountNo = item.futu_asset_acco_no;
                    AssetInfoModel acc = DataToNoMap.Instance.GetAssetAccountByNo(item.futu_asset_acco_no);
                    if (acc != null)
                    {
                        model.AccountName = acc.asset_acco_name;
                    }
                    model.AutoOrder = item.auto_order == 1 ? "是" : "否";
                    model.IsAutoOrder = item.auto_order;
                    model.Exch_group_No = item.futu_exch_group_no;
                    ExchGroupInfoDatasModel exch = DataToNoMap.Instance.GetExchGroupByNo(item.futu_exch_group_no);
                    if (exch != null)
                    {
                        model.Exch_group_Name = exch.exch_group_name;
                    }
                    model.FarContractCodeNo = item.far_contrc_code_no;
                    ContractCodeInfo code1 = DataToNoMap.Instance.GetContractCodeInfo(item.far_contrc_code_no);
                    if (code1 != null)
                    {
                        AddSubCode(code1.Contrc_code_no, code1.Contract_code, code1.Exchange_no);
                        model.FarContractCode = code1.Contract_code;
                    }
                    model.FarOrderNum = item.ordered_qty;
                    model.FarStrikeNum = item.far_strike_qty;
                    model.FutuPriceType = item.futu_price_type;
                    model.FarOrderBatchNoStr = item.far_strike_order_batch_no_str;
                    model.HedgeType = item.hedge_type;
                    model.IsTrace = item.is_trace;
                    model.SpreadControlValue = item.spread_control_value;
                    model.SpreadMaxValue = item.spread_max_value;
                    model.SpreadMinValue = item.spread_min_value;
                    model.MoniTerm = "实际价差大于";
                    model.MoniTerm += model.SpreadControlValue;
                    model.NearContractCodeNo = item.near_contrc_code_no;
                    ContractCodeInfo code2 = DataToNoMap.Instance.GetContractCodeInfo(item.near_contrc_code_no);
                    if (code2 != null)
                    {
                        AddSubCode(code2.Contrc_code_no, code2.Contract_code, code2.Exchange_no);
                        model.NearContractCode = code2.Contract_code;
                    }
                    model.NearOrderNum = item.ordered_qty;
                    model.NearStrikeNum = item.near_strike_qty;
                    model.NearOrderBatchNoStr = item.near_strike_order_batch_no_str;
                    model.NowBaseDiff = 0;
                    model.NowBaseDiffY = 0;
                    model.OneNum = item.one_qty;
                    model.OrderBatchNoStr = item.order_batch_no_str;
                    model.PriceDeviation = item.futu_offset_change;
                    model.Product_No = item.futu_order_pd_no;
                    ProductInfoDataModel pro = DataToNoMap.Instance.GetProductInfoByNo(item.futu_order_pd_no);
                    if (pro != null)
                    {
                        model.Product_Name = pro.pd_name;
                    }
                    model.TargetNum = item.target_qty;
                    model.TaskNo = (int)item.row_id;
                    model.TraceDeviation = item.trace_price_offset;
                    model.TraceInterval = item.trig_time_intrv;
                    model.TracePriceType = item.trace_price_type;
                    model.TraceTimes = item.trace_times;
                    model.TradeCost = item.trade_cost;
                    model.AvgTradeCost = model.NearStrikeNum == 0 ? 0 : model.TradeCost / model.NearStrikeNum;

                    // Without this copy, a task that is stopped and waiting for confirmation would
                    // come back with IsOrderStop false. RunDoOrder would then order again at the
                    // next wide spread without asking.
                    if (oldItem != null)
                    {
                        //恢复原有确认状态
                        model.IsOrderStop = oldItem.IsOrderStop;
                        model.IsOrderDialog = oldItem.IsOrderDialog;
                        model.IsOrderConfirm = oldItem.IsOrderConfirm;
                        model.IsCancelOrderStop = oldItem.IsCancelOrderStop;
                        model.IsCancelOrderDialog = oldItem.IsCancelOrderDialog;
                        model.IsCancelOrderConfirm = oldItem.IsCancelOrderConfirm;
                    }

                    tmpList.Add(model);
                }
                // The subscription is renewed once after every contract of the reply has been
                // queued.
                QuotationDataCenter.Instance.SubQuotation(listsubs, this);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The bound collection is replaced rather than cleared and refilled, so the
                    // grid rebinds once. The loops pick up the new object on their next snapshot.
                    FutuExtensionPlanInfoList = new ObservableCollection<FutuExtensionPlanInfoModel>(tmpList);
                }));
            }
            else
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Error("查询期货移仓任务报错" + req.ErrorMessage);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Alert("查询期货移仓任务报错" + req.ErrorMessage);
                }));
            }
        }

        /// <summary>
        /// Wait orders from the server, each wrapped with its own stop, dialog and confirm flags.
        /// It is filled by the query reply and by pushes, and RunDoWaitOrder reads it through a
        /// snapshot each pass.
        /// </summary>
        private List<FutuExtensionWaitOrderDoOrderModel> WaitOrderList = new List<FutuExtensionWaitOrderDoOrderModel>();
        /// <summary>
        /// Same request pattern as the task query, using function 424. OperatorAccount is parsed
        /// the same way.
        /// </summary>
        private void GetFutuExtensionWaitOrderList()
        {
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_424DTO req = new ReqFuncpubL_19_424DTO(oper.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.query_opor_no = int.Parse(oper.OperatorAccount);
            string strMsg;
            if (!oper.TradeLogic.AsyncSend(req, out strMsg, req_OnFutuExtensionWaitOrderReceviedCallBack))
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Error("查询期货移仓执行订单报错" + strMsg);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Alert("查询期货移仓执行订单报错" + strMsg);
                }));
            }
        }

        void req_OnFutuExtensionWaitOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnFutuExtensionWaitOrderReceviedCallBack;
            if (req.IsSuccess)
            {
                // Every returned row is appended as it stands. Matching by row_id happens only in
                // the push handler.
                var lists = UserClient.GetFuncpubL_19_424Models(req, unpacker);
                foreach (var item in lists)
                {
                    WaitOrderList.Add(new FutuExtensionWaitOrderDoOrderModel { model = item });
                }
            }
            else
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Error("查询期货移仓执行订单报错" + req.ErrorMessage);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Alert("查询期货移仓执行订单报错" + req.ErrorMessage);
                }));
            }
        }

        /// <summary>
        /// IsFutuSpotDialog lives on the shared data center and marks that a confirm dialog is
        /// already open. The first caller sets it and opens the dialog; later callers only publish
        /// their model to the dialog that is already open.
        /// </summary>
        private void DoDialogOrShowLog(FutuSpotSyncConfirmDlgModel confirm)
        {
            if (TraderDataCenterManager.Instance.InStockTradingDataCenter.IsFutuSpotDialog)
            {
                EventAggregator.GetEvent<PubSubEvent<FutuSpotSyncConfirmDlgModel>>().Publish(confirm);
            }
            else
            {
                TraderDataCenterManager.Instance.InStockTradingDataCenter.IsFutuSpotDialog = true;
                // The view model is created on the calling thread before the publish below, and
                // only showing the dialog is queued to the UI thread. The publish can therefore
                // run before the dialog appears.
                FutuSpotSyncConfirmDlgViewModel vm = new FutuSpotSyncConfirmDlgViewModel();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.ShowDialog<FutuSpotSyncConfirmDlgView>(vm);
                }));
                EventAggregator.GetEvent<PubSubEvent<FutuSpotSyncConfirmDlgModel>>().Publish(confirm);
            }
        }

        /// <summary>
        /// Read by all three loops and written by the constructor and UnInit. It is a plain field
        /// with no lock.
        /// </summary>
        private bool NeedRunning = true;
        /// <summary>
        /// Each pass first refreshes every task's spread from quotes and then decides on that same
        /// task. RunDoWaitOrder and RunModifyOrder read the spread this loop computes, so they
        /// depend on this loop running.
        /// </summary>
        private void RunDoOrder()
        {
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            while (NeedRunning)
            {
                var lists = FutuExtensionPlanInfoList.ToList();
                foreach (FutuExtensionPlanInfoModel item in lists)
                {
                    ContractCodeInfo SelectedCodeNear = DataToNoMap.Instance.GetContractCodeInfo(item.NearContractCodeNo);
                    ContractCodeInfo SelectedCodeFar = DataToNoMap.Instance.GetContractCodeInfo(item.FarContractCodeNo);

                    if (SelectedCodeNear != null && SelectedCodeFar != null)
                    {
                        QuotationData NearQuot = QuotationDataCenter.Instance.GetLastQuotation(SelectedCodeNear.Contrc_code_no, SelectedCodeNear.Exchange_no, SelectedCodeNear.Contract_code);
                        QuotationData FarQuot = QuotationDataCenter.Instance.GetLastQuotation(SelectedCodeFar.Contrc_code_no, SelectedCodeFar.Exchange_no, SelectedCodeFar.Contract_code);
                        if (NearQuot != null && FarQuot != null)
                        {
                            // The spread is the far ask minus the near bid, rounded to 2 places.
                            // For example, a far ask of 3520.5 and a near bid of 3500.25 give
                            // 20.25, and with a Contract_unit of 10 the money value is 202.5.
                            item.NowBaseDiff = Math.Round(FarQuot.futuData.AskPrice1 - NearQuot.futuData.BidPrice1, 2);
                            item.NowBaseDiffY = item.NowBaseDiff * SelectedCodeNear.Contract_unit;
                        }
                    }

                    // A new pair is considered only with auto order 1, the target not yet reached,
                    // and every sent lot filled on both legs. For example, target 10 with 4
                    // ordered and both strike counts at 4 qualifies, while a far strike count of 3
                    // makes the task wait.
                    if (item.IsAutoOrder == 1 && item.TargetNum > item.NearOrderNum && item.NearOrderNum == item.FarOrderNum
                        && item.NearOrderNum == item.NearStrikeNum && item.FarOrderNum == item.FarStrikeNum)
                    {
                        //当前实际月间价差大于报单监控价差
                        if (item.NowBaseDiff > item.SpreadControlValue)
                        {
                            //是否有需要停止的操作
                            if (item.IsOrderStop)
                            {
                                //是否确认了操作
                                if (item.IsOrderConfirm)
                                {
                                    // All three flags are cleared before ordering, so the next
                                    // time the spread narrows a new stop notice is sent and a
                                    // later restart asks again.
                                    item.IsOrderStop = false;
                                    item.IsOrderDialog = false;
                                    item.IsOrderConfirm = false;
                                    DoPreOrder(item);
                                }
                                else if (!item.IsOrderDialog)
                                {
                                    // IsOrderDialog is set first, so later passes do not raise
                                    // another restart request while this one waits for an answer
                                    // through DoFutuExtensionConfirm.
                                    item.IsOrderDialog = true;
                                    FutuSpotSyncConfirmDlgModel confirm = new FutuSpotSyncConfirmDlgModel();
                                    confirm.RowId = (ulong)item.TaskNo;
                                    confirm.WarnType = (int)EnumSyncType.FUTUEXTENSIONPLANORDERRESTART;
                                    confirm.WarnTime = DateTime.Now.ToString("HH:mm:ss");
                                    confirm.WarnInfo = "期货移仓下单恢复，方案序号：" + item.TaskNo;
                                    DoDialogOrShowLog(confirm);
                                }
                            }
                            else
                            {
                                // With no stop pending, a pair is sent on every pass where the
                                // spread is wide and the readiness test above holds.
                                DoPreOrder(item);
                            }
                        }
                        else//当前实际月间价差不大于下单监控价差
                        {
                            //如果没有任何操作，就单次报出并提示
                            if (!item.IsOrderStop)
                            {
                                // IsOrderStop stays true until a confirmed restart, so one
                                // narrowing produces exactly one stop notice however many passes
                                // it lasts.
                                item.IsOrderStop = true;
                                FutuSpotSyncConfirmDlgModel confirm = new FutuSpotSyncConfirmDlgModel();
                                confirm.RowId = (ulong)item.TaskNo;
                                confirm.WarnType = (int)EnumSyncType.FUTUEXTENSIONPLANORDERSTOP;
                                confirm.WarnTime = DateTime.Now.ToString("HH:mm:ss");
                                confirm.WarnInfo = "期货移仓下单停止，方案序号：" + item.TaskNo;
                                DoDialogOrShowLog(confirm);
                            }
                        }
                    }
                }
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Rechecks that both contracts and both quotes exist, sizes the lot, takes a fresh batch
        /// number and registers the execution order with the server. Only after that synchronous
        /// step succeeds are the two legs sent.
        /// </summary>
        private void DoPreOrder(FutuExtensionPlanInfoModel model)
        {
            ContractCodeInfo SelectedCodeNear = DataToNoMap.Instance.GetContractCodeInfo(model.NearContractCodeNo);
            ContractCodeInfo SelectedCodeFar = DataToNoMap.Instance.GetContractCodeInfo(model.FarContractCodeNo);

            if (SelectedCodeNear != null && SelectedCodeFar != null)
            {
                QuotationData NearQuot = QuotationDataCenter.Instance.GetLastQuotation(SelectedCodeNear.Contrc_code_no, SelectedCodeNear.Exchange_no, SelectedCodeNear.Contract_code);
                QuotationData FarQuot = QuotationDataCenter.Instance.GetLastQuotation(SelectedCodeFar.Contrc_code_no, SelectedCodeFar.Exchange_no, SelectedCodeFar.Contract_code);
                if (NearQuot != null && FarQuot != null)
                {
                    //调整下单手数，不超过目标手数
                    int OrderQty = model.OneNum;
                    // The lot size is cut so the task never exceeds its target. For example,
                    // OneNum 5 with NearOrderNum 10 and TargetNum 12 gives 10 + 5 > 12, so 2 lots
                    // are ordered.
                    if (model.NearOrderNum + OrderQty > model.TargetNum)
                    {
                        OrderQty = model.TargetNum - model.NearOrderNum;
                    }

                    Operator oper = OperatorManager.Instance.GetOperatorInfo();
                    int nBatchNo = 0;
                    if (oper != null)
                    {
                        nBatchNo = oper.GetOrderBatchNo();
                        // A batch number of 0 is treated as failure. The method returns before
                        // anything is registered or sent.
                        if (nBatchNo == 0)
                        {
                            MessageLogCenter.Instance.AddErrorMessage("获取订单批号失败");
                            WELVAVEX.Client.Commom.LogHelper.Logger.Error("下达期货移仓时获取订单批号失败");
                            return;
                        }
                    }
                    //要先新增执行订单
                    ReqFuncpubL_19_422DTO req = new ReqFuncpubL_19_422DTO(oper.CommonDTO);
                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                    req.co_no = oper.CommonDTO.opor_co_no;
                    req.task_no = model.TaskNo;
                    req.order_batch_no = nBatchNo;
                    req.one_qty = OrderQty;
                    LDFastMessageAdapter unpacker = null;
                    string strMsg = null;
                    // SyncSend blocks this loop's thread until the reply arrives. The unpacker is
                    // freed only on the success path, and only then are the legs sent under the
                    // same batch number.
                    if (oper.TradeLogic.SyncSend(req, ref strMsg, ref unpacker))
                    {
                        unpacker.FreeMsg();

                        DoOrderFutu(model, OrderQty, nBatchNo);
                    }
                    else
                    {
                        WELVAVEX.Client.Commom.LogHelper.Logger.Error("新增期货移仓任务订单失败" + strMsg);
                        MessageLogCenter.Instance.AddErrorMessage("新增期货移仓任务订单失败" + strMsg);
                    }
                }
                else
                {
                    WELVAVEX.Client.Commom.LogHelper.Logger.Error("新增期货移仓任务订单失败，无行情");
                }
            }
            else
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Error("新增期货移仓任务订单失败，合约代码有误");
            }
        }

        /// <summary>
        /// Sends the near leg as a close buy and the far leg as an open sell, with the same lot
        /// count and batch number. The fill handler relies on this open/close split to credit the
        /// far and near counts.
        /// </summary>
        private void DoOrderFutu(FutuExtensionPlanInfoModel model, int OrderQty, int nBatchNo)
        {
            ContractCodeInfo SelectedCodeNear = DataToNoMap.Instance.GetContractCodeInfo(model.NearContractCodeNo);
            ContractCodeInfo SelectedCodeFar = DataToNoMap.Instance.GetContractCodeInfo(model.FarContractCodeNo);

            if (SelectedCodeNear != null && SelectedCodeFar != null)
            {
                QuotationData NearQuot = QuotationDataCenter.Instance.GetLastQuotation(SelectedCodeNear.Contrc_code_no, SelectedCodeNear.Exchange_no, SelectedCodeNear.Contract_code);
                QuotationData FarQuot = QuotationDataCenter.Instance.GetLastQuotation(SelectedCodeFar.Contrc_code_no, SelectedCodeFar.Exchange_no, SelectedCodeFar.Contract_code);
                if (NearQuot != null && FarQuot != null)
                {
                    Operator oper = OperatorManager.Instance.GetOperatorInfo();

                    ReqFunctdfutuL_4_11DTO req = new ReqFunctdfutuL_4_11DTO(oper.CommonDTO);
                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                    req.order_oper_way = "43";//策略下单
                    req.hedge_type = model.HedgeType;
                    req.exch_group_no = model.Exch_group_No;
                    //订单账户
                    req.asset_acco_no = model.AccountNo;
                    req.exch_no = SelectedCodeNear.Exchange_no;
                    req.contrc_code = SelectedCodeNear.Contract_code;
                    req.contrc_name = SelectedCodeNear.Contract_name;

                    req.contrc_dir = (int)EnumOFFFlagType.OFF_CLOSE;
                    req.order_dir = (int)EnumDirectionType.ORDERBUY; //近端合约平仓买入
                    req.order_qty = OrderQty;
                    // Passing true adds the price offset for the near buy. The far leg passes
                    // false, which subtracts it; both prices are rounded to 2 places.
                    req.order_price = Math.Round(GetFutuPrice(NearQuot.futuData, model, SelectedCodeNear, true), 2);
                    req.order_batch_no = nBatchNo;

                    WELVAVEX.Client.Commom.LogHelper.Logger.Info("期货移仓平仓订单记录，订单批号：" + req.order_batch_no + "，合约代码：" + req.contrc_code
                        + "交易市场：" + req.exch_no + "，订单方向：" + req.order_dir + "开平方向" + req.contrc_dir + "，订单价格：" + req.order_price
                        + "，订单数量：" + req.order_qty + "，资产账户：" + req.asset_acco_no + "，交易组：" + req.exch_group_no + "，套保标志：" + req.hedge_type);

                    string strMsg;
                    // The far leg is sent whether or not the near leg's send returned true. Each
                    // failure is logged and posted to the message log on its own.
                    if (!oper.TradeLogic.AsyncSend(req, out strMsg, req_OnFutuOrderReceviedCallBack))
                    {
                        WELVAVEX.Client.Commom.LogHelper.Logger.Error("期货移仓平仓订单下达失败" + strMsg);
                        MessageLogCenter.Instance.AddErrorMessage("期货移仓平仓订单下达失败" + strMsg);
                    }
                    //再下开仓
                    ReqFunctdfutuL_4_11DTO req2 = new ReqFunctdfutuL_4_11DTO(oper.CommonDTO);
                    req2.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req2.CommonDTO.function_code);
                    req2.order_oper_way = "43";//策略下单
                    req2.hedge_type = model.HedgeType;
                    req2.exch_group_no = model.Exch_group_No;
                    //订单账户
                    req2.asset_acco_no = model.AccountNo;
                    req2.exch_no = SelectedCodeFar.Exchange_no;
                    req2.contrc_code = SelectedCodeFar.Contract_code;
                    req2.contrc_name = SelectedCodeFar.Contract_name;

                    req2.contrc_dir = (int)EnumOFFFlagType.OFF_OPEN;
                    req2.order_dir = (int)EnumDirectionType.ORDERSELL; //远端合约开仓卖出
                    req2.order_qty = OrderQty;
                    req2.order_price = Math.Round(GetFutuPrice(FarQuot.futuData, model, SelectedCodeFar, false), 2);
                    req2.order_batch_no = nBatchNo;

                    WELVAVEX.Client.Commom.LogHelper.Logger.Info("期货移仓开仓订单记录，订单批号：" + req2.order_batch_no + "，合约代码：" + req2.contrc_code
                       + "交易市场：" + req2.exch_no + "，订单方向：" + req2.order_dir + "开平方向" + req2.contrc_dir + "，订单价格：" + req2.order_price
                       + "，订单数量：" + req2.order_qty + "，资产账户：" + req2.asset_acco_no + "，交易组：" + req2.exch_group_no + "，套保标志：" + req2.hedge_type);

                    if (!oper.TradeLogic.AsyncSend(req2, out strMsg, req_OnFutuOrderReceviedCallBack))
                    {
                        WELVAVEX.Client.Commom.LogHelper.Logger.Error("期货移仓开仓订单下达失败" + strMsg);
                        MessageLogCenter.Instance.AddErrorMessage("期货移仓开仓订单下达失败" + strMsg);
                    }
                }
            }
        }

        /// <summary>
        /// Picks a base price by FutuPriceType, moves it by offset steps and clamps it to the daily
        /// limits. For example, buying with BUYSELLPRICE at bid 3500, Step_price 1 and
        /// PriceDeviation 2 gives 3502; with an upper limit of 3501 it becomes 3501.
        /// </summary>
        private double GetFutuPrice(FutuLevelRealTimeData futuData, FutuExtensionPlanInfoModel model, ContractCodeInfo SelectedContractCode, bool IsBuy)
        {
            double priceValue = 0;
            //1买卖1,2最新价,3卖买1
            if (model.FutuPriceType == (int)EnumFutuPriceType.BUYSELLPRICE)
            {
                priceValue = IsBuy ? futuData.BidPrice1 : futuData.AskPrice1;
            }
            else if (model.FutuPriceType == (int)EnumFutuPriceType.SELLBUYPRICE)
            {
                priceValue = IsBuy ? futuData.AskPrice1 : futuData.BidPrice1;
            }
            else
            {
                // Any price type other than the two opposite-side ones falls through to the last
                // price.
                priceValue = futuData.LastPrice;
            }

            if (IsBuy)
            {
                priceValue += SelectedContractCode.Step_price * model.PriceDeviation;
            }
            else
            {
                priceValue -= SelectedContractCode.Step_price * model.PriceDeviation;
            }

            //价格校验
            if (priceValue > futuData.UpperLimitPrice && futuData.UpperLimitPrice > 0.000001)
            {
                priceValue = futuData.UpperLimitPrice;
            }
            if (priceValue < futuData.LowerLimitPrice && futuData.LowerLimitPrice > 0)
            {
                priceValue = futuData.LowerLimitPrice;
            }

            return priceValue;
        }

        void req_OnFutuOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches itself, then reports a rejected order both to the log and to the message
            // log.
            req.OnReceviedCallBack -= req_OnFutuOrderReceviedCallBack;

            if (!req.IsSuccess)
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Error("期货移仓订单下达失败" + req.ErrorInfo);
                MessageLogCenter.Instance.AddErrorMessage("期货移仓订单下达失败" + req.ErrorInfo);
            }
        }
        /// <summary>
        /// Works only wait orders that still have lots to send and whose sent lots have all filled
        /// on both legs. Each qualifying order gets at most one lot per pass, priced through
        /// DoOrderFutu.
        /// </summary>
        void RunDoWaitOrder()
        {
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            while (NeedRunning)
            {
                var lists = WaitOrderList.ToList();
                var plans = FutuExtensionPlanInfoList.ToList();
                foreach (FutuExtensionWaitOrderDoOrderModel item in lists.Where(o => o.model.order_qty > o.model.ordered_qty
                    && o.model.ordered_qty == o.model.far_strike_qty && o.model.ordered_qty == o.model.near_strike_qty))
                {
                    // The wait order is tied to its task by task_no. A wait order with no matching
                    // task in the snapshot is skipped for this pass.
                    FutuExtensionPlanInfoModel model = plans.FirstOrDefault(o => o.TaskNo == item.model.task_no);
                    if (model != null)
                    {
                        ContractCodeInfo SelectedCodeNear = DataToNoMap.Instance.GetContractCodeInfo(model.NearContractCodeNo);
                        ContractCodeInfo SelectedCodeFar = DataToNoMap.Instance.GetContractCodeInfo(model.FarContractCodeNo);

                        if (SelectedCodeNear != null && SelectedCodeFar != null)
                        {
                            QuotationData NearQuot = QuotationDataCenter.Instance.GetLastQuotation(SelectedCodeNear.Contrc_code_no, SelectedCodeNear.Exchange_no, SelectedCodeNear.Contract_code);
                            QuotationData FarQuot = QuotationDataCenter.Instance.GetLastQuotation(SelectedCodeFar.Contrc_code_no, SelectedCodeFar.Exchange_no, SelectedCodeFar.Contract_code);
                            if (NearQuot != null && FarQuot != null)
                            {
                                //当前实际月间价差大于报单监控价差
                                if (model.NowBaseDiff > model.SpreadControlValue)
                                {
                                    //是否有需要停止的操作
                                    if (item.IsStop)
                                    {
                                        //是否确认了操作
                                        if (item.IsConfirm)
                                        {
                                            // Same reset as in RunDoOrder, but on the wait order's
                                            // own flags, so each wait order stops and restarts on
                                            // its own.
                                            item.IsStop = false;
                                            item.IsDialog = false;
                                            item.IsConfirm = false;

                                            DoPreWaitOrder(item.model, model);
                                        }
                                        else if (!item.IsDialog)
                                        {
                                            item.IsDialog = true;
                                            FutuSpotSyncConfirmDlgModel confirm = new FutuSpotSyncConfirmDlgModel();
                                            // The restart request carries the wait order's row_id,
                                            // which DoFutuExtensionConfirm matches to set
                                            // IsConfirm. The stop notice below carries the TaskNo
                                            // instead.
                                            confirm.RowId = (ulong)item.model.row_id;
                                            confirm.WarnType = (int)EnumSyncType.FUTUEXTENSIONPLANORDERRESTART;
                                            confirm.WarnTime = DateTime.Now.ToString("HH:mm:ss");
                                            confirm.WarnInfo = "期货移仓下单恢复，方案序号：" + model.TaskNo;
                                            DoDialogOrShowLog(confirm);
                                        }
                                    }
                                    else
                                    {
                                        DoPreWaitOrder(item.model, model);
                                    }
                                }
                                else//当前实际月间价差不大于下单监控价差
                                {
                                    //如果没有任何操作，就单次报出并提示
                                    if (!item.IsStop)
                                    {
                                        item.IsStop = true;
                                        FutuSpotSyncConfirmDlgModel confirm = new FutuSpotSyncConfirmDlgModel();
                                        confirm.RowId = (ulong)model.TaskNo;
                                        confirm.WarnType = (int)EnumSyncType.FUTUEXTENSIONPLANORDERSTOP;
                                        confirm.WarnTime = DateTime.Now.ToString("HH:mm:ss");
                                        confirm.WarnInfo = "期货移仓下单停止，方案序号：" + model.TaskNo;
                                        DoDialogOrShowLog(confirm);
                                    }
                                }
                            }
                        }
                    }
                }
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Sends exactly one lot. It returns without sending once every lot is out; for example,
        /// order_qty 5 with ordered_qty 5 gives 6 &gt; 5.
        /// </summary>
        private void DoPreWaitOrder(FuncpubL_19_424Model item, FutuExtensionPlanInfoModel model)
        {
            //调整下单手数，不超过目标手数
            if (item.ordered_qty + 1 > item.order_qty)
            {
                return;
            }

            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            int nBatchNo = 0;
            if (oper != null)
            {
                nBatchNo = oper.GetOrderBatchNo();
                if (nBatchNo == 0)
                {
                    MessageLogCenter.Instance.AddErrorMessage("获取订单批号失败");
                    WELVAVEX.Client.Commom.LogHelper.Logger.Error("下达期货移仓时获取订单批号失败");
                    return;
                }
            }
            // The 425 request registers the lot against this wait order by row_id before the two
            // legs go out. A failed registration sends no legs.
            ReqFuncpubL_19_425DTO req = new ReqFuncpubL_19_425DTO(oper.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.row_id = item.row_id;
            req.co_no = oper.CommonDTO.opor_co_no;
            req.task_no = model.TaskNo;
            req.order_batch_no = nBatchNo;
            req.one_qty = 1;
            LDFastMessageAdapter unpacker = null;
            string strMsg = null;
            if (oper.TradeLogic.SyncSend(req, ref strMsg, ref unpacker))
            {
                unpacker.FreeMsg();

                DoOrderFutu(model, 1, nBatchNo);
            }
            else
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Error("新增期货移仓任务订单失败" + strMsg);
                MessageLogCenter.Instance.AddErrorMessage("新增期货移仓任务订单失败" + strMsg);
            }
        }

        private readonly int ModifyTryCount = 5;
        /// <summary>
        /// Reprices resting orders of traced tasks. For each batch number of a task, an order that
        /// is still in one of the listed statuses and older than the task's trace interval is
        /// modified, within limits on how many orders its contract has and how often it was
        /// modified.
        /// </summary>
        private void RunModifyOrder()
        {
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            while (NeedRunning)
            {
                var lists = FutuExtensionPlanInfoList.ToList().Where(o => o.IsTrace == (int)EnumIsTraceType.IS_TRACE).ToList();
                foreach (FutuExtensionPlanInfoModel item in lists)
                {
                    // The batch string is split on semicolons. Empty or non-numeric pieces fail
                    // TryParse and are skipped; for example, "12;15;" yields 12 and 15.
                    string[] OrderBatchNoArr = item.OrderBatchNoStr.Split(';');
                    foreach (string str in OrderBatchNoArr)
                    {
                        int orderBatchNo = 0;
                        if (int.TryParse(str, out orderBatchNo))
                        {
                            // Compares times of day as HHmmss integers. For example, at 10:15:30
                            // with TraceInterval 20 the cutoff is 101510, so an order whose
                            // InsertTime is "101500" is old enough. Every InsertTime must parse as
                            // an int.
                            DateTime compTime = DateTime.Now;
                            compTime = compTime.AddSeconds(0 - item.TraceInterval);
                            //比较时分秒
                            int CompTime = int.Parse(compTime.ToString("HHmmss"));
                            var Orders = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos()
                                .Where(o => o.Batch_no == orderBatchNo && o.Operator_no.ToString() == oper.OperatorAccount
                                    && CompTime >= int.Parse(o.InsertTime) && (o.OrderStatus == "a" || o.OrderStatus == "b" ||
                                    o.OrderStatus == "1" || o.OrderStatus == "2" || o.OrderStatus == "5")).ToList();
                            foreach (OrderInfo order in Orders)
                            {
                                // Orders of this batch for the same contract and exchange must
                                // number fewer than TraceTimes + 1, and this order's ModifyCount
                                // must be at most ModifyTryCount. For example, TraceTimes 2 allows
                                // at most 2 such orders.
                                if (TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos().Where(o => o.Batch_no == orderBatchNo && o.StockCode == order.StockCode && o.Exchange_no == order.Exchange_no).Count() < item.TraceTimes + 1 && order.ModifyCount <= this.ModifyTryCount)
                                {
                                    //当前实际月间价差大于报单监控价差
                                    if (item.NowBaseDiff > item.SpreadMinValue)
                                    {
                                        //是否有需要停止的操作
                                        if (item.IsCancelOrderStop)
                                        {
                                            //是否确认了操作
                                            if (item.IsCancelOrderConfirm)
                                            {
                                                item.IsCancelOrderStop = false;
                                                item.IsCancelOrderDialog = false;
                                                item.IsCancelOrderConfirm = false;

                                                // The count is raised and InsertTime is reset to now
                                                // before the modify is sent. The order then only
                                                // qualifies again after another full trace interval.
                                                order.ModifyCount++;
                                                WELVAVEX.Client.Commom.LogHelper.Logger.Debug("期货移仓订单撤补" + order.InsertTime + CompTime);
                                                order.InsertTime = DateTime.Now.ToString("HHmmss");
                                                DoModifyFutuOrder(item, order);
                                            }
                                            else if (!item.IsCancelOrderDialog)
                                            {
                                                // The cancel flags are kept separately from the
                                                // order flags, so a stopped trace can wait for
                                                // confirmation while new pairs keep flowing, and the
                                                // other way round.
                                                item.IsCancelOrderDialog = true;
                                                FutuSpotSyncConfirmDlgModel confirm = new FutuSpotSyncConfirmDlgModel();
                                                confirm.RowId = (ulong)item.TaskNo;
                                                confirm.WarnType = (int)EnumSyncType.FUTUEXTENSIONPLANCANCELORDERRESTART;
                                                confirm.WarnTime = DateTime.Now.ToString("HH:mm:ss");
                                                confirm.WarnInfo = "期货移仓撤补恢复，方案序号：" + item.TaskNo;
                                                DoDialogOrShowLog(confirm);
                                            }
                                        }
                                        else
                                        {
                                            order.ModifyCount++;
                                            WELVAVEX.Client.Commom.LogHelper.Logger.Debug("期货移仓订单撤补" + order.InsertTime + CompTime);
                                            order.InsertTime = DateTime.Now.ToString("HHmmss");
                                            DoModifyFutuOrder(item, order);
                                        }
                                    }
                                    else//当前实际月间价差不大于下单监控价差
                                    {
                                        //如果没有任何操作，就单次报出并提示
                                        if (!item.IsCancelOrderStop)
                                        {
                                            // As in the order loop, IsCancelOrderStop limits each
                                            // narrowing to a single stop notice.
                                            item.IsCancelOrderStop = true;
                                            FutuSpotSyncConfirmDlgModel confirm = new FutuSpotSyncConfirmDlgModel();
                                            confirm.RowId = (ulong)item.TaskNo;
                                            confirm.WarnType = (int)EnumSyncType.FUTUEXTENSIONPLANCANCELORDERSTOP;
                                            confirm.WarnTime = DateTime.Now.ToString("HH:mm:ss");
                                            confirm.WarnInfo = "期货移仓撤补停止，方案序号：" + item.TaskNo;
                                            DoDialogOrShowLog(confirm);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                System.Threading.Thread.Sleep(1000);
            }
        }


        /// <summary>
        /// Looks up the latest copy of the order by OrderId and acts only while it is in one of the
        /// listed statuses and still has lots left. The modify keeps the original quantity and
        /// batch, and the result of the send is not checked.
        /// </summary>
        private void DoModifyFutuOrder(FutuExtensionPlanInfoModel model, OrderInfo order)
        {
            var OrderItem = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos().FirstOrDefault(o => o.OrderId == order.OrderId);
            if (OrderItem != null)
            {
                if (OrderItem.OrderStatus == "a" || OrderItem.OrderStatus == "b" || OrderItem.OrderStatus == "1" || OrderItem.OrderStatus == "2" || OrderItem.OrderStatus == "5")
                {
                    // Lots left are the original count minus traded and cancelled lots. For
                    // example, 5 − 2 − 1 = 2, so the order is modified; 5 − 3 − 2 = 0 skips it.
                    if ((order.VolumeTotalOriginal - order.VolumeTraded - order.CancelAmount) > 0)
                    {
                        QuotationData quot = QuotationDataCenter.Instance.GetLastQuotation(order.StockCodeNo, order.Exchange_no, order.StockCode);
                        if (quot != null)
                        {
                            Operator oper = OperatorManager.Instance.GetOperatorInfo();
                            ReqFunctdfutuL_4_33DTO req = new ReqFunctdfutuL_4_33DTO(oper.CommonDTO);
                            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                            req.order_id = order.OrderId;
                            req.order_date = order.Order_Date;
                            req.modi_order_price = Math.Round(GetModifyFutuOrderPrice(quot, order.Direction, model.TracePriceType, model.TraceDeviation, order.Step_price), 2);
                            req.modi_order_qty = order.VolumeTotalOriginal;

                            req.modi_batch_no = order.Batch_no;
                            string strMsg;
                            oper.TradeLogic.AsyncSend(req, out strMsg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each quote falls back to the last price and then to the previous settlement price when
        /// it is zero or near zero. For example, BUYSELLPRICE with Direction 1 and BidPrice1 0 uses
        /// LastPrice. A price type outside the three cases leaves 0 before the offset is applied.
        /// </summary>
        private double GetModifyFutuOrderPrice(QuotationData quot, int Direction, int priceType, double priceDeciation, double unitPrice)
        {
            double priceValue = 0;
            switch (priceType)
            {
                case (int)EnumFutuPriceType.BUYSELLPRICE:
                    if (Direction == 1)
                    {
                        priceValue = quot.futuData.BidPrice1 > 0.000001 ? quot.futuData.BidPrice1 : quot.futuData.LastPrice > 0.000001 ? quot.futuData.LastPrice : quot.futuData.PreSettlementPrice;
                    }
                    else
                    {
                        priceValue = quot.futuData.AskPrice1 > 0.000001 ? quot.futuData.AskPrice1 : quot.futuData.LastPrice > 0.000001 ? quot.futuData.LastPrice : quot.futuData.PreSettlementPrice;
                    }
                    break;

                case (int)EnumFutuPriceType.NEWPRICE:
                    priceValue = quot.futuData.LastPrice > 0.000001 ? quot.futuData.LastPrice : quot.futuData.PreSettlementPrice;
                    break;

                case (int)EnumFutuPriceType.SELLBUYPRICE:
                    if (Direction == 1)
                    {
                        priceValue = quot.futuData.AskPrice1 > 0.000001 ? quot.futuData.AskPrice1 : quot.futuData.LastPrice > 0.000001 ? quot.futuData.LastPrice : quot.futuData.PreSettlementPrice;
                    }
                    else
                    {
                        priceValue = quot.futuData.BidPrice1 > 0.000001 ? quot.futuData.BidPrice1 : quot.futuData.LastPrice > 0.000001 ? quot.futuData.LastPrice : quot.futuData.PreSettlementPrice;
                    }
                    break;
            }
            //加价
            if (Direction == 1)
            {
                // Direction 1 takes the same side as the IsBuy path of GetFutuPrice: the offset is
                // added. Any other direction subtracts it.
                priceValue += priceDeciation * unitPrice;
            }
            else
            {
                priceValue -= priceDeciation * unitPrice;
            }

            //价格校验
            if (priceValue > quot.futuData.UpperLimitPrice && quot.futuData.UpperLimitPrice > 0.000001)
            {
                priceValue = quot.futuData.UpperLimitPrice;
            }
            // The lower limit here clamps only above 0.000001, while GetFutuPrice clamps above 0.
            if (priceValue < quot.futuData.LowerLimitPrice && quot.futuData.LowerLimitPrice > 0.000001)
            {
                priceValue = quot.futuData.LowerLimitPrice;
            }
            return priceValue;
        }

        /// <summary>
        /// Must be called by the view before the custom-column or export command runs, because both
        /// pass gridView on. It loads the saved columns stored under the view key.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("FutuExtensionPlanInfoView", gridView);
        }

        private ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                // Each command is created on first read and then reused, so the binding always
                // receives the same instance.
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // Uses the same key as SetRadGridView, so column changes are saved to the layout that
            // InitGridField loads.
            GridParamDlgViewModel vm = new GridParamDlgViewModel("FutuExtensionPlanInfoView", gridView, null);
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
            helper.Export(gridView, this);
        }

        private ICommand doubleClickCommand;
        public ICommand DoubleClickCommand
        {
            get
            {
                if (doubleClickCommand == null)
                {
                    doubleClickCommand = new DelegateCommand(DoDoubleClick);
                }
                return doubleClickCommand;
            }
        }

        /// <summary>
        /// Publishes the selected row itself, not its batch numbers. Nothing is published when no
        /// row is selected.
        /// </summary>
        private void DoDoubleClick()
        {
            if (SelectedFutuExtensionPlanInfo != null)
            {
                List<int> list = new List<int>();
                string[] orderBatchArr = SelectedFutuExtensionPlanInfo.OrderBatchNoStr.Split(';');
                foreach (string orderbatchno in orderBatchArr)
                {
                    int obno = 0;
                    if (int.TryParse(orderbatchno, out obno))
                    {
                        list.Add(obno);
                    }
                }
                DoubleClickFutuExtensionPlanEventArg arg = new DoubleClickFutuExtensionPlanEventArg();
                arg.SelectedItem = SelectedFutuExtensionPlanInfo;
                EventAggregator.GetEvent<PubSubEvent<DoubleClickFutuExtensionPlanEventArg>>().Publish(arg);
            }
        }

        private ICommand singleClickCommand;
        public ICommand SingleClickCommand
        {
            get
            {
                if (singleClickCommand == null)
                {
                    singleClickCommand = new DelegateCommand(DoSingleClick);
                }
                return singleClickCommand;
            }
        }

        /// <summary>
        /// Publishes the selected task's batch numbers as ints. It is also called from the plan
        /// push handler whenever the selected row is updated.
        /// </summary>
        private void DoSingleClick()
        {
            if (SelectedFutuExtensionPlanInfo != null)
            {
                List<int> list = new List<int>();
                string[] orderBatchArr = SelectedFutuExtensionPlanInfo.OrderBatchNoStr.Split(';');
                foreach (string orderbatchno in orderBatchArr)
                {
                    int obno = 0;
                    if (int.TryParse(orderbatchno, out obno))
                    {
                        list.Add(obno);
                    }
                }
                SingleClickFutuExtensionPlanEventArg arg = new SingleClickFutuExtensionPlanEventArg();
                arg.OrderBatchNos = list;
                EventAggregator.GetEvent<PubSubEvent<SingleClickFutuExtensionPlanEventArg>>().Publish(arg);
            }
        }

        private ICommand setMonitorCommand;
        public ICommand SetMonitorCommand
        {
            get
            {
                if (setMonitorCommand == null)
                {
                    setMonitorCommand = new DelegateCommand(DoSetMonitor);
                }
                return setMonitorCommand;
            }
        }

        /// <summary>
        /// Opens the task dialog with a new view model. Nothing in this method reads a result from
        /// the dialog.
        /// </summary>
        private void DoSetMonitor()
        {
            FutuExtensionPlanDlgViewModel vm = new FutuExtensionPlanDlgViewModel();
            ShowDialog<FutuExtensionPlanDlgView>(vm);
        }

        /// <summary>
        /// Deletes the selected task by sending its TaskNo as row_id. Without a selection it shows
        /// an alert and sends nothing.
        /// </summary>
        private void DoDeleteMonitor()
        {
            if (SelectedFutuExtensionPlanInfo == null)
            {
                this.Alert("请选择需要删除的任务");
                return;
            }

            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_418DTO req = new ReqFuncpubL_19_418DTO(oper.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.row_id = (ulong)SelectedFutuExtensionPlanInfo.TaskNo;
            string strMsg;
            if (!oper.TradeLogic.AsyncSend(req, out strMsg, req_OnDeleteFutuExtensionPlanInfoReceviedCallBack))
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Error("删除期货移仓任务报错" + strMsg);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Alert("删除期货移仓任务报错" + strMsg);
                }));
            }
        }

        void req_OnDeleteFutuExtensionPlanInfoReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnDeleteFutuExtensionPlanInfoReceviedCallBack;
            if (req.IsSuccess)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Alert("删除期货移仓任务成功");
                }));

                // After a successful delete the full task list is queried again, and its reply
                // replaces the grid contents.
                GetFutuExtensionPlanInfoList();
            }
            else
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Error("删除期货移仓任务报错" + req.ErrorMessage);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Alert("删除期货移仓任务报错" + req.ErrorMessage);
                }));
            }
        }

        private ICommand _DeleteMonitorCommand;
        public ICommand DeleteMonitorCommand
        {
            get
            {
                if (_DeleteMonitorCommand == null)
                {
                    _DeleteMonitorCommand = new DelegateCommand(DoDeleteMonitor);
                }
                return _DeleteMonitorCommand;
            }
        }

        /// <summary>
        /// Does nothing; the three loops read prices by polling GetLastQuotation instead.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
        }
    }
}
