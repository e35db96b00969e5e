/*
 * Monitors futures-spot hedging plans. At startup it loads index types and index constituents
 * synchronously, then loads hedging combinations, spot baskets and pending wait orders
 * asynchronously. A shared countdown in count starts the plan query once both the combination and
 * basket replies have arrived. A second countdown, FutuSpotProjectMonitorCount, subscribes quotes
 * for every collected code once each plan's basket stock list has been resolved. A five-second
 * DispatcherTimer recomputes market values, basis and fill ratios per plan, and two thread-pool
 * loops place each pending step and reprice resting orders while NeedRunning holds.
 */
namespace WELVAVEX.Client.FuturesSpot
{
    using WELVAVEX.Client.Commom;
    using WELVAVEX.Client.Commom.Extensions;
    using WELVAVEX.Client.Commom.Interface;
    using WELVAVEX.Client.DataCenter;
    using WELVAVEX.Client.SetParamDlg;
    using WELVAVEX.ClientPlugin;
    using LDsdkDefineEx;
    using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
    using Telerik.Windows.Controls;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows.Threading;
    using WELVAVEX.Client.Contract;
    using Microsoft.Practices.Prism.PubSubEvents;
    using WELVAVEX.Client.MessageManager;

    /// <summary>
    /// View model for the hedging-plan monitor grid; as an IQuotaCallBack it is passed to
    /// SubQuotation, and its OnQuotationRecevied keeps the three index prices that every basis
    /// calculation here reads.
    /// </summary>
    public class FutuStockSyncProMonitorViewModel : WELVAVEX.ClientPlugin.LDWindowViewModel, WELVAVEX.Client.Commom.Interface.IQuotaCallBack
    {
        #region "属性集合"

        /// <summary>
        ///     期现同步监控集合
        /// </summary>
        public ObservableCollection<FutuSpotSyncProMonitorModel> FutuSpotSyncProMonitorList
        {
            get { return _FutuSpotSyncProMonitorList; }
            // Replacing the whole collection goes through SetProperty, so bound views see the new
            // instance that the plan reply builds; edits to single plan models do not pass through
            // here.
            set { SetProperty(ref _FutuSpotSyncProMonitorList, value, "FutuSpotSyncProMonitorList"); }
        }

        /// <summary>
        ///     选择的期现同步监控模型
        /// </summary>
        public FutuSpotSyncProMonitorModel SelectedFutuSpotSyncProMonitor
        {
            get { return _SelectedFutuSpotSyncProMonitor; }
            // The plan-update handler compares this reference with the updated model, so a push
            // for the selected row republishes its batch numbers through DoSingleClick.
            set { SetProperty(ref _SelectedFutuSpotSyncProMonitor, value, "SelectedFutuSpotSyncProMonitor"); }
        }
        #endregion

        #region "自定义变量"

        /// <summary>
        /// 变量.期现同步监控集合
        /// </summary>
        private ObservableCollection<FutuSpotSyncProMonitorModel> _FutuSpotSyncProMonitorList =
            new ObservableCollection<FutuSpotSyncProMonitorModel>();

        /// <summary>
        /// 变量.选择的期现同步监控模型
        /// </summary>
        private FutuSpotSyncProMonitorModel _SelectedFutuSpotSyncProMonitor;

        /// <summary>
        /// 变量.SubQuotationCode
        /// </summary>
        private readonly List<SubQuotationCode> listsubs = new List<SubQuotationCode>();
        /// <summary>
        /// 定时器进重入锁
        /// </summary>
        private static int intTimer;

        /// <summary>
        /// 定时器
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// 对冲组合数据
        /// </summary>
        private List<HedgingCombinationModel> HedgingCombinationList = new List<HedgingCombinationModel>();
        /// <summary>
        /// 现货组合数据
        /// </summary>
        private List<BasketModel> SpotBasketList = new List<BasketModel>();
        /// <summary>
        /// 指数类型
        /// </summary>
        private List<BasketModel> IndexTypeList = new List<BasketModel>();
        /// <summary>
        /// 指数成份股
        /// </summary>
        private List<FutuSpotBasketStockModel> IndexBasketList = new List<FutuSpotBasketStockModel>();
        /// <summary>
        /// 待返回的请求数
        /// </summary>
        private int count = 2;
        /// <summary>
        /// 是否第一次加载
        /// </summary>
        private bool isFirst = true;
        /// <summary>
        /// 最大撤补次数
        /// </summary>
        private readonly int ModifyTryCount = 5;
        /// <summary>
        /// 是否运行
        /// </summary>
        private bool NeedRunning =true;
        /// <summary>
        /// 历史现货订单
        /// </summary>
        private List<FunctdsecuL_4_102Model> HisSpotOrderInfoList = new List<FunctdsecuL_4_102Model>();
        /// <summary>
        /// 历史期货订单
        /// </summary>
        private List<FunctdfutuL_4_102Model> HisFutuOrderInfoList = new List<FunctdfutuL_4_102Model>();
        /// <summary>
        /// 期现同步待下单集合
        /// </summary>
        private List<FutuSpotSyncWaitOrderDoOrderModel> FutuSpotSyncWaitOrderList = new List<FutuSpotSyncWaitOrderDoOrderModel>();
        /// <summary>
        /// Countdown of plans whose basket stock list is still outstanding; set to the plan count
        /// after a plan reply, decremented per index basket, per failed constituent send and per
        /// constituent reply, and the step that reaches zero subscribes the quotes.
        /// </summary>
        private int FutuSpotProjectMonitorCount;
        #endregion

        #region "绑定控件"

        /// <summary>
        /// 变量.期现同步监控列表
        /// </summary>
        private RadGridView gridView;

        /// <summary>
        /// 命令--自定义列
        /// </summary>
        private ICommand customColumnsCommand;

        /// <summary>
        ///     导出Excel
        /// </summary>
        private ICommand _exportDataCommand;

        /// <summary>
        /// 命令--双击
        /// </summary>
        private ICommand doubleClickCommand;

        /// <summary>
        /// 命令--单击命令集合
        /// </summary>
        private ICommand singleClickCommand;

        /// <summary>
        /// 命令--设置组合
        /// </summary>
        private ICommand setMonitorCommand;

        /// <summary>
        /// 命令.刷新
        /// </summary>
        private ICommand _RefreshCommand;

        #endregion

        /// <summary>
        /// 价格
        /// </summary>
        private List<double> prices = new List<double> { 0, 0, 0 };

        /// <summary>
        /// 构造函数
        /// </summary>
        public FutuStockSyncProMonitorViewModel()
        {
            #region 添加指数行情
            // Each index code on exchange 1 is added for subscription; when the code lookup
            // returns null the entry still goes in, with code number 0, so OnQuotationRecevied can
            // still match it by code and exchange.
            AddSubCode(DataToNoMap.Instance.GetStockCodeByStr(1, "000300") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000300").StockCodeNo, "000300", 1);
            AddSubCode(DataToNoMap.Instance.GetStockCodeByStr(1, "000905") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000905").StockCodeNo, "000905", 1);
            AddSubCode(DataToNoMap.Instance.GetStockCodeByStr(1, "000016") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000016").StockCodeNo, "000016", 1);
            #endregion

            // Both index loads use SyncSend, so IndexTypeList and IndexBasketList are filled
            // before the asynchronous basket reply copies the index pseudo-baskets and before a
            // plan reply resolves negative basket numbers.
            GetIndexTypeList();
            GetIndexCodeList();
            // These two replies share the count field (2 at this point); whichever arrives second
            // issues GetCommandProjectMonitor, so plans are mapped only after combination names
            // and basket names are available.
            GetHedgingCombinationList();
            GetSpotBasketList();
            // Wait orders arrive asynchronously and can also be inserted by the wait-order push
            // handler, so RunDoOrder may start with an empty list and pick rows up on later
            // passes.
            GetFutuSpotSyncWaitOrderList();
            // The three server pushes and the confirmation event below all change models that the
            // timer and both background loops read; UnInit removes the same handlers.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnFutuSpotSyncPlanInfoUpdate += new Action<FuncpubL_19_408Model>(InStockTradingDataCenter_OnFutuSpotSyncPlanInfoUpdate);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnFutuSpotSyncWaitOrderUpdate += new Action<FuncpubL_19_412Model>(InStockTradingDataCenter_OnFutuSpotSyncWaitOrderUpdate);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoRecevied += new Action<OrderInfo>(InFutuTradingDataCenter_OnOrderInfoRecevied);
            // The confirmation event carries row ids from the dialog; DoFutuSpotSyncConfirm turns
            // them into IsConfirm flags that let a stopped wait order or plan resume.
            EventAggregator.GetEvent<PubSubEvent<FutuSpotSyncConfirmEventArg>>().Subscribe(DoFutuSpotSyncConfirm);

            // Every five seconds Timer_Tick runs CalcProject on the dispatcher thread, refreshing
            // the figures shown in the grid.
            timer.Interval = new TimeSpan(0, 0, 5);
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Start();
            // NeedRunning is true before the tasks start, so both loops enter their while; UnInit
            // sets it false and each loop ends after its current pass and one-second sleep.
            NeedRunning = true;
            // Both loops run on thread-pool threads, not the dispatcher, and take a list snapshot
            // at the start of each pass before walking wait orders or plans.
            Task.Run(() => RunDoOrder());
            Task.Run(() => RunModifyOrder());
        }
        /// <summary>
        /// Applies a pushed plan record to the matching grid row by row_id; a row_id not yet in the
        /// list is ignored, so a new plan appears only after the next plan query.
        /// </summary>
        private void InStockTradingDataCenter_OnFutuSpotSyncPlanInfoUpdate(FuncpubL_19_408Model obj)
        {
            if (obj != null)
            {
                // Matching uses ProjectMonitorNo, which the plan reply fills from the same row_id
                // field.
                FutuSpotSyncProMonitorModel proMonitor = FutuSpotSyncProMonitorList.FirstOrDefault(o => o.ProjectMonitorNo == obj.row_id);
                if (proMonitor != null)
                {
                    proMonitor.ProjectMonitorName = obj.hedg_plan_name;
                    proMonitor.HedgingType = obj.hedg_type;
                    proMonitor.HedgingValue = obj.hedg_value;
                    proMonitor.EndDate = obj.effe_date;
                    proMonitor.EndTime = obj.auth_time;
                    proMonitor.PremiumDiscountControlValue = obj.premium_discount_control_value;
                    proMonitor.PremiumDiscountMaxValue = obj.premium_discount_max_value;
                    proMonitor.PremiumDiscountMinValue = obj.premium_discount_min_value;
                    proMonitor.HedgingRatio = obj.hedg_ratio;
                    proMonitor.IsTrace = obj.is_trace;
                    proMonitor.TracePriceType = obj.trace_price_type;
                    proMonitor.TraceDeviation = obj.trace_price_offset;
                    proMonitor.TraceInterval = obj.trig_time_intrv;
                    proMonitor.TraceTimes = obj.trace_times;
                    proMonitor.OrderBatchNoStr = obj.order_batch_no_str;
                    proMonitor.TradeCost = obj.trade_cost;
                    // The rate uses the FutuMarketValue from the last CalcProject; values below
                    // 0.000001 give 0 instead of dividing, e.g. trade_cost 1,200 over 1,200,000
                    // gives 0.001.
                    proMonitor.TradeCostRate = proMonitor.FutuMarketValue < 0.000001 ? 0 : obj.trade_cost / proMonitor.FutuMarketValue;
                    // OrderBatchNoStr may have changed above, so the selected plan's batch numbers
                    // are published again for listeners of the single-click event.
                    if (proMonitor == SelectedFutuSpotSyncProMonitor)
                    {
                        DoSingleClick();
                    }
                }
            }
        }

        /// <summary>
        /// Upserts a pushed wait order by row_id: an existing entry gets its quantities, order
        /// numbers, cost string and order_count refreshed, and its other fields keep the values
        /// from when it was added.
        /// </summary>
        private void InStockTradingDataCenter_OnFutuSpotSyncWaitOrderUpdate(FuncpubL_19_412Model obj)
        {
            if (obj != null)
            {
                // The lookup runs on whatever thread raises the push, over the same list that
                // RunDoOrder snapshots each second.
                FutuSpotSyncWaitOrderDoOrderModel waitorder = FutuSpotSyncWaitOrderList.FirstOrDefault(o => o.model.row_id == obj.row_id);
                if (waitorder != null)
                {
                    waitorder.model.order_qty = obj.order_qty;
                    waitorder.model.futu_qty = obj.futu_qty;
                    waitorder.model.spot_qty = obj.spot_qty;
                    waitorder.model.order_no_str = obj.order_no_str;
                    waitorder.model.trade_cost_str = obj.trade_cost_str;
                    waitorder.model.order_count = obj.order_count;
                }
                else
                {
                    // An unknown row_id becomes a new entry with IsStop, IsDialog and IsConfirm at
                    // their defaults, so RunDoOrder treats it as running.
                    FutuSpotSyncWaitOrderList.Add(new FutuSpotSyncWaitOrderDoOrderModel { model = obj });
                }
            }
        }

        /// <summary>
        /// For futures orders reported with status "6", records a per-lot trade cost against the
        /// wait order that shares the order's batch number; other statuses and unmatched batches
        /// are ignored.
        /// </summary>
        private void InFutuTradingDataCenter_OnOrderInfoRecevied(OrderInfo obj)
        {
            if (obj != null && obj.OrderStatus == "6")
            {
                // The wait order is matched on order_batch_no, the same batch number DoOrderFutu
                // stamps on every futures order it sends.
                FutuSpotSyncWaitOrderDoOrderModel waitorder = FutuSpotSyncWaitOrderList.FirstOrDefault(o => o.model.order_batch_no == obj.Batch_no);
                if (waitorder != null)
                {
                    // Wrapping both sides in semicolons makes this a whole-token match, so an
                    // order already listed in order_no_str is skipped: with "12;345" and OrderId
                    // 45, ";12;345;" does not contain ";45;".
                    if (!(";" + waitorder.model.order_no_str + ";").Contains(";" + obj.OrderId + ";"))
                    {
                        double price = 0;
                        // The contract code picks the index price: "IF" reads prices[0], "IH"
                        // prices[1] and "IC" prices[2]; any other code leaves price at 0 and the
                        // cost update is skipped below.
                        if (obj.InstrumentID.Contains("IF") || obj.InstrumentID.Contains("if"))
                        {
                            price = prices[0];
                        }
                        else if (obj.InstrumentID.Contains("IH") || obj.InstrumentID.Contains("ih"))
                        {
                            price = prices[1];
                        }
                        else if (obj.InstrumentID.Contains("IC") || obj.InstrumentID.Contains("ic"))
                        {
                            price = prices[2];
                        }
                        // No cost is sent until OnQuotationRecevied has stored a positive index
                        // price for this contract family.
                        if (price > 0.000001)
                        {
                            ContractCodeInfo info = DataToNoMap.Instance.GetContractCodeInfo(obj.StockCodeNo);
                            // Cost per lot is fill amount per lot minus index notional per lot,
                            // with 300 as the unit when the contract is unknown: 2,400,000 over 2
                            // lots is 1,200,000, minus 3,990 × 300 = 1,197,000, gives 3,000.
                            double baseprice = obj.Execution_amt / obj.VolumeTraded - price * (info == null ? 300 : info.Contract_unit);
                            Operator oper = OperatorManager.Instance.GetOperatorInfo();
                            // The 19_414 request carries the wait-order row, the futures order id
                            // and that cost, and reuses the wait order's remark.
                            ReqFuncpubL_19_414DTO req = new ReqFuncpubL_19_414DTO(oper.CommonDTO);
                            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                            req.row_id = waitorder.model.row_id;
                            req.order_no = (int)(obj.OrderId);
                            req.trade_cost = baseprice;
                            req.remark_info = waitorder.model.remark_info;
                            string error;
                            // A failed send is logged with the order id and cost; a failure
                            // reported by the server is logged in
                            // req_OnUpdateTradeCostReceviedCallBack.
                            if (!oper.TradeLogic.AsyncSend(req, out error, req_OnUpdateTradeCostReceviedCallBack))
                            {
                                LogHelper.Logger.Error("更新期现对冲交易成本报错"+error+";订单编号："+req.order_no+";交易成本："+req.trade_cost);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reply to the cost update; success needs no local change, so only a failure is logged.
        /// </summary>
        private void req_OnUpdateTradeCostReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Each reply handler in this class removes itself from the request's
            // OnReceviedCallBack before reading the reply.
            req.OnReceviedCallBack -= req_OnUpdateTradeCostReceviedCallBack;
            if (!req.IsSuccess)
            {
                LogHelper.Logger.Error("更新期现对冲交易成本报错" + req.ErrorMessage+ ";订单编号：" + (req as ReqFuncpubL_19_414DTO).order_no + ";交易成本：" + (req as ReqFuncpubL_19_414DTO).trade_cost);
            }
        }

        /// <summary>
        /// Marks confirmations from the dialog: wait-order row ids set IsConfirm on wait orders,
        /// which RunDoOrder checks, and plan numbers set IsConfirm on plans, which RunModifyOrder
        /// checks.
        /// </summary>
        private void DoFutuSpotSyncConfirm(FutuSpotSyncConfirmEventArg arg)
        {
            if (arg != null)
            {
                // Row ids with no matching wait order are skipped without a message.
                foreach (ulong rowid in arg.FutuSpotSyncOrderConfirmRowIdList)
                {
                    FutuSpotSyncWaitOrderDoOrderModel waitorder = FutuSpotSyncWaitOrderList.FirstOrDefault(o => o.model.row_id == rowid);
                    if (waitorder != null)
                    {
                        waitorder.IsConfirm = true;
                    }
                }
                // Plan numbers are matched against ProjectMonitorNo; unmatched numbers are
                // skipped.
                foreach (ulong monitorno in arg.FutuSpotSyncCancelOrderConfirmRowIdList)
                {
                    FutuSpotSyncProMonitorModel proMonitor = FutuSpotSyncProMonitorList.FirstOrDefault(o => o.ProjectMonitorNo == monitorno);
                    if (proMonitor != null)
                    {
                        proMonitor.IsConfirm = true;
                    }
                }
            }
        }
        /// <summary>
        /// 取消初始化
        /// </summary>
        ///  <remarks>
        /// 1.取消请求行情
        /// 2.资源的释放
        /// 3.取消报文监听
        /// </remarks>
        public override void UnInit()
        {
            // Clearing the flag first lets both background loops leave their while loop on the
            // next check, before the handlers they call are detached.
            NeedRunning = false;
            // Removing a freshly created delegate works because delegate equality compares target
            // and method, so it removes the handler added in the constructor.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnFutuSpotSyncPlanInfoUpdate -= new Action<FuncpubL_19_408Model>(InStockTradingDataCenter_OnFutuSpotSyncPlanInfoUpdate);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnFutuSpotSyncWaitOrderUpdate -= new Action<FuncpubL_19_412Model>(InStockTradingDataCenter_OnFutuSpotSyncWaitOrderUpdate);
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoRecevied -= new Action<OrderInfo>(InFutuTradingDataCenter_OnOrderInfoRecevied);
            EventAggregator.GetEvent<PubSubEvent<FutuSpotSyncConfirmEventArg>>().Unsubscribe(DoFutuSpotSyncConfirm);
            // Timer shutdown errors are only logged, so base.UnInit still runs.
            try
            {
                if (timer != null)
                {
                    timer.Stop();
                    timer.Tick -= new EventHandler(Timer_Tick); 
                    timer = null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex.Message);
            }
            // Base cleanup runs last, after every local subscription is gone.
            base.UnInit();
        }
        #region 请求

        /// <summary>
        /// 获取指数类型
        /// </summary>
        private void GetIndexTypeList()
        {
            // Blocks for up to 5,000 ms on SyncSend and then calls the reply handler directly;
            // when the send fails IndexTypeList stays empty and no index pseudo-baskets are
            // offered.
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncrksecuL_3_1DTO req1 = new ReqFuncrksecuL_3_1DTO(oper.CommonDTO);
            req1.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req1.CommonDTO.func_code);

            LDFastMessageAdapter unpacker = new LDFastMessageAdapter();
            string strMsg = null;
            // strMsg receives the error text of a failed send and is not used further here.
            if (oper.TradeLogic.SyncSend(req1, ref strMsg, ref unpacker, 5000))
            {
                req_OnIndexTypeReceviedCallBack(req1, unpacker);
                // The message is freed only after the handler has read its rows from the unpacker.
                unpacker.FreeMsg();
            }
        }
        /// <summary>
        /// Turns each index row into a pseudo-basket whose BasketNo is the negated index number, so
        /// index baskets are negative and real baskets, numbered from basket_id, stay positive.
        /// </summary>
        private void req_OnIndexTypeReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnIndexTypeReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncrksecuL_3_1Model> tmpList = RiskSecuDim.GetFuncrksecuL_3_1Models(req, unpacker);
                Operator oper = OperatorManager.Instance.GetOperatorInfo();
                foreach (FuncrksecuL_3_1Model item in tmpList)
                {

                    BasketModel m = new BasketModel();
                    // Negation example: index_no 2 becomes BasketNo -2, and a plan whose basket_no
                    // is -2 resolves to this index in the plan reply.
                    m.BasketNo = item.index_no*-1;
                    m.BasketName = item.index_name;
                    IndexTypeList.Add(m);
                }
            }
        }
        /// <summary>
        /// 获取指数成份股
        /// </summary>
        private void GetIndexCodeList()
        {
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncrksecuL_3_2DTO req1 = new ReqFuncrksecuL_3_2DTO(oper.CommonDTO);
            req1.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req1.CommonDTO.func_code);

            LDFastMessageAdapter unpacker = new LDFastMessageAdapter();
            string strMsg = null;
            if (oper.TradeLogic.SyncSend(req1, ref strMsg, ref unpacker, 5000))
            {
                req_OnIndexCodeReceviedCallBack(req1, unpacker);
                unpacker.FreeMsg();
            }
        }
        /// <summary>
        /// Stores index constituents under the same negated index number as the pseudo-baskets and
        /// adds each constituent code to the quote subscription list.
        /// </summary>
        private void req_OnIndexCodeReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnIndexCodeReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncrksecuL_3_2Model> tmpList = RiskSecuDim.GetFuncrksecuL_3_2Models(req, unpacker);
                Operator oper = OperatorManager.Instance.GetOperatorInfo();
                foreach (FuncrksecuL_3_2Model item in tmpList)
                {

                    FutuSpotBasketStockModel m = new FutuSpotBasketStockModel();
                    // IndexNo must match the negated BasketNo from
                    // req_OnIndexTypeReceviedCallBack, because plans filter IndexBasketList by
                    // their negative SpotBasket.
                    m.IndexNo = item.index_no*-1;
                    m.StockCodeNo = item.stock_code_no;
                    m.StockCode = item.stock_code;
                    m.ExchangeNo = item.exch_no;
                    // ParNum takes the weight value and ComposRatio the weight ratio; DoOrderSpot
                    // later normalises ComposRatio across the basket.
                    m.ParNum = item.weight_value;
                    m.ComposRatio = item.weight_ratio;
                    m.IsStop = false;
                    m.IsUp = false;
                    m.IsDown = false;
                    IndexBasketList.Add(m);
                    // AddSubCode skips codes already in listsubs, so constituents shared by
                    // several indexes are subscribed once.
                    AddSubCode(item.stock_code_no, item.stock_code, item.exch_no);
                }
            }
        }
        /// <summary>
        /// 获取对冲组合数据
        /// </summary>
        private void GetHedgingCombinationList()
        {
            // A new list instance is assigned before sending, so combination lookups find nothing
            // until the reply refills it.
            HedgingCombinationList = new List<HedgingCombinationModel>();
            //发送报文
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_304DTO req1 = new ReqFuncpubL_19_304DTO(oper.CommonDTO);
            req1.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req1.CommonDTO.func_code);
            // Int32.Parse throws FormatException if OperatorAccount is not numeric, which would
            // stop construction here.
            req1.query_opor_no = Int32.Parse(oper.OperatorAccount);
            req1.comm_trd_type = 2;
            string strMsg;
             oper.TradeLogic.AsyncSend(req1, out strMsg, req_OnHedgingCombinationReceviedCallBack);
            
        }
        /// <summary>
        /// Maps each combination row to a HedgingCombinationModel holding the futures and spot
        /// product, account and exchange group that order placement and position sums filter on.
        /// </summary>
        void req_OnHedgingCombinationReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnHedgingCombinationReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncpubL_19_304Model> tmpList = UserClient.GetFuncpubL_19_304Models(req, unpacker);
                foreach (FuncpubL_19_304Model item in tmpList)
                {
                    HedgingCombinationModel m = new HedgingCombinationModel
                    {
                        HedgingCombinationNo = item.row_id,
                        HedgingCombinationName = item.hedg_name,
                        FutuProduct = item.futu_order_pd_no,
                        FutuAccount = item.futu_asset_acco_no,
                        FutuExchangeGroup = item.futu_exch_group_no,
                        SpotProduct = item.secu_order_pd_no,
                        SpotAccount = item.secu_asset_acco_no,
                        SpotExchangeGroup = item.secu_exch_group_no
                    };

                    HedgingCombinationList.Add(m);
                }
                // Only a successful reply counts down; DoSetMonitor sets count to 1 before calling
                // this, so in that case this reply alone issues the plan query.
                count--;
                if (count == 0)
                {
                    // The plan query starts on the dispatcher-independent callback path, after
                    // combination names are in place for the grid.
                    GetCommandProjectMonitor();
                }
            }
        }
        /// <summary>
        /// 获取现货组合数据
        /// </summary>
        private void GetSpotBasketList()
        {
            //发送报文
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            // The basket query is sent with row_count -1; its reply rebuilds SpotBasketList.
            ReqFunctdsecuL_1_14DTO req1 = new ReqFunctdsecuL_1_14DTO(oper.CommonDTO);
            req1.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req1.CommonDTO.func_code);
            req1.row_count = -1;
            string strMsg;
            oper.TradeLogic.AsyncSend(req1, out strMsg, req_OnSpotBasketReceviedCallBack);
        }

        /// <summary>
        /// Rebuilds SpotBasketList as the index pseudo-baskets followed by user baskets that pass
        /// the status and visibility filters, then counts this reply toward the plan query.
        /// </summary>
        void req_OnSpotBasketReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotBasketReceviedCallBack; 
            if (req.IsSuccess)
            {
                // Clearing first lets a refresh replace the basket list rather than append to it.
                SpotBasketList.Clear();
                List<FunctdsecuL_1_14Model> tmpList = TrdSecuPublic.GetFunctdsecuL_1_14Models(req, unpacker);
                Operator oper = OperatorManager.Instance.GetOperatorInfo();
                // Index pseudo-baskets go in first, so a plan with a negative basket number still
                // finds its name.
                SpotBasketList.AddRange(IndexTypeList);
                foreach (FunctdsecuL_1_14Model item in tmpList)
                {
                    if (item.basket_status == "2")//过滤删除的
                    {
                        continue;
                    }
                    // A basket with is_public 2 is kept only when its opor_no is this operator's;
                    // baskets with any other is_public value are kept for everyone.
                    if (item.is_public != 2 || item.opor_no == oper.CommonDTO.operator_no)
                    {
                        BasketModel m = new BasketModel();
                        m.BasketName = item.basket_name;
                        m.BasketId = item.basket_id;
                        // BasketNo is basket_id cast to int, which is the value plan basket_no is
                        // compared with and the value later cast back to ulong for the constituent
                        // query.
                        m.BasketNo = (int)item.basket_id;

                        m.BasketStatus = item.basket_status;
                        m.CompoCount = item.compos_count;
                        m.Ispublic = item.is_public;
                        m.OporNo = item.opor_no;
                        m.WeightType = item.weight_type;
                        m.ReplenishmentCash = item.cash_replace_amt;
                        SpotBasketList.Add(m);
                    }
                }
                // Shares count with the combination reply; the later of the two starts
                // GetCommandProjectMonitor.
                count--;
                if (count == 0)
                {
                    GetCommandProjectMonitor();
                }
            }
        }
        /// <summary>
        /// 获取监控查询
        /// </summary>
        private void GetCommandProjectMonitor()
        {
            // Resetting count to 2 here means the next full reload again waits for both the
            // combination and the basket reply.
            count = 2;
            //发送报文
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_408DTO req1 = new ReqFuncpubL_19_408DTO(oper.CommonDTO);
            req1.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req1.CommonDTO.func_code);
            req1.query_opor_no = Int32.Parse(oper.OperatorAccount);
            string strMsg;
            oper.TradeLogic.AsyncSend(req1, out strMsg, req_OnProjectMonitorReceviedCallBack);
        }

        /// <summary>
        /// Rebuilds every plan from the query rows, copies stop, dialog and confirm flags from the
        /// old model with the same number, swaps the collection on the dispatcher and then resolves
        /// each plan's basket stocks.
        /// </summary>
        void req_OnProjectMonitorReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnProjectMonitorReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncpubL_19_408Model> tmpList = UserClient.GetFuncpubL_19_408Models(req, unpacker);
                List<FutuSpotSyncProMonitorModel> Infos = new List<FutuSpotSyncProMonitorModel>();
                foreach (FuncpubL_19_408Model item in tmpList)
                {
                    // The previous model with this number supplies IsConfirm, IsDialog and IsStop,
                    // so a reload does not reset a stop state that is waiting for confirmation.
                    FutuSpotSyncProMonitorModel lastpm = FutuSpotSyncProMonitorList.FirstOrDefault(o => o.ProjectMonitorNo == item.row_id);
                    // Names come from HedgingCombinationList, SpotBasketList and the contract map,
                    // with an empty string when a lookup fails; quote and fill fields start at 0
                    // until CalcProject fills them.
                    FutuSpotSyncProMonitorModel m = new FutuSpotSyncProMonitorModel()
                    {
                        ProjectMonitorNo = item.row_id, //（监控方案-操作员局部号）
                        ProjectMonitorName = item.hedg_plan_name,  //（交易员自定义）
                        CreateDate = item.create_date,
                        MonitorType = item.plan_type,   //（1：建仓监控；2：平仓监控；）
                        MonitorTypeName = (item.plan_type == 1 ? "建仓监控" : "平仓监控"),   //（1：建仓监控；2：平仓监控；）
                        HedgingCombination = item.hedg_no,   //（对冲组合号）
                        HedgingCombinationName = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == item.hedg_no) == null ? "" : HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == item.hedg_no).HedgingCombinationName,   //（对冲组合号）
                        ContractCodeNo = item.contrc_code_no,   //（合约代码编号）
                        ContractCode = DataToNoMap.Instance.GetContractCodeInfo(item.contrc_code_no) == null ? "" : DataToNoMap.Instance.GetContractCodeInfo(item.contrc_code_no).Contract_code,   //（合约代码编号）
                        HedgingType = item.hedg_type,   //套保类型（1：数量套 2：市值套）
                        HedgingValue = item.hedg_value,   //套保数值（1：数量套（股） 2：市值套（元））
                        SpotBasket = item.basket_no, //（组合篮子号）
                        SpotBasketName = SpotBasketList.FirstOrDefault(o => o.BasketNo == item.basket_no) == null ? "" : SpotBasketList.FirstOrDefault(o => o.BasketNo == item.basket_no).BasketName, //（组合篮子号）
                        FutuStrikeAmt = 0, //（期货已成金额）
                        FutuStrikeRate = 0, //（期货成交比例）
                        HisFutuStrikeAmt = 0, //（期货历史已成金额）
                        SpotStrikeAmt = 0, //（现货已成金额）
                        SpotStrikeRate = 0, //（现货成交比例）
                        HisSpotStrikeAmt = 0, //（现货历史已成金额）
                        TradeCost = item.trade_cost, //交易成本
                        TradeCostRate = 0,
                        CurrentOpen = 0,//基差
                        PremiumDiscountControlValue = item.premium_discount_control_value, //（期货下单价基差控制值(元)）
                        PremiumDiscountMaxValue = item.premium_discount_max_value,//连续交易：基差停补下单界限值(元))
                        PremiumDiscountMinValue = item.premium_discount_min_value,//（期货下单价基差基准值(元)）
                        HedgingRatio = item.hedg_ratio,//（现货对冲比率）
                        EndDate = item.effe_date,//（自定义失效）
                        EndTime = item.auth_time,//（授权失效时间）
                        IsTrace = item.is_trace,//（是否追价）
                        TracePriceType = item.trace_price_type,//（追价价格类型）
                        TraceDeviation = item.trace_price_offset,//（追价偏移值）
                        TraceInterval = item.trig_time_intrv,//（触发时间间隔）
                        TraceTimes = item.trace_times,//（连续追价次数）
                        ContractLastPrice = 0, //（最新价）
                        PriceDiff = 0,//（最新价）-(昨收价)
                        PriceRange = 0,//（最新价）-(昨收价)/昨收价
                        PriceRangeStr = "0",//（最新价）-(昨收价)/昨收价
                        ContractBuyPrice = 0, //（买一价）
                        ContractBuyNum = 0,//（买一量）
                        ContractSellPrice = 0,//（卖一价）
                        ContractSellNum = 0,//（卖一量）
                        OrderBatchNoStr = item.order_batch_no_str,//（委托批号集合）
                        IsConfirm = lastpm == null ? false : lastpm.IsConfirm,//（是否已经确认）
                        IsDialog = lastpm == null ? false : lastpm.IsDialog,//（是否弹框）
                        IsStop = lastpm == null ? false : lastpm.IsStop//（是否停止）
                    };
                    // The plan goes into a local list first, so the bound collection is replaced
                    // once instead of growing row by row.
                    Infos.Add(m);
                    // The plan's futures contract joins listsubs so CalcProject and the loops can
                    // read its quote.
                    ContractCodeInfo tmpContract = DataToNoMap.Instance.GetContractCodeInfo(item.contrc_code_no);
                    if (tmpContract != null)
                    {
                        AddSubCode(item.contrc_code_no, tmpContract.Contract_code, tmpContract.Exchange_no);
                    }
                }
                // Invoke is synchronous, so the assignment to FutuSpotSyncProMonitorList is
                // complete before the count below reads the new collection.
                Dispatcher.Invoke(new Action(() =>
                {
                    FutuSpotSyncProMonitorList = new ObservableCollection<FutuSpotSyncProMonitorModel>(Infos.OrderBy(o => o.ProjectMonitorNo).ToList());
                }));
                #region 获取历史订单
                // History orders are fetched once, on the first load with at least one plan; the
                // Count check matters because Min throws on an empty sequence.
                if (isFirst && Infos.Count > 0)
                {
                    // The earliest plan creation date bounds the history query, so every plan's
                    // earlier fills are included.
                    GetHisOrderList(Infos.Min(o => o.CreateDate)); 
                }
                #endregion
                // With no plans this count is 0, the loop below does not run, and the quote
                // subscription below is not reached.
                FutuSpotProjectMonitorCount = FutuSpotSyncProMonitorList.Count();
                // ToList gives a snapshot, so the loop is unaffected if the collection is swapped
                // again while requests go out.
                foreach (FutuSpotSyncProMonitorModel item in FutuSpotSyncProMonitorList.ToList())
                {
                    Operator oper = OperatorManager.Instance.GetOperatorInfo();
                    // Index baskets are resolved from IndexBasketList without a server request, so
                    // their countdown step happens right here.
                    if (item.SpotBasket < 0)//自定义：篮子号 -1（上证50） -2（沪深300） -3（中证500） -4（中证全指）
                    {
                        List<FutuSpotBasketStockModel> nowStocks = new List<FutuSpotBasketStockModel>();
                        foreach (FutuSpotBasketStockModel tmp in IndexBasketList.Where(o => o.IndexNo == item.SpotBasket))
                        {
                            // Each plan gets its own copies of the constituents, so plans on the
                            // same index do not share stock model objects.
                            FutuSpotBasketStockModel stockmodel = new FutuSpotBasketStockModel();
                            stockmodel.StockCodeNo = tmp.StockCodeNo;
                            stockmodel.StockCode = tmp.StockCode;
                            stockmodel.ExchangeNo = tmp.ExchangeNo;
                            stockmodel.ParNum = tmp.ParNum;
                            stockmodel.ComposRatio = tmp.ComposRatio;
                            stockmodel.IsStop = false;
                            stockmodel.IsUp = false;
                            stockmodel.IsDown = false;

                            nowStocks.Add(stockmodel);
                            AddSubCode(stockmodel.StockCodeNo, stockmodel.StockCode, (int)stockmodel.ExchangeNo);
                        }
                        // The plan holds the fresh list; CalcProject and DoOrderSpot read
                        // SpotBasketStockList from here.
                        item.SpotBasketStockList = nowStocks;
                        // When this was the last outstanding plan, quotes are subscribed; on the
                        // first load CalcProject is left to the timer, on later loads it runs at
                        // once.
                        FutuSpotProjectMonitorCount--;
                        if (FutuSpotProjectMonitorCount == 0)
                        {
                            // isFirst is cleared at the first completion, so every later reload
                            // runs CalcProject as soon as baskets are resolved.
                            if (!isFirst)
                            {
                                CalcProject();
                            }
                            isFirst = false;
                            //请求
                            QuotationDataCenter.Instance.SubQuotation(listsubs, this);
                            // After subscribing with this view model as callback, a synchronous
                            // snapshot request fills current quotes for every collected code.
                            QuotationDataCenter.Instance.SyncRequestStockQuotation(listsubs);
                        }
                    }
                    else
                    {
                        // Real baskets need a constituent query;
                        // req_OnGetComposStockReceviedCallBack performs the countdown step when
                        // its reply arrives.
                        ReqFunctdsecuL_1_24DTO req1 = new ReqFunctdsecuL_1_24DTO(oper.CommonDTO);
                        req1.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req1.CommonDTO.func_code);
                        // SpotBasket is positive in this branch, so the cast back to ulong gives
                        // the original basket_id.
                        req1.basket_id = (ulong)item.SpotBasket;
                        req1.row_count = -1;
                        string strMsg;
                        // A failed send produces no reply, so the countdown step is taken here
                        // instead.
                        if (!oper.TradeLogic.AsyncSend(req1, out strMsg, req_OnGetComposStockReceviedCallBack))
                        {
                            FutuSpotProjectMonitorCount--;
                            if (FutuSpotProjectMonitorCount == 0)
                            {
                                if (!isFirst)
                                {
                                    CalcProject();
                                }
                                isFirst = false;
                                //请求
                                QuotationDataCenter.Instance.SubQuotation(listsubs, this);
                                QuotationDataCenter.Instance.SyncRequestStockQuotation(listsubs);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the stock list of one basket from the constituent reply, assigns it to every plan
        /// on that basket, and takes the countdown step whether or not the reply succeeded.
        /// </summary>
        void req_OnGetComposStockReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnGetComposStockReceviedCallBack;
            if (req.IsSuccess)
            {
                //获取数据
                List<FunctdsecuL_1_24Model> tmpList = TrdSecuPublic.GetFunctdsecuL_1_24Models(req, unpacker);
                List<FutuSpotBasketStockModel> nowStocks = new List<FutuSpotBasketStockModel>();
                // The basket number is read from the rows kept, so a reply with no usable rows
                // leaves it 0 and plans with positive basket numbers keep their previous list.
                ulong nowbasketno = 0;
                foreach (FunctdsecuL_1_24Model item in tmpList)
                {
                    // Rows with code number 0 or a code missing from the stock map are dropped,
                    // because the stock code text is taken from that map.
                    if (item.stock_code_no != 0 && DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no) != null)
                    {
                        nowbasketno = item.basket_id;
                        FutuSpotBasketStockModel stockmodel = new FutuSpotBasketStockModel();
                        stockmodel.StockCodeNo = item.stock_code_no;
                        stockmodel.StockCode = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no).StockCode;
                        stockmodel.ExchangeNo = item.exch_no;
                        stockmodel.ParNum = item.compos_qty;
                        stockmodel.ComposRatio = item.compos_ratio;
                        stockmodel.IsStop = false;
                        stockmodel.IsUp = false;
                        stockmodel.IsDown = false;
                        nowStocks.Add(stockmodel);
                        AddSubCode(stockmodel.StockCodeNo, stockmodel.StockCode, (int)stockmodel.ExchangeNo);
                    }
                }
                // Plans sharing this basket get the same list instance.
                foreach (FutuSpotSyncProMonitorModel item in FutuSpotSyncProMonitorList)
                {
                    if (item.SpotBasket == (int)nowbasketno)
                    {
                        item.SpotBasketStockList = nowStocks;
                    }
                }
            }
            // The countdown sits outside the success check, so a failed reply still lets the final
            // quote subscription happen.
            FutuSpotProjectMonitorCount--;
            if (FutuSpotProjectMonitorCount == 0)
            {
                if (!isFirst)
                {
                    CalcProject();
                }
                isFirst = false;
                //请求
                QuotationDataCenter.Instance.SubQuotation(listsubs, this);
                QuotationDataCenter.Instance.SyncRequestStockQuotation(listsubs);
            }
        }

        /// <summary>
        /// Adds a code to listsubs unless an entry with the same code number, code text and
        /// exchange is already present.
        /// </summary>
        private void AddSubCode(int CodeNo, string Code, int ExchangeNo)
        {
            // The match needs all three fields, so the same code with a different code number,
            // such as 0 from an unresolved constructor lookup, is added as a separate entry.
            SubQuotationCode sub = listsubs.FirstOrDefault(o => o.StockCodeNo == CodeNo && o.Code == Code && o.ExchangeNo == ExchangeNo);
            if (sub == null)
            {
                listsubs.Add(new SubQuotationCode() { Code = Code, ExchangeNo = ExchangeNo, StockCodeNo = CodeNo });
            }
        }

        /// <summary>
        /// 获取历史订单
        /// </summary>
        private void GetHisOrderList(int CreateDate)
        {
            // Starts two paged history queries, futures and spot, from the given creation date
            // through yesterday; each reply handler requests the next page itself.
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdfutuL_4_102DTO req1 = new ReqFunctdfutuL_4_102DTO(oper.CommonDTO);
            req1.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req1.CommonDTO.func_code);
            req1.co_no = req1.CommonDTO.opor_co_no;
            req1.row_count = 500;
            req1.row_id = 0;
            // Dates are int values in yyyyMMdd form, the same form DateTime.ToString("yyyyMMdd")
            // produces below.
            req1.begin_date = CreateDate;
            // The end date is yesterday, so today's orders come from the live order lists instead
            // of history.
            req1.end_date = int.Parse(DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            // ReqCount keeps the page size, which the paging handler compares with the rows
            // received to decide whether another page follows.
            req1.ReqCount = req1.row_count;
            string lError;
            // The send result is not checked; without a reply HisFutuOrderInfoList stays empty and
            // history fills count as 0 in CalcProject.
            oper.TradeLogic.AsyncSend(req1, out lError, Instance_OnReceviedFutuHisDataInfo);

            ReqFunctdsecuL_4_102DTO req2 = new ReqFunctdsecuL_4_102DTO(oper.CommonDTO);
            req2.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req2.CommonDTO.func_code);
            req2.co_no = req2.CommonDTO.opor_co_no;
            req2.row_count = 500;
            req2.row_id = 0;
            req2.begin_date = CreateDate;
            req2.end_date = int.Parse(DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
            req2.ReqCount = req2.row_count;
            oper.TradeLogic.AsyncSend(req2, out lError, Instance_OnReceviedSpotHisDataInfo);
        }
        /// <summary>
        /// 获取期现同步下单列表
        /// </summary>
        private void GetFutuSpotSyncWaitOrderList()
        {
            // Loads the pending wait orders for this operator; a send failure is logged and shown
            // as an alert on the dispatcher.
            string strMsg;
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_412DTO req2 = new ReqFuncpubL_19_412DTO(oper.CommonDTO);
            req2.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req2.CommonDTO.func_code);
            req2.query_opor_no = Int32.Parse(oper.OperatorAccount);
            // The alert is raised through Dispatcher.Invoke so it opens on the UI thread.
            if (!oper.TradeLogic.AsyncSend(req2, out strMsg, req_OnFutuSpotSyncWaitOrderReceviedCallBack))
            {
                LogHelper.Logger.Error("查询期现同步对冲执行订单报错" + strMsg);
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("查询期现同步对冲执行订单报错" + strMsg);
                }));
            }
        }

        /// <summary>
        /// Appends every returned wait order as a new FutuSpotSyncWaitOrderDoOrderModel with its
        /// flags at default; a server failure is logged and alerted.
        /// </summary>
        private void req_OnFutuSpotSyncWaitOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnFutuSpotSyncWaitOrderReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncpubL_19_412Model> tmpList = UserClient.GetFuncpubL_19_412Models(req, unpacker);
                // Rows are appended without clearing, so entries added earlier by the push handler
                // stay in place.
                foreach(FuncpubL_19_412Model item in tmpList)
                {
                    FutuSpotSyncWaitOrderList.Add(new FutuSpotSyncWaitOrderDoOrderModel { model=item});
                }
            }
            else
            {
                LogHelper.Logger.Error("查询期现同步对冲执行订单报错" + req.ErrorMessage);
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("查询期现同步对冲执行订单报错" + req.ErrorMessage);
                }));
            }
        }
        /// <summary>
        /// 提示框和日志
        /// </summary>
        /// <param name="confirm"></param>
        private void DoDialogOrShowLog(FutuSpotSyncConfirmDlgModel confirm)
        {
            // When a confirmation dialog is already flagged open, the warning is only published to
            // it; otherwise the flag is set, the dialog is queued on the dispatcher and the
            // warning is published.
            if (TraderDataCenterManager.Instance.InStockTradingDataCenter.IsFutuSpotDialog)
            {
                EventAggregator.GetEvent<PubSubEvent<FutuSpotSyncConfirmDlgModel>>().Publish(confirm);
                return;
            }
            else
            {
                // The flag is set before the dialog is shown, so a second warning in the same pass
                // takes the publish-only branch.
                TraderDataCenterManager.Instance.InStockTradingDataCenter.IsFutuSpotDialog = true;
                FutuSpotSyncConfirmDlgViewModel vm = new FutuSpotSyncConfirmDlgViewModel();
                // BeginInvoke queues the dialog and returns, so the calling background loop is not
                // held up while the dialog is open.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowDialog<FutuSpotSyncConfirmDlgView>(vm);
                }));
            }
            // Reached only in the branch that opened a new dialog; the other branch returns after
            // its own publish.
            EventAggregator.GetEvent<PubSubEvent<FutuSpotSyncConfirmDlgModel>>().Publish(confirm);
        }
        #endregion
        #region 多线程
        /// <summary>
        /// 调价格和数量
        /// </summary>
        private void RunDoOrder()
        {
            // Each second, for wait orders with steps left, checks that the previous step's
            // futures and spot orders have reached status "6", then tests the futures basis
            // against the plan's control value before sending the next step.
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            while (NeedRunning)
            {
                // A new List copies the filtered rows, so handlers adding wait orders during the
                // pass do not disturb this enumeration.
                List<FutuSpotSyncWaitOrderDoOrderModel> OrderInfos = new List<FutuSpotSyncWaitOrderDoOrderModel>(FutuSpotSyncWaitOrderList.Where(o => o.model.order_qty > o.model.futu_qty && o.model.order_qty > o.model.spot_qty));
                foreach (FutuSpotSyncWaitOrderDoOrderModel tmp in OrderInfos)
                {
                    // ProjectMonitorNo is cast to long to compare with hedg_plan_no; wait orders
                    // without a loaded plan are skipped.
                    FutuSpotSyncProMonitorModel proMonitor = FutuSpotSyncProMonitorList.FirstOrDefault(o => (long)o.ProjectMonitorNo == tmp.model.hedg_plan_no);
                    if (proMonitor != null)
                    {
                        //下单成交数
                        if (TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos().Where(o =>
                        {
                            // Counts this operator's futures orders in the wait order's batch with
                            // status "6"; the step proceeds only when that count equals futu_qty.
                            if (o.Batch_no == tmp.model.order_batch_no)
                            {
                                // Operator_no is compared as text with OperatorAccount, so orders
                                // placed by other operators in the same batch do not count.
                                if (o.Operator_no.ToString() == oper.OperatorAccount)
                                {
                                    return o.OrderStatus == "6";
                                }
                            }
                            return false;
                        }).ToList().Count == tmp.model.futu_qty && TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos().Where(o =>
                        {
                            // The stock count must equal order_count, the number of spot lines
                            // DoSpotOrder reports through 19_415, so a partly filled spot slice
                            // holds back the next step.
                            if (o.Batch_no == tmp.model.order_batch_no)
                            {
                                if (o.Operator_no.ToString() == oper.OperatorAccount)
                                {
                                    return o.OrderStatus == "6";
                                }
                            }
                            return false;
                        }).ToList().Count == tmp.model.order_count)//总记录数
                        {
                            // The step needs both contract info and a quote for the plan's
                            // contract; without either, the wait order is retried next pass.
                            ContractCodeInfo contractcode = DataToNoMap.Instance.GetContractCodeInfo(proMonitor.ContractCodeNo);
                            if (contractcode != null)
                            {
                                // The quote gives AskPrice1 and BidPrice1 for the basis test
                                // below.
                                QuotationData quot = QuotationDataCenter.Instance.GetLastQuotation(contractcode.Contrc_code_no, contractcode.Exchange_no, contractcode.Contract_code);
                                if (quot != null)
                                {
                                    // Same contract-to-index mapping as elsewhere: "IF" to
                                    // prices[0], "IH" to prices[1], "IC" to prices[2], else 0 and
                                    // no action.
                                    double price = 0;
                                    if (contractcode.Contract_code.Contains("IF") || contractcode.Contract_code.Contains("if"))
                                    {
                                        price = prices[0];
                                    }
                                    else if (contractcode.Contract_code.Contains("IH") || contractcode.Contract_code.Contains("ih"))
                                    {
                                        price = prices[1];
                                    }
                                    else if (contractcode.Contract_code.Contains("IC") || contractcode.Contract_code.Contains("ic"))
                                    {
                                        price = prices[2];
                                    }
                                    // Nothing happens until a positive index price has arrived
                                    // through OnQuotationRecevied.
                                    if (price > 0.000001)
                                    {
                                        // Plans of type 1 test ask minus index; other plan types
                                        // test index minus bid, the cost of the opposite futures
                                        // side.
                                        if (proMonitor.MonitorType == 1)//买入
                                        {
                                            // Example: ask 4,010 and index 3,990 give 20; with a
                                            // control value of 15 the step may go ahead, with 25
                                            // it stops.
                                            if (quot.futuData.AskPrice1 - price >= proMonitor.PremiumDiscountControlValue)
                                            {
                                                // A stopped wait order resumes only after
                                                // confirmation: the first passing pass raises one
                                                // warning of type 2, and once DoFutuSpotSyncConfirm
                                                // sets IsConfirm all three flags reset and the step
                                                // is sent.
                                                if (tmp.IsStop)
                                                {
                                                    if (tmp.IsConfirm)
                                                    {
                                                        tmp.IsStop = false;
                                                        tmp.IsDialog = false;
                                                        tmp.IsConfirm = false;
                                                        // DoModifyWaitOrder raises futu_qty and spot_qty
                                                        // first, so the gate above waits for this new step's
                                                        // orders before firing again.
                                                        DoModifyWaitOrder(tmp.model);
                                                    }
                                                    else
                                                    {
                                                        // IsDialog keeps the resume warning from being
                                                        // raised again on every one-second pass while
                                                        // confirmation is pending.
                                                        if (!tmp.IsDialog)//是否弹框
                                                        {
                                                            tmp.IsDialog = true;
                                                            FutuSpotSyncConfirmDlgModel confirm = new FutuSpotSyncConfirmDlgModel();
                                                            confirm.RowId = tmp.model.row_id;
                                                            confirm.WarnType = 2;
                                                            confirm.WarnTime = DateTime.Now.ToString("HH:mm:ss");
                                                            confirm.WarnInfo = "期现同步对冲下单恢复，方案序号：" + tmp.model.row_id;
                                                            DoDialogOrShowLog(confirm);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // A running wait order that passes the test sends
                                                    // its next step straight away.
                                                    DoModifyWaitOrder(tmp.model);
                                                }
                                            }
                                            else
                                            {
                                                // On a failed test a running wait order is marked
                                                // stopped and one type 1 warning is raised; later
                                                // failures send nothing further until it resumes.
                                                if (!tmp.IsStop)//是否停止
                                                {
                                                    tmp.IsStop = true;
                                                    FutuSpotSyncConfirmDlgModel confirm = new FutuSpotSyncConfirmDlgModel();
                                                    confirm.RowId = tmp.model.row_id;
                                                    confirm.WarnType = 1;
                                                    confirm.WarnTime = DateTime.Now.ToString("HH:mm:ss");
                                                    confirm.WarnInfo = "期现同步对冲下单停止，方案序号：" + tmp.model.row_id;
                                                    DoDialogOrShowLog(confirm);
                                                }
                                            }
                                        }
                                        else//卖出
                                        {
                                            // Example for the other side: index 3,990 and bid
                                            // 3,970 give 20, which passes a control value of 15.
                                            if (price - quot.futuData.BidPrice1 >= proMonitor.PremiumDiscountControlValue)
                                            {
                                                // Same stop, warn, confirm and resume sequence as
                                                // the type 1 branch, using this side's basis.
                                                if (tmp.IsStop)
                                                {
                                                    if (tmp.IsConfirm)
                                                    {
                                                        tmp.IsStop = false;
                                                        tmp.IsDialog = false;
                                                        tmp.IsConfirm = false;
                                                        DoModifyWaitOrder(tmp.model);
                                                    }
                                                    else
                                                    {
                                                        if (!tmp.IsDialog)//是否弹框
                                                        {
                                                            tmp.IsDialog = true;
                                                            FutuSpotSyncConfirmDlgModel confirm = new FutuSpotSyncConfirmDlgModel();
                                                            confirm.RowId = tmp.model.row_id;
                                                            confirm.WarnType = 2;
                                                            confirm.WarnTime = DateTime.Now.ToString("HH:mm:ss");
                                                            confirm.WarnInfo = "期现同步对冲下单恢复，方案序号：" + tmp.model.row_id;
                                                            DoDialogOrShowLog(confirm);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // A running wait order passing this side's test
                                                    // sends its next step.
                                                    DoModifyWaitOrder(tmp.model);
                                                }
                                            }
                                            else
                                            {
                                                // A first failure on this side stops the wait order
                                                // and raises one type 1 warning.
                                                if (!tmp.IsStop)//是否停止
                                                {
                                                    tmp.IsStop = true;
                                                    FutuSpotSyncConfirmDlgModel confirm = new FutuSpotSyncConfirmDlgModel();
                                                    confirm.RowId = tmp.model.row_id;
                                                    confirm.WarnType = 1;
                                                    confirm.WarnTime = DateTime.Now.ToString("HH:mm:ss");
                                                    confirm.WarnInfo = "期现同步对冲下单停止，方案序号：" + tmp.model.row_id;
                                                    DoDialogOrShowLog(confirm);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // One pass per second; quote, order and wait-order changes are picked up on the
                // next pass.
                Thread.Sleep(1000);
            }
        }
        /// <summary>
        /// 修改下单次数
        /// </summary>
        /// <param name="order"></param>
        private void DoModifyWaitOrder(FuncpubL_19_412Model order)
        {
            // Counters are raised locally before the server confirms them, which is what the
            // RunDoOrder gate compares against; they stay raised if the send fails.
            order.futu_qty++;
            order.spot_qty++;
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_413DTO req1 = new ReqFuncpubL_19_413DTO(oper.CommonDTO);
            req1.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req1.CommonDTO.func_code);
            // The update carries the row id, the new futures and spot counts and the existing
            // remark.
            req1.row_id = order.row_id;
            req1.futu_qty = order.futu_qty;
            req1.spot_qty = order.spot_qty;
            req1.remark_info = order.remark_info;
            string strMsg;
            // A failed send is written to the log and the message log; the orders themselves are
            // only placed from the success reply.
            if (!oper.TradeLogic.AsyncSend(req1, out strMsg, req_OnModifyWaitOrderReceviedCallBack))
            {
                LogHelper.Logger.Error("修改期现同步对冲执行订单报错" + strMsg);
                MessageLogCenter.Instance.AddErrorMessage("期现同步对冲执行订单报错" + strMsg, 0, 0, null, null, false);
            }
        }

        /// <summary>
        /// On a successful counter update, sends one futures lot for the wait order and sizes a
        /// spot slice against the net futures position including that lot.
        /// </summary>
        private void req_OnModifyWaitOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnModifyWaitOrderReceviedCallBack;
            if (req.IsSuccess)
            {
                LogHelper.Logger.Info("修改期现同步对冲执行订单成功，开始下单");
                // The request's row_id finds the wait order again, because this handler receives
                // only the request.
                FutuSpotSyncWaitOrderDoOrderModel waitorder = FutuSpotSyncWaitOrderList.FirstOrDefault(o => o.model.row_id == (req as ReqFuncpubL_19_413DTO).row_id);
                if (waitorder != null)
                {
                    FutuSpotSyncProMonitorModel proMor = FutuSpotSyncProMonitorList.FirstOrDefault(o => (long)o.ProjectMonitorNo == waitorder.model.hedg_plan_no);
                    if (proMor != null)
                    {
                        HedgingCombinationModel hedgcomb = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == proMor.HedgingCombination);
                        if (hedgcomb != null)
                        {
                            ContractCodeInfo SelectedContractCode = DataToNoMap.Instance.GetContractCodeInfo(proMor.ContractCodeNo);
                            if (SelectedContractCode != null)
                            {
                                // Positions are filtered by the combination's futures account,
                                // product, exchange group, the plan's contract and Longshort_type
                                // 2, and summed as current plus release minus both capture
                                // quantities.
                                List<PositionInfoModel> FuturePositiones = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo().Where(o => o.AssetAccoNo == hedgcomb.FutuAccount
                                    && o.Product_No == hedgcomb.FutuProduct && o.Exch_group_No == hedgcomb.FutuExchangeGroup && o.Contract_code_no == proMor.ContractCodeNo && o.Longshort_type == 2).ToList();

                                // Resting orders in the same account and contract count when
                                // offset and direction are (1,2) or (2,1) and their status is "a",
                                // "b", "1", "2" or "5".
                                List<OrderInfoModel> FutureEffectiveOrderInfoes = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel().Where(o =>
                                {
                                    if (o.Asset_account_No == hedgcomb.FutuAccount && o.Exch_group_No == hedgcomb.FutuExchangeGroup &&
                                        o.Product_No == hedgcomb.FutuProduct && o.InstrumentID == SelectedContractCode.Contract_code &&
                                        o.Exchange_no == SelectedContractCode.Exchange_no)
                                    {
                                        // Only these two offset and direction pairs contribute;
                                        // other combinations are ignored by the sum below.
                                        if ((o.CombOffsetFlag == 1 && o.Direction == 2) || (o.CombOffsetFlag == 2 && o.Direction == 1))
                                        {
                                            return o.OrderStatus == "a" || o.OrderStatus == "b" || o.OrderStatus == "1" || o.OrderStatus == "2" || o.OrderStatus == "5";
                                        }
                                    }
                                    return false;
                                }).ToList();
                                // This local count hides the count field; e.g. position 3 plus an
                                // order with offset 1 and 1 lot remaining gives 4, while a
                                // remaining lot with offset 2 subtracts 1.
                                double count = FuturePositiones.Sum(o => o.Current_qty+o.Execution_release_qty-o.Pre_execution_capture_qty-o.Cur_execution_capture_qty) + FutureEffectiveOrderInfoes.Sum(o => (o.VolumeTotalOriginal - o.VolumeTraded - o.CancelAmount) * (o.CombOffsetFlag == 1 ? 1 : -1));
                                if (proMor.MonitorType == 1)
                                {
                                    // Type 1 plans add the lot about to be sent and other types
                                    // subtract it, e.g. 4 becomes 5 or 3.
                                    count++;
                                }
                                else
                                {
                                    count--;
                                }
                                // Negative or near-zero results become 0, which gives a spot
                                // target of 0.
                                if (count < 0.000001)
                                {
                                    count = 0;
                                }
                                // The futures order is sent before the spot slice is sized; both
                                // look the wait order up again by row id.
                                DoOrderFutu((req as ReqFuncpubL_19_413DTO).row_id);
                                DoOrderSpot((req as ReqFuncpubL_19_413DTO).row_id, count);
                            }
                        }
                    }
                }
            }
            else
            {
                LogHelper.Logger.Error("修改期现同步对冲执行订单报错" + req.ErrorMessage);
                MessageLogCenter.Instance.AddErrorMessage("期现同步对冲执行订单报错" + req.ErrorMessage, 0, 0, null, null, false);
            }
        }

        /// <summary>
        /// 下期货订单
        /// </summary>
        /// <param name="WaitOrderID"></param>
        private void DoOrderFutu(ulong WaitOrderID)
        {
            // Sends one futures lot for the wait order's plan, priced from the contract quote by
            // the wait order's price type, then bounded by the index price and the plan's
            // PremiumDiscountMinValue.
            FutuSpotSyncWaitOrderDoOrderModel waitorder = FutuSpotSyncWaitOrderList.FirstOrDefault(o => o.model.row_id == WaitOrderID);
            if (waitorder != null)
            {
                FutuSpotSyncProMonitorModel proMor = FutuSpotSyncProMonitorList.FirstOrDefault(o => (long)o.ProjectMonitorNo == waitorder.model.hedg_plan_no);
                if (proMor != null)
                {
                    HedgingCombinationModel hedgcomb = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == proMor.HedgingCombination);
                    if (hedgcomb != null)
                    {
                        ContractCodeInfo SelectedContractCode = DataToNoMap.Instance.GetContractCodeInfo(proMor.ContractCodeNo);
                        if (SelectedContractCode != null)
                        {
                            QuotationData quot = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
                            if (quot != null)
                            {
                                // Index price for the bound below; for a code outside "IF", "IH"
                                // and "IC" it stays 0 and the bound uses PremiumDiscountMinValue
                                // alone.
                                double price = 0;
                                if (SelectedContractCode.Contract_code.Contains("IF") || SelectedContractCode.Contract_code.Contains("if"))
                                {
                                    price = prices[0];
                                }
                                else if (SelectedContractCode.Contract_code.Contains("IH") || SelectedContractCode.Contract_code.Contains("ih"))
                                {
                                    price = prices[1];
                                }
                                else if (SelectedContractCode.Contract_code.Contains("IC") || SelectedContractCode.Contract_code.Contains("ic"))
                                {
                                    price = prices[2];
                                }
                                Operator oper = OperatorManager.Instance.GetOperatorInfo();
                                ReqFunctdfutuL_4_11DTO req1 = new ReqFunctdfutuL_4_11DTO(oper.CommonDTO);
                                req1.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req1.CommonDTO.function_code);
                                req1.order_oper_way = "42";
                                req1.hedge_type = waitorder.model.hedge_type;
                                req1.exch_group_no = hedgcomb.FutuExchangeGroup;
                                req1.asset_acco_no = hedgcomb.FutuAccount;
                                req1.exch_no = SelectedContractCode.Exchange_no;
                                req1.contrc_code = SelectedContractCode.Contract_code;
                                req1.contrc_name = SelectedContractCode.Contract_name;
                                // Type 1 plans send contrc_dir 1 with order_dir 2; other plan
                                // types send contrc_dir 2 with order_dir 1.
                                req1.contrc_dir = proMor.MonitorType == 1 ? 1 : 2;
                                req1.order_dir = proMor.MonitorType == 1 ? 2 : 1;
                                // One lot per step; order_qty of the wait order bounds how many
                                // steps RunDoOrder allows.
                                req1.order_qty = 1;
                                // The quote-based price from GetFutuPrice is rounded to two
                                // decimals before bounding.
                                req1.order_price = Math.Round(GetFutuPrice(quot.futuData, waitorder.model, SelectedContractCode),2);
                                // Type 1 orders are raised to at least index plus min: index
                                // 3,990, min 10 and a computed 3,995 become 4,000.
                                if (proMor.MonitorType == 1)
                                {
                                    if (req1.order_price < price + proMor.PremiumDiscountMinValue)
                                    {
                                        req1.order_price = price + proMor.PremiumDiscountMinValue;
                                    }
                                }
                                else
                                {
                                    // Other plan types are capped at index minus min: index 3,990,
                                    // min 10 and a computed 3,985 become 3,980.
                                    if (req1.order_price > price - proMor.PremiumDiscountMinValue)
                                    {
                                        req1.order_price = price - proMor.PremiumDiscountMinValue;
                                    }
                                }
                                // The wait order's batch number ties this order to the fill
                                // handler, the RunDoOrder gate and the repricing loop.
                                req1.order_batch_no = waitorder.model.order_batch_no;
                                LogHelper.Logger.Info("期现对冲期货订单记录，订单批号："+req1.order_batch_no+"，合约代码："+req1.contrc_code+"交易市场："+req1.exch_no+"，订单方向："+req1.order_dir+"开平方向"+req1.contrc_dir+"，订单价格："+req1.order_price+"，订单数量："+req1.order_qty+"，资产账户："+req1.asset_acco_no+"，交易组："+req1.exch_group_no+"，套保标志："+req1.hedge_type);
                                string strMsg;
                                // Send failures are logged here; server rejections are logged in
                                // req_OnFutuOrderReceviedCallBack.
                                if (!oper.TradeLogic.AsyncSend(req1, out strMsg, req_OnFutuOrderReceviedCallBack))
                                {
                                    LogHelper.Logger.Error("期现对冲期货订单下达失败" + strMsg);
                                    MessageLogCenter.Instance.AddErrorMessage("期现对冲期货订单下达失败" + strMsg, 0, 0, null, null, false);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 获取期货订单价格
        /// </summary>
        /// <param name="futuData"></param>
        /// <param name="waitorder"></param>
        /// <param name="SelectedContractCode"></param>
        /// <returns></returns>
        private double GetFutuPrice(FutuLevelRealTimeData futuData, FuncpubL_19_412Model waitorder, ContractCodeInfo SelectedContractCode)
        {
            // Price type 1 starts from ask 1, type 3 from bid 1 and any other from the last price,
            // then adds futu_offset_change steps: ask 4,000.0, step 0.2 and offset 2 give 4,000.4.
            double price = 0;
            if (waitorder.futu_price_type == 1)
            {
                price = futuData.AskPrice1 + SelectedContractCode.Step_price * waitorder.futu_offset_change;
            }
            else if (waitorder.futu_price_type == 3)
            {
                price = futuData.BidPrice1 + SelectedContractCode.Step_price * waitorder.futu_offset_change;
            }
            else
            {
                price = futuData.LastPrice + SelectedContractCode.Step_price * waitorder.futu_offset_change;
            }
            // The upper limit applies only when it is above 0.000001, so a quote without limits
            // leaves the price unchanged.
            if (price > futuData.UpperLimitPrice && futuData.UpperLimitPrice > 0.000001)
            {
                price = futuData.UpperLimitPrice;
            }
            // The lower limit applies when it is positive.
            if (price < futuData.LowerLimitPrice && futuData.LowerLimitPrice > 0)
            {
                price = futuData.LowerLimitPrice;
            }
            return price;
        }
        /// <summary>
        /// Reply to the futures order; only a rejection is logged, to both the logger and the
        /// message log.
        /// </summary>
        private void req_OnFutuOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnFutuOrderReceviedCallBack;
            if (!req.IsSuccess)
            {
                LogHelper.Logger.Error("期现对冲期货订单下达失败" + req.ErrorInfo);
                MessageLogCenter.Instance.AddErrorMessage("期现对冲期货订单下达失败" + req.ErrorInfo, 0, 0, null, null, false);
            }
        }
        /// <summary>
        /// 下现货订单
        /// </summary>
        /// <param name="WaitOrderID"></param>
        private void DoOrderSpot(ulong WaitOrderID, double futuqty)
        {
            // Sizes the spot slice so the basket's value moves toward the target implied by
            // futuqty lots, allocating the gap by basket weight, rounding to lots and then
            // adjusting lot by lot before sending.
            FutuSpotSyncWaitOrderDoOrderModel waitorder = FutuSpotSyncWaitOrderList.FirstOrDefault(o => o.model.row_id == WaitOrderID);
            if (waitorder != null)
            {
                FutuSpotSyncProMonitorModel proMor = FutuSpotSyncProMonitorList.FirstOrDefault(o => (long)o.ProjectMonitorNo == waitorder.model.hedg_plan_no);
                if (proMor != null)
                {
                    HedgingCombinationModel hedgcomb = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == proMor.HedgingCombination);
                    if (hedgcomb != null)
                    {
                        //合约信息
                        ContractCodeInfo SelectedContractCode = DataToNoMap.Instance.GetContractCodeInfo(proMor.ContractCodeNo);
                        if (SelectedContractCode != null)
                        {
                            // Index price for the target value; with none available no spot orders
                            // are sized.
                            double indexprice = 0;
                            if (SelectedContractCode.Contract_code.Contains("IF") || SelectedContractCode.Contract_code.Contains("if"))
                            {
                                indexprice = prices[0];
                            }
                            else if (SelectedContractCode.Contract_code.Contains("IH") || SelectedContractCode.Contract_code.Contains("ih"))
                            {
                                indexprice = prices[1];
                            }
                            else if (SelectedContractCode.Contract_code.Contains("IC") || SelectedContractCode.Contract_code.Contains("ic"))
                            {
                                indexprice = prices[2];
                            }
                            // Nothing is sized until a positive index price exists for this
                            // contract family.
                            if (indexprice > 0.000001)
                            {
                                //组合市值
                                double Futuremarketvalue = indexprice * futuqty * SelectedContractCode.Contract_unit / (proMor.HedgingRatio == 0 ? 1 : proMor.HedgingRatio);

                                List<FutuSpotSyncOrderModel> spotOrders = new List<FutuSpotSyncOrderModel>();
                                // Total ComposRatio normalises the weights; below 0.000001 it is
                                // treated as 1.
                                double basketinfo = proMor.SpotBasketStockList.Sum(o => o.ComposRatio);
                                foreach (FutuSpotBasketStockModel item in proMor.SpotBasketStockList)
                                {
                                    FutuSpotSyncOrderModel order = new FutuSpotSyncOrderModel();
                                    // Per stock, the position, quote and resting orders are
                                    // gathered from the combination's spot account, product and
                                    // exchange group.
                                    StockCodeInfo stockinfo = DataToNoMap.Instance.GetStockCodeByStr(item.ExchangeNo, item.StockCode);
                                    //持仓信息
                                    StockPositionInfoModel positione = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(o => o.AssetAccoNo == hedgcomb.SpotAccount
                                    && o.Exch_group_No == hedgcomb.SpotExchangeGroup && o.Product_No == hedgcomb.SpotProduct && o.Stock_code == item.StockCode && o.Exchange_no == item.ExchangeNo);
                                    //行情信息
                                    QuotationData quot = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.ExchangeNo, item.StockCode);
                                    //挂单信息
                                    IEnumerable<OrderInfoModel> orderinfomodel = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel().Where(o => o.Asset_account_No == hedgcomb.SpotAccount
                                    && o.Exch_group_No == hedgcomb.SpotExchangeGroup && o.Product_No == hedgcomb.SpotProduct && o.StockCode == item.StockCode && o.Exchange_no == item.ExchangeNo
                                    && (o.OrderStatus == "a" || o.OrderStatus == "b" || o.OrderStatus == "1" || o.OrderStatus == "2" || o.OrderStatus == "5"));

                                    // The position lookup is matched on stock code and exchange,
                                    // and the resting orders on statuses "a", "b", "1", "2" and
                                    // "5".
                                    order.StockCodeNo = item.StockCodeNo;
                                    order.StockCode = item.StockCode;
                                    order.StockName = stockinfo.StockName;
                                    // Without a quote LastPrice is not set, and later sums fall
                                    // back to the resting order amount or the order price.
                                    if (quot != null)
                                    {
                                        // NewPrice, or PrevClose when NewPrice is 0, divided by
                                        // PriceUnit or 1000 when that is 0: 12,340 over 1,000
                                        // gives 12.34.
                                        order.LastPrice = (double)(quot.stockData.NewPrice == 0 ? quot.stockData.PrevClose : quot.stockData.NewPrice) / (double)(quot.stockData.PriceUnit == 0 ? 1000 : quot.stockData.PriceUnit);
                                    }
                                    // Remaining quantity times limit price, positive for direction
                                    // 1 and negative otherwise: 1,000 ordered, 300 traded, 0
                                    // cancelled at 12.30 gives 8,610.
                                    order.OrderAmt = orderinfomodel.Sum(o => (o.VolumeTotalOriginal - o.VolumeTraded - o.CancelAmount) * o.LimitPrice * (o.Direction == 1 ? 1 : -1));
                                    // The same remaining quantity without price, e.g. 700 for that
                                    // buy order or -700 if it were a sell.
                                    order.OrderTotalQty = orderinfomodel.Sum(o => (o.VolumeTotalOriginal - o.VolumeTraded - o.CancelAmount) * (o.Direction == 1 ? 1 : -1));
                                    order.StepPrice = stockinfo.Step_price;
                                    // Weight is the stock's share of the total ratio: ratios 30,
                                    // 50 and 20 give 0.3, 0.5 and 0.2.
                                    order.BasketWeight = item.ComposRatio / (basketinfo < 0.000001 ? 1 : basketinfo);
                                    order.ExchangeNo = item.ExchangeNo;
                                    // MinUnit is the lot size used to round order quantities.
                                    order.UnitQty = stockinfo.MinUnit;
                                    // AvailableQty caps quantities for plans of type 2; HoldQty is
                                    // the current position, 0 when none is found.
                                    order.AvailableQty = positione == null ? 0 : positione.Order_available_qty;
                                    order.HoldQty = positione == null ? 0 : positione.Current_qty;
                                    spotOrders.Add(order);
                                }
                                // Current basket value sums HoldingAmt plus resting orders valued
                                // at last price, or at their own amount when no last price is
                                // known.
                                double BasketMarketValue = spotOrders.Sum(o => o.HoldingAmt + (o.LastPrice < 0.000001 ? o.OrderAmt : o.LastPrice * o.OrderTotalQty));
                                // For type 2 plans the basket must be worth at least the target;
                                // otherwise the slice is skipped after the futures lot has already
                                // been sent.
                                if (proMor.MonitorType == 2)
                                {
                                    if (Futuremarketvalue > BasketMarketValue)
                                    {
                                        LogHelper.Logger.Error("平仓，现货市值(含挂单)" + BasketMarketValue + "小于目标市值" + Futuremarketvalue);
                                        return;
                                    }
                                }
                                else
                                {
                                    // For other plan types the basket must not already exceed the
                                    // target.
                                    if (Futuremarketvalue < BasketMarketValue)
                                    {
                                        LogHelper.Logger.Error("开仓，现货市值(含挂单)" + BasketMarketValue + "大于目标市值" + Futuremarketvalue);
                                        return;
                                    }
                                }
                                // Per-stock gap to the weighted target: with target 6,000,000,
                                // weight 0.3 and current 1,500,000, a type 1 plan gets 300,000.
                                foreach (FutuSpotSyncOrderModel tmpmodel in spotOrders)
                                {
                                    if (proMor.MonitorType == 2)
                                    {
                                        // Type 2 plans reverse the gap: current value minus
                                        // weighted target, the amount to sell.
                                        tmpmodel.ExchangeAmt = (tmpmodel.HoldingAmt + (tmpmodel.LastPrice < 0.000001 ? tmpmodel.OrderAmt : tmpmodel.LastPrice * tmpmodel.OrderTotalQty)) - Futuremarketvalue * tmpmodel.BasketWeight;
                                    }
                                    else
                                    {
                                        tmpmodel.ExchangeAmt = Futuremarketvalue * tmpmodel.BasketWeight - (tmpmodel.HoldingAmt + (tmpmodel.LastPrice < 0.000001 ? tmpmodel.OrderAmt : tmpmodel.LastPrice * tmpmodel.OrderTotalQty));
                                    }
                                    // Stocks already past their weighted target get 0 and no
                                    // order.
                                    if (tmpmodel.ExchangeAmt < 0.000001)
                                    {
                                        tmpmodel.ExchangeAmt = 0;
                                    }
                                }
                                // Scales per-stock gaps to the overall gap: |6,000,000 −
                                // 5,500,000| = 500,000 over gaps summing to 625,000 gives 0.8.
                                double rate = Math.Abs(Futuremarketvalue - BasketMarketValue) / spotOrders.Sum(o => o.ExchangeAmt);
                                //默认报文
                                foreach (FutuSpotSyncOrderModel spotOrder in spotOrders)
                                {
                                    // A zero gap means no order for this stock.
                                    if (spotOrder.ExchangeAmt < 0.000001)
                                    {
                                        spotOrder.OrderQty = 0;
                                    }
                                    else
                                    {
                                        QuotationData quotaSpot = QuotationDataCenter.Instance.GetLastQuotation(spotOrder.StockCodeNo, spotOrder.ExchangeNo, spotOrder.StockCode);
                                        // GetSpotPrice's result, rounded to two decimals, becomes
                                        // the order price; a stock without a quote keeps its
                                        // default quantity.
                                        if (quotaSpot != null)
                                        {
                                            //温和价格
                                            double tmpprice= Math.Round(GetSpotPrice(quotaSpot.stockData, waitorder.model, spotOrder.StepPrice),2);
                                            // A zero price means no usable quote level, so the
                                            // stock is skipped.
                                            if (tmpprice < 0.000001)
                                            {
                                                continue;
                                            }
                                            //温和价格
                                            spotOrder.OrderQty = (long)(rate * spotOrder.ExchangeAmt / (spotOrder.LastPrice < 0.000001 ? tmpprice : spotOrder.LastPrice) / spotOrder.UnitQty) * spotOrder.UnitQty;
                                            spotOrder.OrderTmpPrice = tmpprice;
                                            // Type 2 plans cannot sell more than AvailableQty.
                                            if (proMor.MonitorType == 2)
                                            {
                                                if (spotOrder.OrderQty > spotOrder.AvailableQty)
                                                {
                                                    spotOrder.OrderQty = spotOrder.AvailableQty;
                                                }
                                            }
                                        }
                                    }
                                }
                                //调整默认报文
                                if (proMor.MonitorType != 2)
                                {
                                    // For opening, while the basket plus new orders stays below
                                    // target, one lot goes to the stock whose (new orders plus
                                    // holding) over weight is smallest, i.e. the most underweight.
                                    while (Futuremarketvalue > BasketMarketValue + spotOrders.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice)))
                                    {
                                        // Value of the new orders before this lot, used for the
                                        // progress and overshoot checks.
                                        double tmpvalue = spotOrders.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice));
                                        // Weights below 0.000001 are treated as 1 in the ranking.
                                        FutuSpotSyncOrderModel tmp = spotOrders.OrderBy(o => (o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice) + o.HoldingAmt) / (o.BasketWeight < 0.000001 ? 1 : o.BasketWeight)).FirstOrDefault();
                                        tmp.OrderQty += tmp.UnitQty;
                                        // If adding a lot did not raise the value, for example
                                        // with a zero price, the lot is taken back and the loop
                                        // ends.
                                        if (spotOrders.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice)) - tmpvalue < 0.000001)
                                        {
                                            tmp.OrderQty -= tmp.UnitQty;
                                            break;
                                        }
                                        double spotmarketvalue = spotOrders.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice));
                                        // Together with the first comparison, a lot is undone when
                                        // its overshoot exceeds the shortfall before it: shortfall
                                        // 1,000 with a 2,500 lot overshoots by 1,500, so it is
                                        // removed.
                                        if (Futuremarketvalue > BasketMarketValue - spotmarketvalue && BasketMarketValue + spotmarketvalue - Futuremarketvalue > Futuremarketvalue - (BasketMarketValue + tmpvalue))
                                        {
                                            tmp.OrderQty -= tmp.UnitQty;
                                            break;
                                        }
                                    }
                                }
                                else//平仓
                                {
                                    // For closing, while the basket minus new sells stays above
                                    // target, one lot is added to the stock ranked highest on
                                    // holding minus sell value over weight.
                                    while (Futuremarketvalue < BasketMarketValue - spotOrders.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice)))
                                    {
                                        double tmpvalue = spotOrders.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice));
                                        // Ranking is descending, so the first entry has the
                                        // largest remaining weighted holding.
                                        FutuSpotSyncOrderModel tmp = spotOrders.OrderByDescending(o => o.HoldingAmt - (o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice)) / (o.BasketWeight < 0.000001 ? 1 : o.BasketWeight)).FirstOrDefault();
                                        // When the top stock has no available quantity left the
                                        // loop ends, even if other stocks could still sell.
                                        if (Math.Round(tmp.AvailableQty - tmp.OrderQty, 0) == 0)
                                        {
                                            break;
                                        }
                                        tmp.OrderQty += tmp.UnitQty;
                                        // The added lot is capped at AvailableQty, so the final
                                        // lot may be partial.
                                        if (tmp.OrderQty > tmp.AvailableQty)
                                        {
                                            tmp.OrderQty = tmp.AvailableQty;
                                        }
                                        // If the value did not grow the lot is removed, with the
                                        // quantity floored at 0, and the loop ends.
                                        if (spotOrders.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice)) - tmpvalue < 0.000001)
                                        {
                                            tmp.OrderQty -= tmp.UnitQty;
                                            if (tmp.OrderQty < 0.000001)
                                            {
                                                tmp.OrderQty = 0;
                                            }
                                            break;
                                        }
                                        double spotmarketvalue = spotOrders.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice));
                                        // A lot is undone when it takes the basket further below
                                        // target than the excess was before it.
                                        if (Futuremarketvalue > BasketMarketValue - spotmarketvalue && Futuremarketvalue - (BasketMarketValue - spotmarketvalue) > BasketMarketValue - tmpvalue - Futuremarketvalue)
                                        {
                                            tmp.OrderQty -= tmp.UnitQty;
                                            break;
                                        }
                                    }
                                }
                                // Sends the final quantities; stocks left at 0 are not ordered.
                                DoSpotOrder(spotOrders, waitorder.model, proMor, hedgcomb);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports how many spot lines will be sent, then sends each nonzero line under the wait
        /// order's batch number.
        /// </summary>
        private void DoSpotOrder(List<FutuSpotSyncOrderModel> spotOrders, FuncpubL_19_412Model waitorder, FutuSpotSyncProMonitorModel proMor, HedgingCombinationModel hedgcomb)
        {
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            // The 19_415 update sets order_count, which RunDoOrder compares with stock orders
            // reaching status "6" before the next step.
            ReqFuncpubL_19_415DTO req1 = new ReqFuncpubL_19_415DTO(oper.CommonDTO);
            req1.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req1.CommonDTO.function_code);
            req1.row_id = waitorder.row_id;
            // Lines at or below 0.000001 shares are excluded, the same filter used for sending
            // below.
            req1.order_count = spotOrders.Where(o => o.OrderQty > 0.000001).Count();
            string strMsg;
            if (!oper.TradeLogic.AsyncSend(req1, out strMsg, req_OnSpotOrderCountReceviedCallBack))
            {
                LogHelper.Logger.Error("更新期现对冲现货订单记录数失败" + strMsg);
                MessageLogCenter.Instance.AddErrorMessage("更新期现对冲现货订单记录数失败" + strMsg, 0, 0, null, null, false);
            }
            // One stock order per nonzero line; a failed send for one stock does not stop the
            // others.
            foreach (FutuSpotSyncOrderModel model in spotOrders.Where(o => o.OrderQty > 0.000001))
            {
                ReqFunctdsecuL_4_11DTO req2 = new ReqFunctdsecuL_4_11DTO(oper.CommonDTO);
                req2.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req2.CommonDTO.function_code);
                req2.order_oper_way = "42";
                req2.exch_group_no = hedgcomb.SpotExchangeGroup;
                req2.asset_acco_no = hedgcomb.SpotAccount;
                req2.exch_no = model.ExchangeNo;
                req2.stock_code = model.StockCode;
                // Type 1 plans send direction 1 and other plan types send direction 2.
                req2.order_dir = proMor.MonitorType == 1 ? 1 : 2;
                req2.order_qty = model.OrderQty;
                req2.order_price = model.OrderTmpPrice;
                // The shared batch number lets CalcProject, the fill gate and RunModifyOrder find
                // these orders.
                req2.order_batch_no = waitorder.order_batch_no;
                req2.IntTag = (int)model.OrderQty;
                LogHelper.Logger.Info("期现对冲现货订单记录，订单批号："+req2.order_batch_no+"，证券代码："+req2.stock_code+"交易市场："+req2.exch_no+"，订单方向："+req2.order_dir+"，订单价格："+req2.order_price+"，订单数量："+req2.order_qty+"，资产账户："+req2.asset_acco_no+"，交易组："+req2.exch_group_no);
                if (!oper.TradeLogic.AsyncSend(req2, out strMsg, req_OnSpotOrderReceviedCallBack))
                {
                    LogHelper.Logger.Error("期现对冲现货订单下达失败" + strMsg);
                    MessageLogCenter.Instance.AddErrorMessage("期现对冲现货订单下达失败" + strMsg, 0, 0, null, null, false);
                }
            }
        }

        /// <summary>
        /// Reply to the line-count update; a rejection is logged to both the logger and the message
        /// log.
        /// </summary>
        private void req_OnSpotOrderCountReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
            if (!req.IsSuccess)
            {
                LogHelper.Logger.Error("更新期现对冲现货订单记录数失败" + req.ErrorInfo);
                MessageLogCenter.Instance.AddErrorMessage("更新期现对冲现货订单记录数失败" + req.ErrorInfo, 0, 0, null, null, false);
            }
        }

        /// <summary>
        /// Reply to a spot order; a rejection is logged to both the logger and the message log.
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
            if (!req.IsSuccess)
            {
                LogHelper.Logger.Error("期现对冲现货订单下达失败" + req.ErrorInfo);
                MessageLogCenter.Instance.AddErrorMessage("期现对冲现货订单下达失败" + req.ErrorInfo, 0, 0, null, null, false);
            }
        }
        /// <summary>
        /// Picks a quote level by spot_price_type, adds spot_offset_change price steps, clamps to
        /// the price limits and converts from quote units to price.
        /// </summary>
        private double GetSpotPrice(StockLevelRealTimeData stockData, FuncpubL_19_412Model waitorder, double unitPrice)
        {
            double price = 0;
            // Quote prices are integers scaled by PriceUnit, or 1000 when that is 0; the work
            // below stays in those units until the final division.
            double digit = stockData.PriceUnit == 0 ? 1000 : stockData.PriceUnit;
            switch (waitorder.spot_price_type)
            {
                // Types 1 to 5 start at sell levels 5 down to 1; each falls back level by level
                // toward sell 1, then NewPrice, then PrevClose.
                case 1:
                     price = stockData.SellPrice5 != 0 ? stockData.SellPrice5 : (stockData.SellPrice4 != 0 ? stockData.SellPrice4 : (stockData.SellPrice3 != 0 ? stockData.SellPrice3 : (stockData.SellPrice2 != 0 ? stockData.SellPrice2 : (stockData.SellPrice1 != 0 ? stockData.SellPrice1 : (stockData.NewPrice != 0 ? stockData.NewPrice : stockData.PrevClose)))));
                    break;
                case 2:
                     price = stockData.SellPrice4 != 0 ? stockData.SellPrice4 : (stockData.SellPrice3 != 0 ? stockData.SellPrice3 : (stockData.SellPrice2 != 0 ? stockData.SellPrice2 : (stockData.SellPrice1 != 0 ? stockData.SellPrice1 : (stockData.NewPrice != 0 ? stockData.NewPrice : stockData.PrevClose))));
                    break;
                case 3:
                     price = stockData.SellPrice3 != 0 ? stockData.SellPrice3 : (stockData.SellPrice2 != 0 ? stockData.SellPrice2 : (stockData.SellPrice1 != 0 ? stockData.SellPrice1 : (stockData.NewPrice != 0 ? stockData.NewPrice : stockData.PrevClose)));
                    break;
                case 4:
                     price = stockData.SellPrice2 != 0 ? stockData.SellPrice2 : (stockData.SellPrice1 != 0 ? stockData.SellPrice1 : (stockData.NewPrice != 0 ? stockData.NewPrice : stockData.PrevClose));
                    break;
                case 5:
                     price = stockData.SellPrice1 != 0 ? stockData.SellPrice1 : (stockData.NewPrice != 0 ? stockData.NewPrice : stockData.PrevClose);
                    break;
                // Type 6 uses NewPrice, or PrevClose when NewPrice is 0.
                case 6:
                     price = (stockData.NewPrice != 0 ? stockData.NewPrice : stockData.PrevClose);
                    break;
                // Types 7 to 11 use buy levels 1 to 5 with the same fallback; any other type
                // leaves the price 0.
                case 7:
                     price = stockData.BuyPrice1 != 0 ? stockData.BuyPrice1 : (stockData.NewPrice != 0 ? stockData.NewPrice : stockData.PrevClose);
                    break;
                case 8:
                     price = stockData.BuyPrice2 != 0 ? stockData.BuyPrice2 : (stockData.BuyPrice1 != 0 ? stockData.BuyPrice1 : (stockData.NewPrice != 0 ? stockData.NewPrice : stockData.PrevClose));
                    break;
                case 9:
                     price = stockData.BuyPrice3 != 0 ? stockData.BuyPrice3 : (stockData.BuyPrice2 != 0 ? stockData.BuyPrice2 : (stockData.BuyPrice1 != 0 ? stockData.BuyPrice1 : (stockData.NewPrice != 0 ? stockData.NewPrice : stockData.PrevClose)));
                    break;
                case 10:
                     price = stockData.BuyPrice4 != 0 ? stockData.BuyPrice4 : (stockData.BuyPrice3 != 0 ? stockData.BuyPrice3 : (stockData.BuyPrice2 != 0 ? stockData.BuyPrice2 : (stockData.BuyPrice1 != 0 ? stockData.BuyPrice1 : (stockData.NewPrice != 0 ? stockData.NewPrice : stockData.PrevClose))));
                    break;
                case 11:
                     price = stockData.BuyPrice5 != 0 ? stockData.BuyPrice5 : (stockData.BuyPrice4 != 0 ? stockData.BuyPrice4 : (stockData.BuyPrice3 != 0 ? stockData.BuyPrice3 : (stockData.BuyPrice2 != 0 ? stockData.BuyPrice2 : (stockData.BuyPrice1 != 0 ? stockData.BuyPrice1 : (stockData.NewPrice != 0 ? stockData.NewPrice : stockData.PrevClose)))));
                    break;
            }
            // A zero price returns 0 before the offset is added, which DoOrderSpot treats as no
            // quote.
            if (price <0.000001)
            {
                return 0;
            }
            // The step is in price units, so it is scaled by digit: 12,350 plus 0.01 × 2 × 1,000
            // gives 12,370.
            price += unitPrice * waitorder.spot_offset_change*digit;
            // Limits apply only when positive; both are in the same scaled units as the price.
            if (price > stockData.UpPrice && stockData.UpPrice > 0)
            {
                price = stockData.UpPrice;
            }
            if (price < stockData.DownPrice && stockData.DownPrice > 0)
            {
                price = stockData.DownPrice;
            }
            // Converts back to price: 12,370 over 1,000 gives 12.37.
            price =price/digit;
            return price;
        }
        /// <summary>
        /// 撤改价
        /// </summary>
        private void RunModifyOrder()
        {
            // Each second, for plans with IsTrace 1, finds this operator's resting orders in the
            // plan's batches placed at least TraceInterval seconds ago and reprices them, within
            // TraceTimes and ModifyTryCount.
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            while (NeedRunning)
            {
                // Snapshot of tracing plans, so a swap of the plan collection during the pass does
                // not affect the loop.
                List<FutuSpotSyncProMonitorModel> proMonitors = new List<FutuSpotSyncProMonitorModel>(FutuSpotSyncProMonitorList.Where(o => o.IsTrace == 1));
                foreach (FutuSpotSyncProMonitorModel proMonit in proMonitors)
                {
                    // Empty tokens from leading, trailing or doubled semicolons fail TryParse and
                    // are skipped.
                    foreach (string batchno in proMonit.OrderBatchNoStr.Split(';'))
                    {
                        int batchnotmp = 0;
                        if (int.TryParse(batchno, out batchnotmp))
                        {
                            // A batch is handled only if a wait order of this plan holds it; the
                            // plan number is cast to int for the comparison.
                            if (FutuSpotSyncWaitOrderList.FirstOrDefault(o => o.model.hedg_plan_no == (int)proMonit.ProjectMonitorNo && o.model.order_batch_no == batchnotmp) != null)
                            {
                                // The cutoff is now minus TraceInterval seconds, so only orders
                                // resting at least that long qualify.
                                DateTime dtErase = DateTime.Now;
                                dtErase = dtErase.AddSeconds(-proMonit.TraceInterval);
                                // Times compare as HHmmss integers: at 10:15:30 with an interval
                                // of 20 the cutoff is 101510, and orders stamped 101510 or earlier
                                // qualify.
                                int CompTime = int.Parse(dtErase.ToString("HHmmss"));
                                // Futures candidates are this operator's orders in the batch with
                                // status "a", "b", "1", "2" or "5" and Order_time at or before the
                                // cutoff.
                                foreach (OrderInfoModel order in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel().Where(o =>
                                {
                                    if (o.Batch_no == batchnotmp)
                                    {
                                        if (o.Operator_no.ToString() == oper.OperatorAccount && CompTime >= o.Order_time)
                                        {
                                            return o.OrderStatus == "a" || o.OrderStatus == "b" || o.OrderStatus == "1" || o.OrderStatus == "2" || o.OrderStatus == "5";
                                        }
                                    }
                                    return false;
                                }).ToList())
                                {
                                    // Counts every futures order in the batch for the same code
                                    // and exchange, any status or operator; repricing continues
                                    // while that count is below TraceTimes + 1.
                                    if (TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel().Where(o =>
                                    {
                                        if (o.Batch_no == batchnotmp)
                                        {
                                            if (o.StockCode == order.StockCode && o.Exchange_no == order.Exchange_no)
                                            {
                                                return true;
                                            }
                                        }
                                        return false;
                                    }).Count() < proMonit.TraceTimes + 1)
                                    {
                                        // ModifyCount from 0 up to 5 passes, so one order model is
                                        // repriced at most six times.
                                        if (order.ModifyCount <= ModifyTryCount)
                                        {
                                            // Contract info and quote are needed for the basis
                                            // check that guards futures repricing.
                                            ContractCodeInfo contractcode = DataToNoMap.Instance.GetContractCodeInfo(proMonit.ContractCodeNo);
                                            if (contractcode != null)
                                            {
                                                QuotationData quot = QuotationDataCenter.Instance.GetLastQuotation(contractcode.Contrc_code_no, contractcode.Exchange_no, contractcode.Contract_code);
                                                if (quot != null)
                                                {
                                                    double price = 0;
                                                    if (contractcode.Contract_code.Contains("IF") || contractcode.Contract_code.Contains("if"))
                                                    {
                                                        price = prices[0];
                                                    }
                                                    else if (contractcode.Contract_code.Contains("IH") || contractcode.Contract_code.Contains("ih"))
                                                    {
                                                        price = prices[1];
                                                    }
                                                    else if (contractcode.Contract_code.Contains("IC") || contractcode.Contract_code.Contains("ic"))
                                                    {
                                                        price = prices[2];
                                                    }
                                                    if (price > 0.000001)
                                                    {
                                                        // Uses the plan's own IsStop, IsDialog and
                                                        // IsConfirm, separate from wait-order flags, with
                                                        // PremiumDiscountMinValue as threshold and warning
                                                        // types 3 and 4.
                                                        if (proMonit.MonitorType == 1)
                                                        {
                                                            // Example: ask 4,005, index 3,990 and min 10 give
                                                            // 15, which allows repricing.
                                                            if (quot.futuData.AskPrice1 - price >= proMonit.PremiumDiscountMinValue)
                                                            {
                                                                // A stopped plan raises one type 4 warning and
                                                                // resumes only after DoFutuSpotSyncConfirm sets
                                                                // IsConfirm on the plan.
                                                                if (proMonit.IsStop)
                                                                {
                                                                    if (proMonit.IsConfirm)
                                                                    {
                                                                        proMonit.IsStop = false;
                                                                        proMonit.IsDialog = false;
                                                                        proMonit.IsConfirm = false;
                                                                        // Order_time is reset to now, so this order waits
                                                                        // another TraceInterval before it qualifies again.
                                                                        order.ModifyCount++;
                                                                        LogHelper.Logger.Debug("期现同步对冲期货撤补" + order.Order_time + CompTime);
                                                                        // The new time is an HHmmss integer in the same form
                                                                        // as CompTime.
                                                                        order.Order_time = int.Parse(DateTime.Now.ToString("HHmmss"));
                                                                        DoModifyFutuOrder(proMonit, order);
                                                                    }
                                                                    else
                                                                    {
                                                                        if (!proMonit.IsDialog)//是否弹框
                                                                        {
                                                                            proMonit.IsDialog = true;
                                                                            FutuSpotSyncConfirmDlgModel confirm = new FutuSpotSyncConfirmDlgModel();
                                                                            confirm.RowId = proMonit.ProjectMonitorNo;
                                                                            confirm.WarnType = 4;
                                                                            confirm.WarnTime = DateTime.Now.ToString("HH:mm:ss");
                                                                            confirm.WarnInfo = "期现同步对冲撤补恢复，方案序号：" + proMonit.ProjectMonitorNo;
                                                                            DoDialogOrShowLog(confirm);
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    order.ModifyCount++;
                                                                    LogHelper.Logger.Debug("期现同步对冲期货撤补" + order.Order_time + CompTime);
                                                                    order.Order_time = int.Parse(DateTime.Now.ToString("HHmmss"));
                                                                    DoModifyFutuOrder(proMonit, order);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // A first failure stops the plan and raises one type
                                                                // 3 warning; later failures add nothing until it
                                                                // resumes.
                                                                if (!proMonit.IsStop)
                                                                {
                                                                    proMonit.IsStop = true;
                                                                    FutuSpotSyncConfirmDlgModel confirm = new FutuSpotSyncConfirmDlgModel();
                                                                    confirm.RowId = proMonit.ProjectMonitorNo;
                                                                    confirm.WarnType = 3;
                                                                    confirm.WarnTime = DateTime.Now.ToString("HH:mm:ss");
                                                                    confirm.WarnInfo = "期现同步对冲撤补停止，方案序号：" + proMonit.ProjectMonitorNo;
                                                                    DoDialogOrShowLog(confirm);
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // For other plan types the basis is index minus bid,
                                                            // compared with PremiumDiscountMinValue.
                                                            if (price - quot.futuData.BidPrice1 >= proMonit.PremiumDiscountMinValue)
                                                            {
                                                                if (proMonit.IsStop)
                                                                {
                                                                    if (proMonit.IsConfirm)
                                                                    {
                                                                        proMonit.IsStop = false;
                                                                        proMonit.IsDialog = false;
                                                                        proMonit.IsConfirm = false;
                                                                        order.ModifyCount++;
                                                                        LogHelper.Logger.Debug("期现同步对冲期货撤补" + order.Order_time + CompTime);
                                                                        order.Order_time = int.Parse(DateTime.Now.ToString("HHmmss"));
                                                                        DoModifyFutuOrder(proMonit, order);
                                                                    }
                                                                    else
                                                                    {
                                                                        if (!proMonit.IsDialog)//是否弹框
                                                                        {
                                                                            proMonit.IsDialog = true;
                                                                            FutuSpotSyncConfirmDlgModel confirm = new FutuSpotSyncConfirmDlgModel();
                                                                            confirm.RowId = proMonit.ProjectMonitorNo;
                                                                            confirm.WarnType = 4;
                                                                            confirm.WarnTime = DateTime.Now.ToString("HH:mm:ss");
                                                                            confirm.WarnInfo = "期现同步对冲撤补恢复，方案序号：" + proMonit.ProjectMonitorNo;
                                                                            DoDialogOrShowLog(confirm);
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    order.ModifyCount++;
                                                                    LogHelper.Logger.Debug("期现同步对冲期货撤补" + order.Order_time + CompTime);
                                                                    order.Order_time = int.Parse(DateTime.Now.ToString("HHmmss"));
                                                                    DoModifyFutuOrder(proMonit, order);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (!proMonit.IsStop)
                                                                {
                                                                    proMonit.IsStop = true;
                                                                    FutuSpotSyncConfirmDlgModel confirm = new FutuSpotSyncConfirmDlgModel();
                                                                    confirm.RowId = proMonit.ProjectMonitorNo;
                                                                    confirm.WarnType = 3;
                                                                    confirm.WarnTime = DateTime.Now.ToString("HH:mm:ss");
                                                                    confirm.WarnInfo = "期现同步对冲撤补停止，方案序号：" + proMonit.ProjectMonitorNo;
                                                                    DoDialogOrShowLog(confirm);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Spot candidates use the same batch, operator, status and time
                                // filters from the stock order list, with no basis check or stop
                                // state.
                                foreach (OrderInfoModel order in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel().Where(o =>
                                {
                                    if (o.Batch_no == batchnotmp)
                                    {
                                        if (o.Operator_no.ToString() == oper.OperatorAccount && CompTime >= o.Order_time)
                                        {
                                            return o.OrderStatus == "a" || o.OrderStatus == "b" || o.OrderStatus == "1" || o.OrderStatus == "2" || o.OrderStatus == "5";
                                        }
                                    }
                                    return false;
                                }).ToList())
                                {
                                    // Counts stock orders in the batch for the same code and
                                    // exchange, compared with TraceTimes + 1 as for futures.
                                    if (TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel().Where(o =>
                                    {
                                        if (o.Batch_no == batchnotmp)
                                        {
                                            if (o.StockCode == order.StockCode && o.Exchange_no == order.Exchange_no)
                                            {
                                                return true;
                                            }
                                        }
                                        return false;
                                    }).Count() < proMonit.TraceTimes + 1)
                                    {
                                        // Same limit of ModifyTryCount as for futures; Order_time
                                        // is reset before DoModifySpotOrder so the interval starts
                                        // again.
                                        if (order.ModifyCount <= ModifyTryCount)
                                        {
                                            order.ModifyCount++;
                                            LogHelper.Logger.Debug("期现同步对冲现货撤补" + order.Order_time + CompTime);
                                            order.Order_time = int.Parse(DateTime.Now.ToString("HHmmss"));
                                            DoModifySpotOrder(proMonit, order);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // One repricing pass per second while NeedRunning is set.
                Thread.Sleep(1000);
            }
        }
        /// <summary>
        /// 撤改期货下单价
        /// </summary>
        /// <param name="proOrder"></param>
        /// <param name="order"></param>
        private void DoModifyFutuOrder(FutuSpotSyncProMonitorModel proOrder, OrderInfoModel order)
        {
            // Re-reads the futures order by id to confirm it is still resting, then computes a new
            // price bounded by the index and PremiumDiscountMinValue.
            OrderInfoModel selectOrder = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel().FirstOrDefault(o => o.OrderId == order.OrderId);
            if (selectOrder != null)
            {
                // The re-read order must still have status "a", "b", "1", "2" or "5".
                if (selectOrder.OrderStatus == "a" || selectOrder.OrderStatus == "b" || selectOrder.OrderStatus == "1" || selectOrder.OrderStatus == "2" || selectOrder.OrderStatus == "5")
                {
                    // Remaining quantity is taken from the order passed in, as original minus
                    // traded minus cancelled.
                    if (order.VolumeTotalOriginal - order.VolumeTraded - order.CancelAmount > 0) 
                    {
                        // The quote is looked up by the order's own code number, exchange and
                        // code.
                        QuotationData quot = QuotationDataCenter.Instance.GetLastQuotation(order.StockCodeNo, order.Exchange_no, order.StockCode);
                        if (quot != null)
                        {
                            // The index price comes from the order's InstrumentID with the same
                            // "IF", "IH", "IC" mapping.
                            double price = 0;
                            if (order.InstrumentID.Contains("IF") || order.InstrumentID.Contains("if"))
                            {
                                price = prices[0];
                            }
                            else if (order.InstrumentID.Contains("IH") || order.InstrumentID.Contains("ih"))
                            {
                                price = prices[1];
                            }
                            else if (order.InstrumentID.Contains("IC") || order.InstrumentID.Contains("ic"))
                            {
                                price = prices[2];
                            }
                            if (price > 0.000001)
                            {
                                Operator oper = OperatorManager.Instance.GetOperatorInfo();
                                ReqFunctdfutuL_4_33DTO req = new ReqFunctdfutuL_4_33DTO(oper.CommonDTO);
                                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                                req.order_id = order.OrderId;
                                req.order_date = order.Order_date;
                                // The new price from GetModifyFutuOrderPrice uses the plan's
                                // TracePriceType and TraceDeviation with the order's step price,
                                // rounded to two decimals.
                                req.modi_order_price =Math.Round(GetModifyFutuOrderPrice(quot, proOrder.MonitorType, proOrder.TracePriceType, proOrder.TraceDeviation, order.Step_price),2);
                                // Same bound as DoOrderFutu but with PremiumDiscountMinValue: not
                                // below index plus min for type 1 plans, not above index minus min
                                // otherwise.
                                if (proOrder.MonitorType == 1)
                                {
                                    if (req.modi_order_price < price + proOrder.PremiumDiscountMinValue)
                                    {
                                        req.modi_order_price = price + proOrder.PremiumDiscountMinValue;
                                    }
                                }
                                else
                                {
                                    if (req.modi_order_price > price - proOrder.PremiumDiscountMinValue)
                                    {
                                        req.modi_order_price = price - proOrder.PremiumDiscountMinValue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 获取新的报价
        /// </summary>
        /// <param name="quot"></param>
        /// <returns></returns>
        private double GetModifyFutuOrderPrice(QuotationData quot, int monitorType, int priceType, double priceDeciation, double unitPrice)
        {
            // Price types 1 to 5 start at the aggressive touch, 6 at the last price and 7 to 11 at
            // the passive touch; then TraceDeviation steps are added in the trade direction and
            // limits applied.
            double price = 0;
            switch (priceType)
            {
                // For type 1 plans the aggressive touch is ask 1 and for others bid 1, falling
                // back to last price, then PreSettlementPrice.
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    if (monitorType == 1)
                    {
                        price = quot.futuData.AskPrice1 > 0.000001 ? quot.futuData.AskPrice1 : (quot.futuData.LastPrice > 0.000001 ? quot.futuData.LastPrice : quot.futuData.PreSettlementPrice);
                    }
                    else
                    {
                        price = quot.futuData.BidPrice1 > 0.000001 ? quot.futuData.BidPrice1 : (quot.futuData.LastPrice > 0.000001 ? quot.futuData.LastPrice : quot.futuData.PreSettlementPrice);
                    }
                    break;
                // Type 6 uses the last price, or PreSettlementPrice when the last price is not
                // positive.
                case 6:
                    price = quot.futuData.LastPrice > 0.000001 ? quot.futuData.LastPrice : quot.futuData.PreSettlementPrice;
                    break;
                // The passive side is bid 1 for type 1 plans and ask 1 for others; a price type
                // outside 1 to 11 leaves the base at 0.
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                    if (monitorType == 1)
                    {
                        price = quot.futuData.BidPrice1 > 0.000001 ? quot.futuData.BidPrice1 : (quot.futuData.LastPrice > 0.000001 ? quot.futuData.LastPrice : quot.futuData.PreSettlementPrice);
                    }
                    else
                    {
                        price = quot.futuData.AskPrice1 > 0.000001 ? quot.futuData.AskPrice1 : (quot.futuData.LastPrice > 0.000001 ? quot.futuData.LastPrice : quot.futuData.PreSettlementPrice);
                    }
                    break;
            }
            // Type 1 plans move up by deviation × step and others down: ask 4,000, deviation 2 and
            // step 0.2 give 4,000.4.
            if (monitorType == 1)
            {
                price = price + priceDeciation * unitPrice;
            }
            else
            {
                price = price - priceDeciation * unitPrice;
            }
            // Limits are applied only when positive.
            if (price > quot.futuData.UpperLimitPrice && quot.futuData.UpperLimitPrice > 0.000001)
            {
                price = quot.futuData.UpperLimitPrice;
            }
            if (price < quot.futuData.LowerLimitPrice && quot.futuData.LowerLimitPrice > 0.000001)
            {
                price = quot.futuData.LowerLimitPrice;
            }
            return price;
        }
        private void DoModifySpotOrder(FutuSpotSyncProMonitorModel proOrder, OrderInfoModel order)
        {
            // Re-reads the stock order, and if it is still resting with quantity left, sends a
            // modify with the new price, the order's original quantity and its batch number.
            OrderInfoModel selectOrder = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel().FirstOrDefault(o => o.OrderId == order.OrderId);
            if (selectOrder != null)
            {
                if (selectOrder.OrderStatus == "a" || selectOrder.OrderStatus == "b" || selectOrder.OrderStatus == "1" || selectOrder.OrderStatus == "2" || selectOrder.OrderStatus == "5")
                {
                    if (order.VolumeTotalOriginal - order.VolumeTraded - order.CancelAmount > 0)
                    {
                        QuotationData quot = QuotationDataCenter.Instance.GetLastQuotation(order.StockCodeNo, order.Exchange_no, order.StockCode);
                        if (quot != null)
                        {
                            Operator oper = OperatorManager.Instance.GetOperatorInfo();
                            ReqFunctdsecuL_4_14DTO req = new ReqFunctdsecuL_4_14DTO(oper.CommonDTO);
                            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                            req.order_id = order.OrderId;
                            req.order_date = order.Order_date;
                            // Stock prices round to three decimals, while futures and new spot
                            // orders round to two.
                            req.modi_order_price =Math.Round(GetModifySpotOrderPrice(quot, proOrder.MonitorType, proOrder.TracePriceType, proOrder.TraceDeviation, order.Step_price),3);
                            // The modify keeps VolumeTotalOriginal as its quantity.
                            req.modi_order_qty = order.VolumeTotalOriginal;
                            req.modi_batch_no = order.Batch_no;
                            string strMsg;
                            // No reply handler is passed, so the outcome of the modify is not
                            // examined here.
                            oper.TradeLogic.AsyncSend(req, out strMsg, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like GetSpotPrice but divides each level by digit as it is read, applies the
        /// deviation in price units, and mirrors the levels for plans other than type 1.
        /// </summary>
        private double GetModifySpotOrderPrice(QuotationData quot, int MonitorType, int priceType, double priceDeciation, double unitPrice)
        {
            double price = 0;
            // Quote prices are scaled by PriceUnit, or 1000 when that is 0.
            double digit = quot.stockData.PriceUnit == 0 ? 1000 : quot.stockData.PriceUnit;
            // For type 1 plans, types 1 to 5 map to sell levels 5 to 1, 6 to NewPrice and 7 to 11
            // to buy levels 1 to 5.
            if (MonitorType == 1)
            {
                switch (priceType)
                {
                    case 1:
                        price = quot.stockData.SellPrice5 != 0 ? quot.stockData.SellPrice5/digit : (quot.stockData.SellPrice4 != 0 ? quot.stockData.SellPrice4/digit : (quot.stockData.SellPrice3 != 0 ? quot.stockData.SellPrice3/digit : (quot.stockData.SellPrice2 != 0 ? quot.stockData.SellPrice2/digit : (quot.stockData.SellPrice1 != 0 ? quot.stockData.SellPrice1/digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice/digit : quot.stockData.PrevClose/digit)))));
                        break;
                    case 2:
                        price = quot.stockData.SellPrice4 != 0 ? quot.stockData.SellPrice4/digit : (quot.stockData.SellPrice3 != 0 ? quot.stockData.SellPrice3/digit : (quot.stockData.SellPrice2 != 0 ? quot.stockData.SellPrice2 / digit : (quot.stockData.SellPrice1 != 0 ? quot.stockData.SellPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit))));
                        break;
                    case 3:
                        price = quot.stockData.SellPrice3 != 0 ? quot.stockData.SellPrice3 / digit : (quot.stockData.SellPrice2 != 0 ? quot.stockData.SellPrice2 / digit : (quot.stockData.SellPrice1 != 0 ? quot.stockData.SellPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit)));
                        break;
                    case 4:
                        price = quot.stockData.SellPrice2 != 0 ? quot.stockData.SellPrice2 / digit : (quot.stockData.SellPrice1 != 0 ? quot.stockData.SellPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit));
                        break;
                    case 5:
                        price = quot.stockData.SellPrice1 != 0 ? quot.stockData.SellPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit);
                        break;
                    case 6:
                        price = quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit;
                        break;
                    case 7:
                        price = quot.stockData.BuyPrice1 != 0 ? quot.stockData.BuyPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit);
                        break;
                    case 8:
                        price = quot.stockData.BuyPrice2 != 0 ? quot.stockData.BuyPrice2 / digit : (quot.stockData.BuyPrice1 != 0 ? quot.stockData.BuyPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit));
                        break;
                    case 9:
                        price = quot.stockData.BuyPrice3 != 0 ? quot.stockData.BuyPrice3 / digit : (quot.stockData.BuyPrice2 != 0 ? quot.stockData.BuyPrice2 / digit : (quot.stockData.BuyPrice1 != 0 ? quot.stockData.BuyPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit)));
                        break;
                    case 10:
                        price = quot.stockData.BuyPrice4 != 0 ? quot.stockData.BuyPrice4 / digit : (quot.stockData.BuyPrice3 != 0 ? quot.stockData.BuyPrice3 / digit : (quot.stockData.BuyPrice2 != 0 ? quot.stockData.BuyPrice2 / digit : (quot.stockData.BuyPrice1 != 0 ? quot.stockData.BuyPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit))));
                        break;
                    case 11:
                        price = quot.stockData.BuyPrice5 != 0 ? quot.stockData.BuyPrice5 / digit : (quot.stockData.BuyPrice4 != 0 ? quot.stockData.BuyPrice4 / digit : (quot.stockData.BuyPrice3 != 0 ? quot.stockData.BuyPrice3 / digit : (quot.stockData.BuyPrice2 != 0 ? quot.stockData.BuyPrice2 / digit : (quot.stockData.BuyPrice1 != 0 ? quot.stockData.BuyPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit)))));
                        break;
                }
            }
            else
            {
                // Mirrored for other plans: 11 to 7 map to sell levels 5 to 1 and 5 to 1 to buy
                // levels 1 to 5, so a given type sits the same distance from the buying side.
                switch (priceType)
                {
                    case 11:
                        price = quot.stockData.SellPrice5 != 0 ? quot.stockData.SellPrice5 / digit : (quot.stockData.SellPrice4 != 0 ? quot.stockData.SellPrice4 / digit : (quot.stockData.SellPrice3 != 0 ? quot.stockData.SellPrice3 / digit : (quot.stockData.SellPrice2 != 0 ? quot.stockData.SellPrice2 / digit : (quot.stockData.SellPrice1 != 0 ? quot.stockData.SellPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit)))));
                        break;
                    case 10:
                        price = quot.stockData.SellPrice4 != 0 ? quot.stockData.SellPrice4 / digit : (quot.stockData.SellPrice3 != 0 ? quot.stockData.SellPrice3 / digit : (quot.stockData.SellPrice2 != 0 ? quot.stockData.SellPrice2 / digit : (quot.stockData.SellPrice1 != 0 ? quot.stockData.SellPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit))));
                        break;
                    case 9:
                        price = quot.stockData.SellPrice3 != 0 ? quot.stockData.SellPrice3 / digit : (quot.stockData.SellPrice2 != 0 ? quot.stockData.SellPrice2 / digit : (quot.stockData.SellPrice1 != 0 ? quot.stockData.SellPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit)));
                        break;
                    case 8:
                        price = quot.stockData.SellPrice2 != 0 ? quot.stockData.SellPrice2 / digit : (quot.stockData.SellPrice1 != 0 ? quot.stockData.SellPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit));
                        break;
                    case 7:
                        price = quot.stockData.SellPrice1 != 0 ? quot.stockData.SellPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit);
                        break;
                    case 6:
                        price = quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit;
                        break;
                    case 5:
                        price = quot.stockData.BuyPrice1 != 0 ? quot.stockData.BuyPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit);
                        break;
                    case 4:
                        price = quot.stockData.BuyPrice2 != 0 ? quot.stockData.BuyPrice2 / digit : (quot.stockData.BuyPrice1 != 0 ? quot.stockData.BuyPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit));
                        break;
                    case 3:
                        price = quot.stockData.BuyPrice3 != 0 ? quot.stockData.BuyPrice3 / digit : (quot.stockData.BuyPrice2 != 0 ? quot.stockData.BuyPrice2 / digit : (quot.stockData.BuyPrice1 != 0 ? quot.stockData.BuyPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit)));
                        break;
                    case 2:
                        price = quot.stockData.BuyPrice4 != 0 ? quot.stockData.BuyPrice4 / digit : (quot.stockData.BuyPrice3 != 0 ? quot.stockData.BuyPrice3 / digit : (quot.stockData.BuyPrice2 != 0 ? quot.stockData.BuyPrice2 / digit : (quot.stockData.BuyPrice1 != 0 ? quot.stockData.BuyPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit))));
                        break;
                    case 1:
                        price = quot.stockData.BuyPrice5 != 0 ? quot.stockData.BuyPrice5 / digit : (quot.stockData.BuyPrice4 != 0 ? quot.stockData.BuyPrice4 / digit : (quot.stockData.BuyPrice3 != 0 ? quot.stockData.BuyPrice3 / digit : (quot.stockData.BuyPrice2 != 0 ? quot.stockData.BuyPrice2 / digit : (quot.stockData.BuyPrice1 != 0 ? quot.stockData.BuyPrice1 / digit : (quot.stockData.NewPrice != 0 ? quot.stockData.NewPrice / digit : quot.stockData.PrevClose / digit)))));
                        break;
                }
            }
            // Type 1 plans move up by deviation × step and others down: 12.35, deviation 2 and
            // step 0.01 give 12.37.
            if (MonitorType == 1)
            {
                price = price + priceDeciation * unitPrice;
            }
            else
            {
                price = price - priceDeciation * unitPrice;
            }
            // Limits are divided by digit to compare in price units and apply only when positive.
            if (price > quot.stockData.UpPrice/digit && quot.stockData.UpPrice > 0)
            {
                price = quot.stockData.UpPrice/digit;
            }
            if (price < quot.stockData.DownPrice/digit && quot.stockData.DownPrice > 0)
            {
                price = quot.stockData.DownPrice/digit;
            }
            return price;
        }
        #endregion
        #region "分页请求接受处理"
        /// <summary>
        /// 批量请求-股指期货历史成交
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpack"></param>
        private void Instance_OnReceviedFutuHisDataInfo(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // Appends a page of futures history; a full page with a positive row id resends the
            // same request from the page's largest row id.
            req.OnReceviedCallBack -= Instance_OnReceviedFutuHisDataInfo;
            if (req.IsSuccess == true)
            {
                List<FunctdfutuL_4_102Model> tmpList = TrdFutuTrd.GetFunctdfutuL_4_102Models(req, unpack);
                int Count = tmpList.Count();
                HisFutuOrderInfoList.AddRange(tmpList);
                ulong row_id = 0;
                // An empty page leaves row_id at 0, which ends paging.
                if (tmpList.Count > 0)
                {
                    row_id = tmpList.Select(o => o.row_id).Max();
                }
                // Example: 500 rows against a page size of 500 with max row id 9,812 fetch again
                // from 9,812, while 230 rows end the paging.
                if (Count >= req.ReqCount && row_id > 0)
                {
                    Operator oper = OperatorManager.Instance.GetOperatorInfo();
                    // The same request object is reused, so dates, page size and ReqCount carry
                    // over and only row_id changes.
                    ReqFunctdfutuL_4_102DTO req1 = (ReqFunctdfutuL_4_102DTO)req;
                    req1.row_id = row_id;
                    string lError;
                    oper.TradeLogic.AsyncSend(req1, out lError, Instance_OnReceviedFutuHisDataInfo);
                }
            }
        }
        /// <summary>
        /// 批量请求-股票现货历史成交
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpack"></param>
        private void Instance_OnReceviedSpotHisDataInfo(ReqBaseDTO req, LDFastMessageAdapter unpack)
        {
            // Same paging as the futures history handler, filling HisSpotOrderInfoList.
            req.OnReceviedCallBack -= Instance_OnReceviedSpotHisDataInfo;
            if (req.IsSuccess == true)
            {
                List<FunctdsecuL_4_102Model> tmpList = TrdSecuTrd.GetFunctdsecuL_4_102Models(req, unpack);
                int Count = tmpList.Count();
                HisSpotOrderInfoList.AddRange(tmpList);
                ulong row_id = 0;
                if (tmpList.Count > 0)
                {
                    row_id = tmpList.Select(o => o.row_id).Max();
                }
                // A full page with a positive largest row id requests the next page.
                if (Count >= req.ReqCount && row_id > 0)
                {
                    Operator oper = OperatorManager.Instance.GetOperatorInfo();
                    ReqFunctdsecuL_4_102DTO req1 = (ReqFunctdsecuL_4_102DTO)req;
                    req1.row_id = row_id;
                    string lError;
                    oper.TradeLogic.AsyncSend(req1, out lError, Instance_OnReceviedSpotHisDataInfo);
                }
            }
        }
        #endregion



        #region "按钮事件"
        #region  "表格"
        /// <summary>
        /// Must be called before the column and export commands, since both use the stored grid.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("FutuSpotSyncProMonitorView", gridView);
        }

        /// <summary>
        /// 命令-自定义列
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                // Commands are created on first access and reused afterwards.
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        /// <summary>
        /// 命令-自定义列
        /// </summary>
        private void DoCustomColumn()
        {
            // The column dialog uses the same grid key as InitGridField, so its settings apply to
            // this grid.
            var vm = new GridParamDlgViewModel("FutuSpotSyncProMonitorView", gridView);
            ShowDialog<GridParamDlgView>(vm);
        }

        /// <summary>
        ///     导出Excel
        /// </summary>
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

        /// <summary>
        /// 导出Excel
        /// </summary>
        private void ExportData()
        {
            // Exports the stored grid's current contents.
            var exportHelper = new GridViewExportHelper();
            exportHelper.Export(gridView, this);
        }
        #endregion
        /// <summary>
        /// 双击打开
        /// </summary>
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
        /// 双击打开
        /// </summary>
        private void DoDoubleClick()
        {
            // Publishes the selected plan; nothing is sent when no row is selected.
            if (SelectedFutuSpotSyncProMonitor != null)
            {
                DoubleClickFutuSpotSyncProMonitorEventArg arg = new DoubleClickFutuSpotSyncProMonitorEventArg { SelectedItem = SelectedFutuSpotSyncProMonitor };
                EventAggregator.GetEvent<PubSubEvent<DoubleClickFutuSpotSyncProMonitorEventArg>>().Publish(arg);
            }
        }

        /// <summary>
        /// 单击打开
        /// </summary>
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
        /// 单击打开
        /// </summary>
        private void DoSingleClick()
        {
            // Publishes the selected plan's batch numbers as integers for subscribers of the
            // single-click event.
            if (SelectedFutuSpotSyncProMonitor != null)
            {
                List<int> nowlist = new List<int>();
                // Tokens that do not parse as int, including empty ones, are left out.
                foreach (string batchnotmp in SelectedFutuSpotSyncProMonitor.OrderBatchNoStr.Split(';'))
                {
                    int nowtmp = 0;
                    if (int.TryParse(batchnotmp, out nowtmp))
                    {
                        nowlist.Add(nowtmp);
                    }
                }
                // An empty list is still published when none of the tokens parse.
                SingleClickFutuSpotSyncProMonitorEventArg arg = new SingleClickFutuSpotSyncProMonitorEventArg { OrderBatchNos = nowlist };
                EventAggregator.GetEvent<PubSubEvent<SingleClickFutuSpotSyncProMonitorEventArg>>().Publish(arg);
            }
        }
        /// <summary>
        /// 设置组合
        /// </summary>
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
        ///设置组合
        /// </summary>
        private void DoSetMonitor()
        {
            // After the plan dialog returns, only combinations are reloaded.
            var vm = new FutuSpotSyncProManageDlgViewModel();
            ShowDialog<FutuSpotSyncProManageDlgView>(vm);
            // count 1 makes the combination reply alone start the plan query, since baskets are
            // not reloaded here.
            count = 1;
            GetHedgingCombinationList();
        }
        /// <summary>
        /// 命令.刷新
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                if (_RefreshCommand == null)
                {
                    _RefreshCommand = new DelegateCommand(DoRefresh);
                }
                return _RefreshCommand;
            }
        }

        /// <summary>
        /// 命令.刷新
        /// </summary>
        private void DoRefresh()
        {
            // A full refresh waits for both replies, so count returns to 2 before both are sent.
            count = 2;
            GetHedgingCombinationList();
            GetSpotBasketList();
        }

        #endregion


        #region "实现IQuotaCallBack接口"
        /// <summary>
        /// Stores index prices for exchange 1: "000300" in slot 0, "000016" in slot 1 and "000905"
        /// in slot 2, matching the "IF", "IH" and "IC" lookups.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (obj.Code == "000300" && obj.ExchangeNo==1)
            {
                // NewPrice over PriceUnit, or 1000 when that is 0: 3,990,000 over 1,000 gives
                // 3,990.
                prices[0] = (double)obj.stockData.NewPrice / (double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
            }
            if (obj.Code == "000016" && obj.ExchangeNo == 1)
            {
                prices[1] = (double)obj.stockData.NewPrice / (double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
            }
            if (obj.Code == "000905" && obj.ExchangeNo == 1)
            {
                prices[2] = (double)obj.stockData.NewPrice / (double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
            }
        }
        #endregion

        #region "定时器"
        /// <summary>
        ///     定时器
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // intTimer is static, so the guard is shared across instances; a tick arriving while
            // CalcProject is running on any instance is skipped.
            if (Interlocked.Exchange(ref intTimer, 1) == 0)
            {
                CalcProject();
                // The guard is reset after CalcProject returns normally.
                Interlocked.Exchange(ref intTimer, 0);
            }
        }
        #endregion


        /// <summary>
        /// 刷新期现相关的数据
        /// </summary>
        private void CalcProject()
        {
            // With no plans loaded there is nothing to compute.
            if (FutuSpotSyncProMonitorList.Count == 0)
                return;
            foreach (FutuSpotSyncProMonitorModel model in FutuSpotSyncProMonitorList)
            {
                ContractCodeInfo contractcode = DataToNoMap.Instance.GetContractCodeInfo(model.ContractCodeNo);
                if (contractcode != null)
                { 
                    // Starts from the plan's hedging value; type 2 plans replace it below with a
                    // notional value.
                    double hedgingvalue = model.HedgingValue;
                    HedgingCombinationModel hedgcombo = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == model.HedgingCombination);
                    if (hedgcombo != null)
                    {
                        double FutureShares = 0;
                        QuotationData quot = QuotationDataCenter.Instance.GetLastQuotation(contractcode.Contrc_code_no, contractcode.Exchange_no, contractcode.Contract_code);
                        // Net futures lots use the same account filter and position formula as the
                        // order sizing reply.
                        FutureShares = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo().Where(o => o.AssetAccoNo == hedgcombo.FutuAccount
                                    && o.Product_No == hedgcombo.FutuProduct && o.Exch_group_No == hedgcombo.FutuExchangeGroup && o.Contract_code_no == model.ContractCodeNo && o.Longshort_type == 2).ToList().Sum(o => o.Current_qty+o.Execution_release_qty-o.Pre_execution_capture_qty-o.Cur_execution_capture_qty);

                        // A contract code outside the three families keeps the plan's previous
                        // IndexLastPrice.
                        if (contractcode.Contract_code.Contains("IF") || contractcode.Contract_code.Contains("if"))
                        {
                            model.IndexLastPrice = prices[0];
                        }
                        else if (contractcode.Contract_code.Contains("IH") || contractcode.Contract_code.Contains("ih"))
                        {
                            model.IndexLastPrice = prices[1];
                        }
                        else if (contractcode.Contract_code.Contains("IC") || contractcode.Contract_code.Contains("ic"))
                        {
                            model.IndexLastPrice = prices[2];
                        }
                        // Futures figures update only when the contract quote is available.
                        if (quot != null)
                        {
                            // Market value is lots × last × unit: 5 × 4,000 × 300 = 6,000,000.
                            model.FutuMarketValue = FutureShares * quot.futuData.LastPrice * contractcode.Contract_unit;
                            model.TradeCostRate =model.FutuMarketValue < 0.000001 ? 0 : model.TradeCost / model.FutuMarketValue;
                            // Basis is ask 1 minus index, and its value scales by lots and unit:
                            // 4,010 − 3,990 = 20, × 5 × 300 = 30,000.
                            model.PremiumDiscountPrice = quot.futuData.AskPrice1 - model.IndexLastPrice;
                            model.PremiumDiscountMarketValue = (quot.futuData.AskPrice1 - model.IndexLastPrice) * FutureShares * contractcode.Contract_unit;
                            model.ContractBuyNum = quot.futuData.BidVolume1;
                            model.ContractBuyPrice = quot.futuData.BidPrice1;
                            model.ContractLastPrice = quot.futuData.LastPrice;
                            model.ContractSellNum = quot.futuData.AskVolume1;
                            model.ContractSellPrice = quot.futuData.AskPrice1;
                            // Change is measured against the previous settlement price.
                            model.PriceDiff = quot.futuData.LastPrice - quot.futuData.PreSettlementPrice;
                            model.PriceRange = quot.futuData.Get_CalcGains();
                            // Type 2 hedging converts the value into a notional used for the fill
                            // ratios.
                            if (model.HedgingType == 2)//按市值对冲则折算数量
                            {
                                // Example: 5 × 4,000 × 300 gives a notional of 6,000,000.
                                hedgingvalue = model.HedgingValue * quot.futuData.LastPrice * contractcode.Contract_unit;
                            }
                        }
                        // Spot value is reset on each tick and rebuilt from the current positions
                        // in the basket stocks.
                        model.SpotMarketValue = 0;
                        foreach (FutuSpotBasketStockModel stock in model.SpotBasketStockList)
                        {
                            quot = QuotationDataCenter.Instance.GetLastQuotation(stock.StockCodeNo, stock.ExchangeNo, stock.StockCode);
                            if (quot != null)
                            {
                                // Shares are summed across positions of the combination's spot
                                // account, product and exchange group for this stock.
                                double shares = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().Where(o => o.AssetAccoNo == hedgcombo.SpotAccount
                                    && o.Product_No == hedgcombo.SpotProduct && o.Exch_group_No == hedgcombo.SpotExchangeGroup && o.StockCodeNo == stock.StockCodeNo).ToList().Sum(o => o.Current_qty);
                                // Prices are scaled by PriceUnit, or 1000 when that is 0, as
                                // elsewhere.
                                model.SpotMarketValue += shares * quot.stockData.NewPrice / (quot.stockData.PriceUnit == 0 ? 1000 : quot.stockData.PriceUnit);
                            }
                        }
                        // Open exposure is index notional minus spot value times ratio, with ratio
                        // 0 using the spot value as is: 5,985,000 − 6,500,000 × 0.9 = 135,000.
                        model.CurrentOpen = (model.IndexLastPrice * FutureShares * contractcode.Contract_unit - (model.HedgingRatio == 0 ? model.SpotMarketValue : model.SpotMarketValue * model.HedgingRatio));
                        // Live futures orders count when they match the combination's account and
                        // contract, the direction opposite the plan type, offset equal to the plan
                        // type and a batch in the plan's list.
                        IEnumerable<OrderInfoModel> thisfutureOrders = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel().Where(o =>
                        {
                            if (o.Asset_account_No == hedgcombo.FutuAccount && o.Product_No == hedgcombo.FutuProduct && o.Exch_group_No == hedgcombo.FutuExchangeGroup && o.StockCodeNo == model.ContractCodeNo)
                            {
                                // Type 1 plans look for direction 2 and others direction 1, the
                                // same pairing DoOrderFutu sends.
                                if (o.Direction == (model.MonitorType == 1 ? 2 : 1) && o.CombOffsetFlag == model.MonitorType)
                                {
                                    // Semicolons on both sides make this a whole-token batch
                                    // match, as in the fill handler.
                                    return (";" + model.OrderBatchNoStr + ";").Contains(";" + o.Batch_no + ";");
                                }
                            }
                            return false;
                        });
                        // History orders use the same filters on their own fields, so earlier
                        // days' fills add to today's.
                        IEnumerable<FunctdfutuL_4_102Model> hisfutureOrders = HisFutuOrderInfoList.Where(o =>
                        {
                            if (o.asset_acco_no == hedgcombo.FutuAccount&& o.pd_no == hedgcombo.FutuProduct&& o.exch_group_no == hedgcombo.FutuExchangeGroup&& o.contrc_code_no == model.ContractCodeNo)
                            {
                                if (o.order_dir == (model.MonitorType == 1 ? 2 : 1) && o.contrc_dir == model.MonitorType)
                                {
                                    return (";" + model.OrderBatchNoStr + ";").Contains(";" + o.order_batch_no + ";");
                                }
                            }
                            return false;
                        });
                        // Futures fill ratio over hedgingvalue, 0 when that is 0: 3,000,000 over
                        // 6,000,000 gives 0.5.
                        model.FutuStrikeAmt = thisfutureOrders.Sum(o => o.Execution_amt) + hisfutureOrders.Sum(o => o.strike_amt);
                        // hedgingvalue is quantity or notional depending on the type branch above.
                        model.FutuStrikeRate = hedgingvalue == 0 ? 0 : model.FutuStrikeAmt / hedgingvalue;
                        model.HisFutuStrikeAmt = hisfutureOrders.Sum(o => o.strike_amt);
                        // Spot orders count when the stock is in the plan's basket, their
                        // direction equals the plan type and their batch is in the plan's list.
                        List<OrderInfoModel> SpotUserOrderInfoModel = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel().Where(o => o.Asset_account_No == hedgcombo.SpotAccount && o.Product_No == hedgcombo.SpotProduct && o.Exch_group_No == hedgcombo.SpotExchangeGroup && model.SpotBasketStockList.FirstOrDefault(p => p.StockCodeNo == o.StockCodeNo) != null && o.Direction == model.MonitorType && (";" + model.OrderBatchNoStr + ";").Contains(";" + o.Batch_no + ";")).ToList();
                        List<FunctdsecuL_4_102Model> SpotHisOrderInfoModel = HisSpotOrderInfoList.Where(o => o.asset_acco_no == hedgcombo.SpotAccount && o.pd_no == hedgcombo.SpotProduct && o.exch_group_no == hedgcombo.SpotExchangeGroup && model.SpotBasketStockList.FirstOrDefault(p => p.StockCodeNo == o.stock_code_no) != null && o.order_dir == model.MonitorType && (";" + model.OrderBatchNoStr + ";").Contains(";" + o.order_batch_no + ";")).ToList();
                        // Spot fills combine live execution amounts with history strike amounts.
                        model.SpotStrikeAmt = SpotUserOrderInfoModel.Sum(o => o.Execution_amt) + SpotHisOrderInfoModel.Sum(o=>o.strike_amt);
                        // The spot target is hedgingvalue ÷ ratio: 3,000,000 over 6,000,000 ÷ 0.9
                        // gives 0.45; a value or ratio below 0.000001 gives 0.
                        model.SpotStrikeRate = (hedgingvalue < 0.000001|| model.HedgingRatio<0.000001) ? 0 : model.SpotStrikeAmt / (hedgingvalue / model.HedgingRatio);
                        model.HisSpotStrikeAmt = SpotHisOrderInfoModel.Sum(p => p.strike_amt);
                    }
                }
            }
        }

        /// <summary>
        /// As a static int, intTimer starts at 0 without setup here, so the first tick passes the
        /// guard.
        /// </summary>
        static FutuStockSyncProMonitorViewModel()
        {
        }
    }
}
