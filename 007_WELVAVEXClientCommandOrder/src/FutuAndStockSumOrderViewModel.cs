/*
 * Keeps a grid of hedge order rows, each pairing a futures leg and a spot leg that share one batch
 * number, limited to the commands picked through SelectCommandEventArg. Summary and order events
 * from the futures and stock trading data centers feed UpdateFutuSumOrderInfo and
 * UpdateSpotSumOrderInfo. These update a matching row, or build a new one when the filters pass,
 * then recompute its combined state with GetOrderStatus and drop it through NeedRemove.
 * UpdateSumOrderInfoFromAuto adds rows keyed by command batch number, built from grouped child
 * orders. Touched rows trigger asynchronous queries whose callbacks fill basket and
 * base-difference columns. SpotOrderBatchNos, FutuOrderBatchNos and CommandBatchNos are shared
 * state read by the filters and the cancel logic, so SelectSumCommand or GetBatchNo must set them
 * before a rebuild.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;
using System;
using System.Threading.Tasks;
using WELVAVEX.Client.Util;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Model;

namespace WELVAVEX.Client.CommandOrder
{
    public class FutuAndStockSumOrderViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Backing value for the setting that keeps fully traded rows. When it is false, NeedRemove
        /// drops any row whose combined state is "3". The constructor replaces the start value with
        /// the template loaded from the server, and SaveSetConfig writes it back.
        /// </summary>
        private bool _IsTradDoneCheck = false;
        public bool IsTradDoneCheck
        {
            get
            {
                return _IsTradDoneCheck;
            }
            set
            {
                SetProperty(ref _IsTradDoneCheck, value, "IsTradDoneCheck");
            }
        }

        /// <summary>
        /// Backing value for the setting that keeps fully cancelled rows. When it is false,
        /// NeedRemove drops rows in state "5". Like IsTradDoneCheck, it is loaded from and saved to
        /// the server template under configtype.
        /// </summary>
        private bool _IsTradCancelCheck = false;
        public bool IsTradCancelCheck
        {
            get
            {
                return _IsTradCancelCheck;
            }
            set
            {
                SetProperty(ref _IsTradCancelCheck, value, "IsTradCancelCheck");
            }
        }

        /// <summary>
        /// 期货现货对冲汇总订单列表
        /// </summary>
        private ObservableCollection<FutuAndStockOrderSumModel> _FutuSpotSumOrderList = new ObservableCollection<FutuAndStockOrderSumModel>();
        /// <summary>
        /// The grid's row collection. Each path that inserts a row assigns a freshly sorted
        /// collection to this property, so a reference to the old collection held elsewhere goes
        /// stale after the next insert. For that reason all code here reads it through the property
        /// each time.
        /// </summary>
        public ObservableCollection<FutuAndStockOrderSumModel> FutuSpotSumOrderList
        {
            get
            {
                return _FutuSpotSumOrderList;
            }
            set
            {
                SetProperty(ref _FutuSpotSumOrderList, value, "FutuSpotSumOrderList");
            }
        }

        /// <summary>
        /// Rows the user has selected in the grid. This class only reads the collection, in
        /// SelectionChanged, DoCancel and DoModify; an empty collection makes DoCancel and DoModify
        /// alert and stop.
        /// </summary>
        private ObservableCollection<FutuAndStockOrderSumModel> _SelectedFutuSpotSumOrders = new ObservableCollection<FutuAndStockOrderSumModel>();
        public ObservableCollection<FutuAndStockOrderSumModel> SelectedFutuSpotSumOrders
        {
            get
            {
                return _SelectedFutuSpotSumOrders;
            }
            set
            {
                SetProperty(ref _SelectedFutuSpotSumOrders, value, "SelectedFutuSpotSumOrders");
            }
        }
        /// <summary>
        /// Settings template for this grid, loaded in the constructor and written back by
        /// SaveSetConfig. configtype is the key used for both the load and the save, so changing it
        /// moves the stored settings.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        private ConfigType configtype = ConfigType.Pkzdh_GRID_Check;
        /// <summary>
        /// Order batch numbers of the spot child orders under the selected commands.
        /// FilterSpotOrderInfo admits only these, and SetNewStockFindAll groups only these. The
        /// list is empty until SelectSumCommand or GetBatchNo fills it.
        /// </summary>
        private List<int> SpotOrderBatchNos = new List<int>();
        /// <summary>
        /// Futures counterpart of SpotOrderBatchNos, read by FilterFutuOrderInfo and
        /// SetNewFutuFindAll.
        /// </summary>
        private List<int> FutuOrderBatchNos = new List<int>();
        /// <summary>
        /// Command batch numbers chosen by the user, replaced as a whole in SelectSumCommand. The
        /// order-update handlers use it to decide whether to refresh, UpdateSumOrderInfoFromAuto
        /// queries once per entry, and DoCancel uses it to tell command-level rows from batch-level
        /// rows.
        /// </summary>
        private List<int> CommandBatchNos = new List<int>();

        /// <summary>
        /// Scratch lists rebuilt on every UpdateSumOrderInfoFromAuto run. They hold per-command
        /// sums of child orders, built by SetNewStockFindAll and SetNewFutuFindAll, and are cleared
        /// before each rebuild so old commands do not linger.
        /// </summary>
        private List<StockOrderSumInfoModel> newStockFindAll = new List<StockOrderSumInfoModel>(); 
        private List<FutuOrderSumInfoModel> newFutuFindAll = new List<FutuOrderSumInfoModel>();

        /// <summary>
        /// Grid control handed in through SetRadGridView. It stays null until that call, and
        /// GetAllSumOrderList, DoCustomColumn and ExportData all pass it on.
        /// </summary>
        private RadGridView gridView;

        /// <summary>
        /// Order status codes that IsOwnOpenOrder treats as closed. An order in any of these
        /// statuses is left out of both the cancel lists and the cancel-and-replace lists.
        /// </summary>
        private static readonly string[] UnCancelableStatus = { "3", "4", "6", "7", "8", "9", "a" };

        /// <summary>
        /// Loads the saved checkbox settings first, so the NeedRemove rules are in place before any
        /// data event arrives, and then attaches every handler. UnInit undoes each subscription
        /// made here.
        /// </summary>
        public FutuAndStockSumOrderViewModel()
        {
            st = SetupTemplateHelper.LoadFromServer(configtype);

            this.IsTradDoneCheck = st.IsTraded;
            this.IsTradCancelCheck = st.IsCancel;

            // A stop-work broadcast saves the checkbox settings even if UnInit never runs.
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);

            // Futures summary records arrive both as a batch and one at a time. Both paths end in
            // UpdateFutuSumOrderInfo, while stock summaries go to UpdateSpotSumOrderInfo.
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuOrderSumInfoRecevied += Instance_OnFutuOrderSumInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuOrderSumInfoUpdate += Instance_OnFutuOrderSumInfoUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockSumOrderInfoModelUpdate += Instance_OnSpotOrderSumInfoRecevied;

            // Raw order changes from either market refresh the grid, but only when they touch a
            // selected command; see the two *InfosUpdated handlers.
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoModelsUpdated += Instance_OnFutuOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoModelsUpdated += Instance_OnSpotOrderInfosUpdated;

            // Selecting commands elsewhere in the client sets CommandBatchNos and rebuilds the
            // grid.
            this.EventAggregator.GetEvent<PubSubEvent<SelectCommandEventArg>>().Subscribe(SelectSumCommand);
        }

        /// <summary>
        /// Saves the settings before detaching, then removes the same five data-center handlers and
        /// the two aggregator subscriptions added in the constructor, so this view model stops
        /// receiving updates once it is closed.
        /// </summary>
        public override void UnInit()
        {
            SaveSetConfig();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuOrderSumInfoRecevied -= Instance_OnFutuOrderSumInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuOrderSumInfoUpdate -= Instance_OnFutuOrderSumInfoUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockSumOrderInfoModelUpdate -= Instance_OnSpotOrderSumInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnOrderInfoModelsUpdated -= Instance_OnFutuOrderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoModelsUpdated -= Instance_OnSpotOrderInfosUpdated;

            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            this.EventAggregator.GetEvent<PubSubEvent<SelectCommandEventArg>>().Unsubscribe(SelectSumCommand);

            base.UnInit();
        }
        /// <summary>
        /// Copies the two checkbox values into the template and stores it on the server under
        /// configtype. It is called from UnInit and from ForceToSave.
        /// </summary>
        public void SaveSetConfig()
        {
            st.IsTraded = IsTradDoneCheck;
            st.IsCancel = IsTradCancelCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        /// <summary>
        /// Handles a new command selection. It takes the command numbers from the event, maps them
        /// to the child order batch numbers in each market, clears every row, and rebuilds from the
        /// data centers. The batch lists must be filled before GetAllSumOrderList, because both
        /// filters reject any batch not in them.
        /// </summary>
        private void SelectSumCommand(SelectCommandEventArg obj)
        {
            SpotOrderBatchNos.Clear();
            FutuOrderBatchNos.Clear();
            CommandBatchNos = obj.CommandBatchNos;

            // Distinct collapses several child orders that share one batch number. For example,
            // orders with batch 12, 12 and 15 under a selected command give [12, 15].
            List<int> SpotCommandBatchNos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos().Where(o => CommandBatchNos.Contains(o.Command_Batch_no)).Select(p => p.Batch_no).Distinct().ToList();
            List<int> FutuCommandBatchNos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos().Where(o => CommandBatchNos.Contains(o.Command_Batch_no)).Select(p => p.Batch_no).Distinct().ToList();
            SpotOrderBatchNos.AddRange(SpotCommandBatchNos);
            FutuOrderBatchNos.AddRange(FutuCommandBatchNos);

            // The clear runs on the dispatcher before the rebuild, so rows from the earlier
            // selection do not survive into the new one.
            Dispatcher.Invoke(() =>
            {
                FutuSpotSumOrderList.Clear();
            });
            GetAllSumOrderList();
        }

        /// <summary>
        /// Recomputes both batch lists from the current CommandBatchNos without changing the
        /// selection. With no command selected yet, both lists end up empty, and the filters then
        /// admit nothing.
        /// </summary>
        private void GetBatchNo()
        {
            SpotOrderBatchNos.Clear();
            FutuOrderBatchNos.Clear();
            List<int> SpotCommandBatchNos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos().Where(o => CommandBatchNos.Contains(o.Command_Batch_no)).Select(p => p.Batch_no).Distinct().ToList();
            List<int> FutuCommandBatchNos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfos().Where(o => CommandBatchNos.Contains(o.Command_Batch_no)).Select(p => p.Batch_no).Distinct().ToList();
            SpotOrderBatchNos.AddRange(SpotCommandBatchNos);
            FutuOrderBatchNos.AddRange(FutuCommandBatchNos);
        }

        /// <summary>
        /// Full rebuild inside myDispatachInvoke. It replays every futures summary, then every
        /// stock summary, through the per-leg update methods, then adds command-level rows, and
        /// finally refreshes the grid aggregates. Existing rows are updated rather than duplicated,
        /// because each update method looks the row up by batch number first.
        /// </summary>
        private void GetAllSumOrderList()
        {
            myDispatachInvoke(() =>
            {
                List<FutuOrderSumInfoModel> tempfutulist = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuOrderSumInfo();
                List<StockOrderSumInfoModel> tempspotlist = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderSumInfo();
                foreach (FutuOrderSumInfoModel obj in tempfutulist)
                {
                    UpdateFutuSumOrderInfo(obj);
                }
                foreach (StockOrderSumInfoModel obj in tempspotlist)
                {
                    UpdateSpotSumOrderInfo(obj);
                }
                UpdateSumOrderInfoFromAuto();
                UpdateCalculateAggregates(gridView);
            });
        }
       
        /// <summary>
        /// Refreshes only when at least one changed order belongs to a selected command. The batch
        /// lists are recomputed before the rebuild.
        /// </summary>
        private void Instance_OnFutuOrderInfosUpdated(List<OrderInfoModel> obj)
        {
            bool update = false;
            foreach (OrderInfoModel f in obj)
            {
                if (CommandBatchNos.Contains(f.Command_batch_no))
                {
                    update = true;
                    break;
                }
            }
            if (update)
            {
                // Recomputing first lets a child order newly placed under a selected command,
                // whose batch number is not yet in the lists, pass the filters during the rebuild.
                GetBatchNo();
                GetAllSumOrderList();
            }
        }
        /// <summary>
        /// Recomputes the batch lists before rebuilding. It is not
        /// subscribed in the constructor.
        /// </summary>
        private void Instance_OnSpotOrderInfoRecevied(OrderInfoModel obj)
        {
            if (CommandBatchNos.Contains(obj.Command_batch_no))
            {
                GetBatchNo();
                GetAllSumOrderList();
            }
        }
        /// <summary>
        /// Stock-market twin of Instance_OnFutuOrderInfosUpdated. It stops at the first changed
        /// order whose command is selected, recomputes the batch lists and rebuilds the grid once,
        /// however many orders matched.
        /// </summary>
        private void Instance_OnSpotOrderInfosUpdated(List<OrderInfoModel> obj)
        {
            bool update = false;
            foreach (OrderInfoModel f in obj)
            {
                if (CommandBatchNos.Contains(f.Command_batch_no))
                {
                    update = true;
                    break;
                }
            }
            if (update)
            {
                GetBatchNo();
                GetAllSumOrderList();
            }
        }

        /// <summary>
        /// Applies a batch of futures summary records through myDispatachInvoke, one
        /// UpdateFutuSumOrderInfo call per record.
        /// </summary>
        private void Instance_OnFutuOrderSumInfoRecevied(List<FutuOrderSumInfoModel> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (FutuOrderSumInfoModel o in obj)
                {
                    UpdateFutuSumOrderInfo(o);
                }
            });
        }

        /// <summary>
        /// Single-record form of the futures summary update.
        /// </summary>
        private void Instance_OnFutuOrderSumInfoUpdate(FutuOrderSumInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateFutuSumOrderInfo(obj);
            });
        }

        /// <summary>
        /// Merges one futures summary into the grid. If a row with the same batch number exists,
        /// its futures fields and the combined totals are overwritten. Otherwise a new row is built
        /// only when FilterFutuOrderInfo passes, with the spot leg taken from the stock data
        /// center. Both branches recompute the state, apply NeedRemove and send a basket query for
        /// the batch. Exceptions are logged, not rethrown.
        /// </summary>
        private void UpdateFutuSumOrderInfo(FutuOrderSumInfoModel obj)
        {
            try
            {
                // The lookup uses the batch number alone, so a row first created from a spot
                // summary gets its futures leg filled in here.
                FutuAndStockOrderSumModel orderSumInfo = FutuSpotSumOrderList.FirstOrDefault(p => p.OrderBatchNo == obj.order_batch_no);
                if (orderSumInfo != null)
                {
                    //更新
                    Dispatcher.Invoke(() =>
                    {
                        orderSumInfo.ContractCode = obj.contrc_code;
                        orderSumInfo.FutuDirection = obj.order_dir;
                        orderSumInfo.ContractNum = obj.order_qty;
                        orderSumInfo.FutuCancelQty = obj.wtdraw_qty;
                        orderSumInfo.FutuStrikeQty = obj.strike_qty;
                        orderSumInfo.FutuWasteQty = obj.waste_qty;
                        orderSumInfo.FutuDealMarketValue = obj.strike_amt;
                        // A zero traded quantity short-circuits to 0 and is never divided.
                        // Otherwise the cast gives a fraction, for example 3 traded of 4 ordered
                        // gives 0.75.
                        orderSumInfo.FutuDealRatio = obj.strike_qty == 0 ? 0 : (double)obj.strike_qty / (double)obj.order_qty;
                        orderSumInfo.FutuAccount = obj.asset_acco_no;
                        orderSumInfo.FutuProduct = obj.pd_no;
                        orderSumInfo.FutuExchangeGroup = obj.exch_group_no;
                        orderSumInfo.FutuProductName = obj.Product_Name;
                        orderSumInfo.FutuExchangeGroupName = obj.Exch_group_name;
                        orderSumInfo.FutuAccountName = obj.Asset_account_name;
                        orderSumInfo.OpenClose = obj.contrc_dir;
                        // The combined totals add the futures quantity to the spot quantity
                        // already stored on the row. For example, 10 contracts plus 1000 shares
                        // gives OrderNum 1010.
                        orderSumInfo.OrderNum = obj.order_qty + orderSumInfo.SpotOrderQty;
                        orderSumInfo.DealVolume = obj.strike_qty + orderSumInfo.SpotStrikeQty;
                        orderSumInfo.Cancel_qty = obj.wtdraw_qty + orderSumInfo.SpotCancelQty;
                        orderSumInfo.HedgeType = obj.hedge_type.ToString();
                        // The state is taken from the combined totals of both legs, so one leg
                        // fully traded while the other is still open reads as partly traded, not
                        // as done.
                        orderSumInfo.OrderState = GetOrderStatus((orderSumInfo.ContractNum + orderSumInfo.SpotOrderQty), (orderSumInfo.FutuWasteQty + orderSumInfo.SpotWasteQty),
                        (orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty), (orderSumInfo.FutuStrikeQty + orderSumInfo.SpotStrikeQty));
                    });
                    // Removal happens after the update. The basket query below is still sent, and
                    // its callback looks the row up again and finds nothing if the row is gone.
                    if (NeedRemove(orderSumInfo.OrderState))
                    {
                        Dispatcher.Invoke(() =>
                        {
                            FutuSpotSumOrderList.Remove(orderSumInfo);
                        });
                    }
                    //以下进行订单是否是批量的判定
                    Operator OptInfo = OperatorManager.Instance.GetOperatorInfo();
                    // Queries basket and base-difference data for this order batch under the
                    // HedgeMarketMank command type. req_OnSpotSumReceviedCallBack applies the
                    // first returned record to the row with that batch number.
                    ReqFuncpubL_17_126DTO funcSpotsum = new ReqFuncpubL_17_126DTO(OptInfo.CommonDTO);
                    funcSpotsum.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(funcSpotsum.CommonDTO.func_code);
                    funcSpotsum.record_batch_no = obj.order_batch_no;
                    funcSpotsum.comm_trd_type = (int)CommandType.HedgeMarketMank;
                    funcSpotsum.row_count = -1;

                    string singleSpot;

                    if (OptInfo.TradeLogic.AsyncSend(funcSpotsum, out singleSpot, req_OnSpotSumReceviedCallBack, 5000))
                    { }
                }
                else
                {
                    // New rows appear only for futures summaries that pass the operation-kind,
                    // operator and selected-batch checks.
                    if (FilterFutuOrderInfo(obj))
                    {
                        StockOrderSumInfoModel stockOrderSumInfo = null;

                        // The spot leg is the stock summary with the same batch number and
                        // operation kind "38". When none exists, the spot fields fall back to 0,
                        // empty strings and direction -1, and -1 is the marker the callbacks test
                        // for a missing leg.
                        stockOrderSumInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderSumInfo().FirstOrDefault(o => o.Batch_no == obj.order_batch_no && o.Oper_kind == "38");

                        orderSumInfo = new FutuAndStockOrderSumModel()
                        {
                            OrderBatchNo = obj.order_batch_no,
                            FutuDirection = obj.order_dir,
                            //产品代码
                            ContractCode = obj.contrc_code,
                            //下单合约数量
                            ContractNum = obj.order_qty,
                            //期货撤单合约数量
                            FutuCancelQty = obj.wtdraw_qty,

                            FutuStrikeQty = obj.strike_qty,
                            //期货废单合约数量
                            FutuWasteQty = obj.waste_qty,
                            //成交市值
                            FutuDealMarketValue = obj.strike_amt,
                            //成交比例
                            FutuDealRatio = obj.strike_qty==0?0:obj.strike_qty / obj.order_qty,
                            //期货现货账户
                            FutuAccount = obj.asset_acco_no,
                            //期货现货产品
                            FutuProduct = obj.pd_no,
                            //期货现货交易组
                            FutuExchangeGroup = obj.exch_group_no,
                            //期货现货产品名称
                            FutuProductName = obj.Product_Name,
                            //期货现货交易组名称
                            FutuExchangeGroupName = obj.Exch_group_name,
                            //期货现货账户名
                            FutuAccountName = obj.Asset_account_name,
                            //套保类型
                            HedgeType = obj.hedge_type == 0 ? "" : obj.hedge_type.ToString(),
                            //操作类型
                            OpenClose = obj.contrc_dir,

                            SpotDealMarketValue = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Execution_amt,
                            SpotDealRatio = stockOrderSumInfo == null || stockOrderSumInfo.Execution_qty == 0 ? 0 : (double)stockOrderSumInfo.Execution_qty / (double)stockOrderSumInfo.Order_qty,
                            SpotAccount = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.asset_acco_no,
                            SpotProduct = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Product_No,
                            SpotExchangeGroup = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Exch_group_No,
                            SpotAccountName = stockOrderSumInfo == null ? "" : DataToNoMap.Instance.GetAssetAccountByNo(stockOrderSumInfo.asset_acco_no) == null ? "" : DataToNoMap.Instance.GetAssetAccountByNo(stockOrderSumInfo.asset_acco_no).asset_acco_name,
                            SpotProductName = stockOrderSumInfo == null ? "" : DataToNoMap.Instance.GetProductInfoByNo(stockOrderSumInfo.Product_No) == null ? "" : DataToNoMap.Instance.GetProductInfoByNo(stockOrderSumInfo.Product_No).pd_name,
                            SpotExchangeGroupName = stockOrderSumInfo == null ? "" : DataToNoMap.Instance.GetExchGroupByNo(stockOrderSumInfo.Exch_group_No) == null ? "" : DataToNoMap.Instance.GetExchGroupByNo(stockOrderSumInfo.Exch_group_No).exch_group_name,
                            SpotDirection = stockOrderSumInfo == null ? -1 : stockOrderSumInfo.Order_dir,
                            SpotOrderQty = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Order_qty,
                            SpotCancelQty = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Cancel_qty,
                            SpotStrikeQty = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Execution_qty,
                            SpotWasteQty = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Waste_qty,
                            OrderNum = obj.order_qty + (stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Order_qty),
                            DealVolume = obj.strike_qty + (stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Execution_qty),
                            Cancel_qty = obj.wtdraw_qty + (stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Cancel_qty),
                            OperKind = obj.order_oper_way
                        };
                        // The state is computed before insertion, so a row that NeedRemove would
                        // drop is never shown and no query is sent for it.
                        orderSumInfo.OrderState = GetOrderStatus((orderSumInfo.ContractNum + orderSumInfo.SpotOrderQty), (orderSumInfo.FutuWasteQty + orderSumInfo.SpotWasteQty),
                            (orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty), (orderSumInfo.FutuStrikeQty + orderSumInfo.SpotStrikeQty));
                        if (NeedRemove(orderSumInfo.OrderState))
                        {
                            return;
                        }
                        Dispatcher.Invoke(() =>
                        {
                            // The row is inserted and then the whole list is rebuilt in descending
                            // OrderBatchNo order and assigned back. The final position comes from
                            // the sort, so newer batch numbers appear at the top whatever order
                            // the records arrive in.
                            FutuSpotSumOrderList.Insert(0, orderSumInfo);
                            FutuSpotSumOrderList = new ObservableCollection<FutuAndStockOrderSumModel>(FutuSpotSumOrderList.OrderByDescending(o => o.OrderBatchNo).ToList());
                        });
                        //以下进行订单是否是批量的判定
                        Operator OptInfo = OperatorManager.Instance.GetOperatorInfo();
                        ReqFuncpubL_17_126DTO funcSpotsum = new ReqFuncpubL_17_126DTO(OptInfo.CommonDTO);
                        funcSpotsum.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(funcSpotsum.CommonDTO.func_code);
                        funcSpotsum.record_batch_no = obj.order_batch_no;
                        funcSpotsum.comm_trd_type = (int)CommandType.HedgeMarketMank;
                        funcSpotsum.row_count = -1;

                        string singleSpot;
                        // Same basket query as in the update branch, sent for the newly added row.
                        OptInfo.TradeLogic.AsyncSend(funcSpotsum, out singleSpot, req_OnSpotSumReceviedCallBack, 5000);
                    }
                }
            }
            catch (Exception e1)
            {
                LogHelper.Logger.Error("期货对冲交易汇总订单报错：" + e1.Message);
            }
        }

        /// <summary>
        /// Admission rule for new futures-led rows. A non-blank operation way must equal "38",
        /// while a blank one passes. When ConfigCenter.IsShowOrther is false, the order must belong
        /// to the current operator or to operator number 99990001. Finally, the batch must be among
        /// the selected futures batches.
        /// </summary>
        private bool FilterFutuOrderInfo(FutuOrderSumInfoModel orderInfo)
        {
            if (!string.IsNullOrWhiteSpace(orderInfo.order_oper_way))
            {
                if (orderInfo.order_oper_way != "38")
                {
                    return false;
                }
            }
            if (!ConfigCenter.Instance.IsShowOrther)
            {
                //二级 机构编号与当前登录用户编号不等且机构编号不是系统挂卖大账号   
                if (orderInfo.opor_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no &&
                    99990001 != orderInfo.opor_no)
                {
                    return false;
                }
            }

            // This check ties the grid to the current command selection. Before any selection
            // FutuOrderBatchNos is empty, so every new futures row is rejected here.
            if (!FutuOrderBatchNos.Contains(orderInfo.order_batch_no))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies stock summary records on the dispatcher, one UpdateSpotSumOrderInfo call per
        /// record.
        /// </summary>
        private void Instance_OnSpotOrderSumInfoRecevied(List<StockOrderSumInfoModel> obj)
        {
            Dispatcher.Invoke(() =>
            {
                foreach (StockOrderSumInfoModel o in obj)
                {
                    UpdateSpotSumOrderInfo(o);
                }
            });
        }

        /// <summary>
        /// Spot-side mirror of UpdateFutuSumOrderInfo. It overwrites the spot fields of a row with
        /// the same batch number, or builds a new row when FilterSpotOrderInfo passes. Account,
        /// product and group names come from DataToNoMap, and an empty string is used when a lookup
        /// returns null. The state is recomputed, NeedRemove applied and a basket query sent, and
        /// exceptions are logged.
        /// </summary>
        private void UpdateSpotSumOrderInfo(StockOrderSumInfoModel obj)
        {
            try
            {
                FutuAndStockOrderSumModel orderSumInfo = (FutuAndStockOrderSumModel)FutuSpotSumOrderList.FirstOrDefault(p => p.OrderBatchNo == obj.Batch_no);
                if (orderSumInfo != null)
                {
                    //更新
                    Dispatcher.Invoke(() =>
                    {
                        orderSumInfo.SpotDealMarketValue = obj.Execution_amt;
                        orderSumInfo.SpotDealRatio = (double)obj.Execution_qty / (double)obj.Order_qty;
                        orderSumInfo.SpotAccount = obj.asset_acco_no;
                        orderSumInfo.SpotProduct = obj.Product_No;
                        orderSumInfo.SpotExchangeGroup = obj.Exch_group_No;
                        orderSumInfo.SpotAccountName = DataToNoMap.Instance.GetAssetAccountByNo(obj.asset_acco_no) == null ? "" : DataToNoMap.Instance.GetAssetAccountByNo(obj.asset_acco_no).asset_acco_name;
                        orderSumInfo.SpotProductName = DataToNoMap.Instance.GetProductInfoByNo(obj.Product_No) == null ? "" : DataToNoMap.Instance.GetProductInfoByNo(obj.Product_No).pd_name;
                        orderSumInfo.SpotExchangeGroupName = DataToNoMap.Instance.GetExchGroupByNo(obj.Exch_group_No) == null ? "" : DataToNoMap.Instance.GetExchGroupByNo(obj.Exch_group_No).exch_group_name;
                        orderSumInfo.SpotDirection = obj.Order_dir;
                        orderSumInfo.SpotOrderQty = obj.Order_qty;
                        orderSumInfo.SpotCancelQty = obj.Cancel_qty;
                        orderSumInfo.SpotStrikeQty = obj.Execution_qty;
                        orderSumInfo.SpotWasteQty = obj.Waste_qty;
                        // The combined totals add the new spot quantities to the futures
                        // quantities already on the row, keeping OrderNum, DealVolume and
                        // Cancel_qty consistent with the futures-side update.
                        orderSumInfo.OrderNum = obj.Order_qty + orderSumInfo.ContractNum;
                        orderSumInfo.DealVolume = obj.Execution_qty + orderSumInfo.FutuStrikeQty;
                        orderSumInfo.Cancel_qty = obj.Cancel_qty + orderSumInfo.FutuCancelQty;
                        orderSumInfo.OrderState = GetOrderStatus((orderSumInfo.ContractNum + orderSumInfo.SpotOrderQty), (orderSumInfo.FutuWasteQty + orderSumInfo.SpotWasteQty),
                        (orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty), (orderSumInfo.FutuStrikeQty + orderSumInfo.SpotStrikeQty));
                    });
                    if (NeedRemove(orderSumInfo.OrderState))
                    {
                        Dispatcher.Invoke(() =>
                        {
                            FutuSpotSumOrderList.Remove(orderSumInfo);
                        });
                    }

                    //以下进行订单是否是批量的判定
                    Operator OptInfo = OperatorManager.Instance.GetOperatorInfo();
                    ReqFuncpubL_17_126DTO funcSpotsum = new ReqFuncpubL_17_126DTO(OptInfo.CommonDTO);
                    funcSpotsum.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(funcSpotsum.CommonDTO.func_code);
                    funcSpotsum.record_batch_no = obj.Batch_no;
                    funcSpotsum.comm_trd_type = (int)CommandType.HedgeMarketMank;
                    funcSpotsum.row_count = -1;

                    string singleSpot;
                    if (OptInfo.TradeLogic.AsyncSend(funcSpotsum, out singleSpot, req_OnSpotSumReceviedCallBack, 5000))
                    { }
                }
                else
                {
                    // New spot-led rows require the same "38" operation kind, operator and
                    // selected-batch checks as the futures side, applied to the stock summary.
                    if (FilterSpotOrderInfo(obj))
                    {
                        // The futures leg is the futures summary with the same batch number and
                        // operation way "38". When absent, FutuDirection is -1 and the futures
                        // quantities are 0, so the state depends on the spot leg alone.
                        FutuOrderSumInfoModel futuorder = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuOrderSumInfo().FirstOrDefault(o => o.order_batch_no == obj.Batch_no && o.order_oper_way == "38");

                        orderSumInfo = new FutuAndStockOrderSumModel()
                        {
                            OrderBatchNo = obj.Batch_no,
                            ContractCode = futuorder == null ? "" : futuorder.contrc_code,
                            FutuDirection = futuorder == null ? -1 : futuorder.order_dir,
                            ContractNum = futuorder == null ? 0 : futuorder.order_qty,
                            FutuCancelQty = futuorder == null ? 0 : futuorder.wtdraw_qty,
                            FutuStrikeQty = futuorder == null ? 0 : futuorder.strike_qty,
                            FutuWasteQty = futuorder == null ? 0 : futuorder.waste_qty,
                            FutuDealMarketValue = futuorder == null ? 0 : futuorder.strike_amt,
                            FutuDealRatio = futuorder == null ? 0 : futuorder.strike_qty / futuorder.order_qty,
                            FutuAccount = futuorder == null ? 0 : futuorder.asset_acco_no,
                            FutuProduct = futuorder == null ? 0 : futuorder.pd_no,
                            FutuExchangeGroup = futuorder == null ? 0 : futuorder.exch_group_no,
                            FutuProductName = futuorder == null ? "" : futuorder.Product_Name,
                            FutuExchangeGroupName = futuorder == null ? "" : futuorder.Exch_group_name,
                            FutuAccountName = futuorder == null ? "" : futuorder.Asset_account_name,
                            HedgeType = futuorder == null ? "" : futuorder.hedge_type.ToString(),
                            OpenClose = futuorder == null ? 0 : futuorder.contrc_dir,
                            SpotDealMarketValue = obj.Execution_amt,
                            SpotDealRatio = (double)obj.Execution_qty / (double)obj.Order_qty,
                            SpotAccount = obj.asset_acco_no,
                            SpotProduct = obj.Product_No,
                            SpotExchangeGroup = obj.Exch_group_No,
                            SpotAccountName = DataToNoMap.Instance.GetAssetAccountByNo(obj.asset_acco_no) == null ? "" : DataToNoMap.Instance.GetAssetAccountByNo(obj.asset_acco_no).asset_acco_name,
                            SpotProductName = DataToNoMap.Instance.GetProductInfoByNo(obj.Product_No) == null ? "" : DataToNoMap.Instance.GetProductInfoByNo(obj.Product_No).pd_name,
                            SpotExchangeGroupName = DataToNoMap.Instance.GetExchGroupByNo(obj.Exch_group_No) == null ? "" : DataToNoMap.Instance.GetExchGroupByNo(obj.Exch_group_No).exch_group_name,
                            SpotDirection = obj.Order_dir,
                            SpotOrderQty = obj.Order_qty,
                            SpotCancelQty = obj.Cancel_qty,
                            SpotStrikeQty = obj.Execution_qty,
                            SpotWasteQty = obj.Waste_qty,
                            OrderNum = obj.Order_qty + (futuorder == null ? 0 : futuorder.order_qty),
                            DealVolume = obj.Execution_qty + (futuorder == null ? 0 : futuorder.strike_qty),
                            Cancel_qty = obj.Cancel_qty + (futuorder == null ? 0 : futuorder.wtdraw_qty),
                            OperKind = obj.Oper_kind
                        };
                        orderSumInfo.OrderState = GetOrderStatus((orderSumInfo.ContractNum + orderSumInfo.SpotOrderQty), (orderSumInfo.FutuWasteQty + orderSumInfo.SpotWasteQty),
                        (orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty), (orderSumInfo.FutuStrikeQty + orderSumInfo.SpotStrikeQty));
                        // A new row already in a state that NeedRemove drops is neither inserted
                        // nor queried.
                        if (NeedRemove(orderSumInfo.OrderState))
                        {
                            return;
                        }
                        Dispatcher.Invoke(() =>
                        {
                            FutuSpotSumOrderList.Insert(0, orderSumInfo);
                            FutuSpotSumOrderList = new ObservableCollection<FutuAndStockOrderSumModel>(FutuSpotSumOrderList.OrderByDescending(o => o.OrderBatchNo).ToList());
                        });
                        //以下进行订单是否是批量的判定
                        Operator OptInfo = OperatorManager.Instance.GetOperatorInfo();
                        ReqFuncpubL_17_126DTO funcSpotsum = new ReqFuncpubL_17_126DTO(OptInfo.CommonDTO);
                        funcSpotsum.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(funcSpotsum.CommonDTO.func_code);
                        funcSpotsum.record_batch_no = obj.Batch_no;
                        funcSpotsum.comm_trd_type = (int)CommandType.HedgeMarketMank;
                        funcSpotsum.row_count = -1;

                        string singleSpot;
                        OptInfo.TradeLogic.AsyncSend(funcSpotsum, out singleSpot, req_OnSpotSumReceviedCallBack, 5000);
                    }
                }
            }
            catch (Exception e1)
            {
                LogHelper.Logger.Error("期货对冲交易汇总订单报错：" + e1.Message);
            }
        }

        /// <summary>
        /// Decides whether a row in the given state is hidden. State "5" is hidden unless the
        /// cancel checkbox is on, and state "3" unless the traded checkbox is on; every other state
        /// is kept. Changing a checkbox affects later updates only, because rows already removed
        /// come back only on a rebuild.
        /// </summary>
        private bool NeedRemove(string status)
        {
            if (!IsTradCancelCheck && status == "5") return true;
            if (!IsTradDoneCheck && status == "3") return true;
            return false;
        }

        /// <summary>
        /// Derives a combined state from totals, checked in this order: waste, then cancel, then
        /// traded. Example with 110 ordered: 10 waste gives "6" even if the rest traded; 0 waste
        /// and 110 cancelled gives "5"; 50 traded gives "2"; 110 traded gives "3". With 0 ordered
        /// and nothing else, the cancel test 0 == 0 matches first and "5" is returned.
        /// </summary>
        private string GetOrderStatus(double orderqty, double wasteqty, double cancelqty, double strikeqty)
        {
            if (wasteqty > 0 && orderqty == wasteqty) return "7";
            if (orderqty > wasteqty && wasteqty > 0) return "6";
            if (orderqty == cancelqty) return "5";
            if (orderqty > cancelqty && cancelqty > 0) return "4";
            if (orderqty == strikeqty) return "3";
            if (orderqty > strikeqty && strikeqty > 0) return "2";
            return "1";
        }

        /// <summary>
        /// Builds command-level spot sums. It takes stock orders of operation kind "40" whose batch
        /// is in SpotOrderBatchNos, groups them by command batch number, and adds one summary per
        /// command. The descriptive fields are read after Copy with the group's first order, and
        /// the four quantities are then overwritten with sums over the whole group.
        /// </summary>
        private void SetNewStockFindAll()
        {
            newStockFindAll.Clear();
            foreach (var a in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel().Where(o => SpotOrderBatchNos.Contains(o.Batch_no) && o.Oper_kind == "40").GroupBy(p => new { p.Command_batch_no }))
            {
                OrderInfoModel orderInfoModel = new OrderInfoModel();
                orderInfoModel.Copy(a.FirstOrDefault());
                orderInfoModel.VolumeTotalOriginal = a.Sum(s => s.VolumeTotalOriginal);
                orderInfoModel.VolumeTraded = a.Sum(s => s.VolumeTraded);
                orderInfoModel.Execution_amt = a.Sum(s => s.Execution_amt);
                orderInfoModel.CancelAmount = a.Sum(s => s.CancelAmount);

                // Batch_no is set to the command batch number, not the order batch number, so rows
                // built from these sums are keyed by command. SelectionChanged and DoCancel depend
                // on that key.
                StockOrderSumInfoModel orderSum = new StockOrderSumInfoModel()
                {
                    Batch_no = orderInfoModel.Command_batch_no,
                    asset_acco_no = orderInfoModel.Asset_account_No,
                    Asset_account_name = orderInfoModel.Asset_account_name,
                    Product_No = orderInfoModel.Product_No,
                    Product_Name = orderInfoModel.Product_Name,
                    Exch_group_No = orderInfoModel.Exch_group_No,
                    Exch_group_name = orderInfoModel.Exch_group_name,
                    Order_dir = orderInfoModel.Direction,
                    Order_qty = orderInfoModel.VolumeTotalOriginal,
                    Execution_qty = orderInfoModel.VolumeTraded,
                    Execution_amt = orderInfoModel.Execution_amt,
                    Cancel_qty = orderInfoModel.CancelAmount
                };
                // Waste is the original volume of the group's orders with status "8". For example,
                // orders of 100 and 200 where the 200 has status "8" give Order_qty 300 and
                // Waste_qty 200.
                foreach (OrderInfoModel info in a)
                {
                    if (info.OrderStatus == "8")
                    {
                        orderSum.Waste_qty += info.VolumeTotalOriginal;
                    }
                }
                newStockFindAll.Add(orderSum);
            }
        }

        /// <summary>
        /// Futures twin of SetNewStockFindAll. It groups "40" futures orders of the selected
        /// batches by command, and also carries over the contract code, open/close flag and hedge
        /// flag read after Copy with the group's first order.
        /// </summary>
        private void SetNewFutuFindAll()
        {
            newFutuFindAll.Clear();
            foreach (var a in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel().Where(o => FutuOrderBatchNos.Contains(o.Batch_no) && o.Oper_kind == "40").GroupBy(p => new { p.Command_batch_no }))
            {
                OrderInfoModel orderInfoModel = new OrderInfoModel();
                orderInfoModel.Copy(a.FirstOrDefault());
                orderInfoModel.VolumeTotalOriginal = a.Sum(s => s.VolumeTotalOriginal);
                orderInfoModel.VolumeTraded = a.Sum(s => s.VolumeTraded);
                orderInfoModel.Execution_amt = a.Sum(s => s.Execution_amt);
                orderInfoModel.CancelAmount = a.Sum(s => s.CancelAmount);

                FutuOrderSumInfoModel orderSum = new FutuOrderSumInfoModel()
                {
                    order_batch_no = orderInfoModel.Command_batch_no,
                    asset_acco_no = orderInfoModel.Asset_account_No,
                    Asset_account_name = orderInfoModel.Asset_account_name,
                    pd_no = orderInfoModel.Product_No,
                    Product_Name = orderInfoModel.Product_Name,
                    exch_group_no = orderInfoModel.Exch_group_No,
                    Exch_group_name = orderInfoModel.Exch_group_name,
                    contrc_dir = orderInfoModel.CombOffsetFlag,
                    contrc_code = orderInfoModel.InstrumentID,
                    order_dir = orderInfoModel.Direction,
                    order_qty = orderInfoModel.VolumeTotalOriginal,
                    strike_qty = orderInfoModel.VolumeTraded,
                    strike_amt = orderInfoModel.Execution_amt,
                    wtdraw_qty = orderInfoModel.CancelAmount,
                    hedge_type = orderInfoModel.CombHedgeFlag
                };
                foreach (OrderInfoModel info in a)
                {
                    if (info.OrderStatus == "8")
                    {
                        orderSum.waste_qty += info.VolumeTotalOriginal;
                    }
                }
                newFutuFindAll.Add(orderSum);
            }
        }

        /// <summary>
        /// 现货自动单子需要时时更新
        /// </summary>
        private void UpdateSumOrderInfoFromAuto()
        {
            try
            {
                // Both scratch lists are rebuilt before either loop runs, because the futures loop
                // pairs each command with its spot sum from newStockFindAll, and the spot loop
                // checks newFutuFindAll.
                SetNewStockFindAll();
                SetNewFutuFindAll();
                foreach (FutuOrderSumInfoModel obj in newFutuFindAll)
                {
                    // Excluding "38" rows keeps a command-level row apart from a hedge row that
                    // happens to share the same number. SetNewFutuFindAll sets no operation way on
                    // its summaries, and rows built from them take that value as OperKind.
                    FutuAndStockOrderSumModel orderSumInfo = FutuSpotSumOrderList.FirstOrDefault(p => p.OrderBatchNo == obj.order_batch_no && p.OperKind != "38");
                    if (orderSumInfo != null)
                    {
                        //更新
                        Dispatcher.Invoke(() =>
                        {
                            orderSumInfo.ContractCode = obj.contrc_code;
                            orderSumInfo.FutuDirection = obj.order_dir;
                            orderSumInfo.ContractNum = obj.order_qty;
                            orderSumInfo.FutuCancelQty = obj.wtdraw_qty;
                            orderSumInfo.FutuStrikeQty = obj.strike_qty;
                            orderSumInfo.FutuWasteQty = obj.waste_qty;
                            orderSumInfo.FutuDealMarketValue = obj.strike_amt;
                            orderSumInfo.FutuDealRatio = obj.strike_qty == 0 ? 0 : (double)obj.strike_qty / (double)obj.order_qty;
                            orderSumInfo.FutuAccount = obj.asset_acco_no;
                            orderSumInfo.FutuProduct = obj.pd_no;
                            orderSumInfo.FutuExchangeGroup = obj.exch_group_no;
                            orderSumInfo.FutuProductName = obj.Product_Name;
                            orderSumInfo.FutuExchangeGroupName = obj.Exch_group_name;
                            orderSumInfo.FutuAccountName = obj.Asset_account_name;
                            orderSumInfo.OpenClose = obj.contrc_dir;
                            orderSumInfo.OrderNum = obj.order_qty + orderSumInfo.SpotOrderQty;
                            orderSumInfo.DealVolume = obj.strike_qty + orderSumInfo.SpotStrikeQty;
                            orderSumInfo.Cancel_qty = obj.wtdraw_qty + orderSumInfo.SpotCancelQty;
                            orderSumInfo.HedgeType = obj.hedge_type.ToString();
                            orderSumInfo.OrderState = GetOrderStatus((orderSumInfo.ContractNum + orderSumInfo.SpotOrderQty), (orderSumInfo.FutuWasteQty + orderSumInfo.SpotWasteQty),
                            (orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty), (orderSumInfo.FutuStrikeQty + orderSumInfo.SpotStrikeQty));
                        });
                        if (NeedRemove(orderSumInfo.OrderState))
                        {
                            Dispatcher.Invoke(() =>
                            {
                                FutuSpotSumOrderList.Remove(orderSumInfo);
                            });
                        }
                    }
                    else
                    {
                        StockOrderSumInfoModel stockOrderSumInfo = null;

                        // The spot half comes from this run's grouped spot sums, and missing
                        // values fall back to 0, empty strings and direction -1.
                        stockOrderSumInfo = newStockFindAll.FirstOrDefault(o => o.Batch_no == obj.order_batch_no);

                        orderSumInfo = new FutuAndStockOrderSumModel()
                        {
                            isAutoOrder = true,
                            OrderBatchNo = obj.order_batch_no,
                            FutuDirection = obj.order_dir,
                            //产品代码
                            ContractCode = obj.contrc_code,
                            //下单合约数量
                            ContractNum = obj.order_qty,
                            //期货撤单合约数量
                            FutuCancelQty = obj.wtdraw_qty,

                            FutuStrikeQty = obj.strike_qty,
                            //期货废单合约数量
                            FutuWasteQty = obj.waste_qty,
                            //成交市值
                            FutuDealMarketValue = obj.strike_amt,
                            //成交比例
                            FutuDealRatio = obj.strike_qty == 0 ? 0 : obj.strike_qty / obj.order_qty,
                            //期货现货账户
                            FutuAccount = obj.asset_acco_no,
                            //期货现货产品
                            FutuProduct = obj.pd_no,
                            //期货现货交易组
                            FutuExchangeGroup = obj.exch_group_no,
                            //期货现货产品名称
                            FutuProductName = obj.Product_Name,
                            //期货现货交易组名称
                            FutuExchangeGroupName = obj.Exch_group_name,
                            //期货现货账户名
                            FutuAccountName = obj.Asset_account_name,
                            //套保类型
                            HedgeType = obj.hedge_type == 0 ? "" : obj.hedge_type.ToString(),
                            //操作类型
                            OpenClose = obj.contrc_dir,

                            SpotDealMarketValue = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Execution_amt,
                            SpotDealRatio = stockOrderSumInfo == null || stockOrderSumInfo.Execution_qty == 0 ? 0 : (double)stockOrderSumInfo.Execution_qty / (double)stockOrderSumInfo.Order_qty,
                            SpotAccount = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.asset_acco_no,
                            SpotProduct = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Product_No,
                            SpotExchangeGroup = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Exch_group_No,
                            SpotAccountName = stockOrderSumInfo == null ? "" : stockOrderSumInfo.Asset_account_name,
                            SpotProductName = stockOrderSumInfo == null ? "" : stockOrderSumInfo.Product_Name,
                            SpotExchangeGroupName = stockOrderSumInfo == null ? "" : stockOrderSumInfo.Exch_group_name,
                            SpotDirection = stockOrderSumInfo == null ? -1 : stockOrderSumInfo.Order_dir,
                            SpotOrderQty = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Order_qty,
                            SpotCancelQty = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Cancel_qty,
                            SpotStrikeQty = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Execution_qty,
                            SpotWasteQty = stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Waste_qty,
                            OrderNum = obj.order_qty + (stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Order_qty),
                            DealVolume = obj.strike_qty + (stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Execution_qty),
                            Cancel_qty = obj.wtdraw_qty + (stockOrderSumInfo == null ? 0 : stockOrderSumInfo.Cancel_qty),
                            OperKind = obj.order_oper_way
                        };
                        orderSumInfo.OrderState = GetOrderStatus((orderSumInfo.ContractNum + orderSumInfo.SpotOrderQty), (orderSumInfo.FutuWasteQty + orderSumInfo.SpotWasteQty),
                        (orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty), (orderSumInfo.FutuStrikeQty + orderSumInfo.SpotStrikeQty));
                        // The row is inserted only if NeedRemove keeps it; otherwise the command
                        // is skipped without a query here.
                        if (!NeedRemove(orderSumInfo.OrderState))
                        {
                            Dispatcher.Invoke(() =>
                            {
                                FutuSpotSumOrderList.Insert(0, orderSumInfo);
                                FutuSpotSumOrderList = new ObservableCollection<FutuAndStockOrderSumModel>(FutuSpotSumOrderList.OrderByDescending(o => o.OrderBatchNo).ToList());
                            });
                        }
                    }
                }
                // The spot loop runs after the futures loop. A command that has both legs
                // therefore already has a row here, and only its spot leg is refreshed. This
                // lookup excludes "38" rows, as in the futures loop.
                foreach (StockOrderSumInfoModel find in newStockFindAll)
                {
                    FutuAndStockOrderSumModel orderSumInfo = (FutuAndStockOrderSumModel)FutuSpotSumOrderList.FirstOrDefault(p => p.OrderBatchNo == find.Batch_no && p.OperKind != "38");
                    if (orderSumInfo != null)
                    {
                        //更新
                        Dispatcher.Invoke(() =>
                        {
                            orderSumInfo.SpotDealMarketValue = find.Execution_amt;
                            orderSumInfo.SpotDealRatio = (double)find.Execution_qty / (double)find.Order_qty;
                            orderSumInfo.SpotAccount = find.asset_acco_no;
                            orderSumInfo.SpotProduct = find.Product_No;
                            orderSumInfo.SpotExchangeGroup = find.Exch_group_No;
                            orderSumInfo.SpotAccountName = DataToNoMap.Instance.GetAssetAccountByNo(find.asset_acco_no) == null ? "" : DataToNoMap.Instance.GetAssetAccountByNo(find.asset_acco_no).asset_acco_name;
                            orderSumInfo.SpotProductName = DataToNoMap.Instance.GetProductInfoByNo(find.Product_No) == null ? "" : DataToNoMap.Instance.GetProductInfoByNo(find.Product_No).pd_name;
                            orderSumInfo.SpotExchangeGroupName = DataToNoMap.Instance.GetExchGroupByNo(find.Exch_group_No) == null ? "" : DataToNoMap.Instance.GetExchGroupByNo(find.Exch_group_No).exch_group_name;
                            orderSumInfo.SpotDirection = find.Order_dir;
                            orderSumInfo.SpotOrderQty = find.Order_qty;
                            orderSumInfo.SpotCancelQty = find.Cancel_qty;
                            orderSumInfo.SpotStrikeQty = find.Execution_qty;
                            orderSumInfo.SpotWasteQty = find.Waste_qty;
                            orderSumInfo.OrderNum = find.Order_qty + orderSumInfo.ContractNum;
                            orderSumInfo.DealVolume = find.Execution_qty + orderSumInfo.FutuStrikeQty;
                            orderSumInfo.Cancel_qty = find.Cancel_qty + orderSumInfo.FutuCancelQty;
                            orderSumInfo.OrderState = GetOrderStatus((orderSumInfo.ContractNum + orderSumInfo.SpotOrderQty), (orderSumInfo.FutuWasteQty + orderSumInfo.SpotWasteQty),
                            (orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty), (orderSumInfo.FutuStrikeQty + orderSumInfo.SpotStrikeQty));
                        });
                        if (NeedRemove(orderSumInfo.OrderState))
                        {
                            Dispatcher.Invoke(() =>
                            {
                                FutuSpotSumOrderList.Remove(orderSumInfo);
                            });
                        }
                    }
                    else
                    {
                        // When a futures sum exists for this command, the futures loop already
                        // decided it: either a row was found above, or the row was dropped by
                        // NeedRemove. In either case no spot-only row is added.
                        FutuOrderSumInfoModel futuModel = null;
                        futuModel = newFutuFindAll.FirstOrDefault(o => o.order_batch_no == find.Batch_no);
                        if (futuModel == null)
                        {
                            // Spot-only command row. FutuDirection -1 marks the missing futures
                            // leg, and the futures quantities are left unset, so the state below
                            // reflects the spot quantities.
                            orderSumInfo = new FutuAndStockOrderSumModel()
                            {
                                isAutoOrder = true,
                                FutuDirection = -1,
                                OrderBatchNo = find.Batch_no,
                                SpotDealMarketValue = find == null ? 0 : find.Execution_amt,
                                SpotDealRatio = find == null || find.Execution_qty == 0 ? 0 : (double)find.Execution_qty / (double)find.Order_qty,
                                SpotAccount = find == null ? 0 : find.asset_acco_no,
                                SpotProduct = find == null ? 0 : find.Product_No,
                                SpotExchangeGroup = find == null ? 0 : find.Exch_group_No,
                                SpotAccountName = find.Asset_account_name,
                                SpotProductName = find.Product_Name,
                                SpotExchangeGroupName = find.Exch_group_name,
                                SpotDirection = find == null ? -1 : find.Order_dir,
                                SpotOrderQty = find == null ? 0 : find.Order_qty,
                                SpotCancelQty = find == null ? 0 : find.Cancel_qty,
                                SpotStrikeQty = find == null ? 0 : find.Execution_qty,
                                SpotWasteQty = find == null ? 0 : find.Waste_qty,
                                OrderNum = find == null ? 0 : find.Order_qty,
                                DealVolume = find == null ? 0 : find.Execution_qty,
                                Cancel_qty = find == null ? 0 : find.Cancel_qty
                            };
                            orderSumInfo.OrderState = GetOrderStatus((orderSumInfo.ContractNum + orderSumInfo.SpotOrderQty), (orderSumInfo.FutuWasteQty + orderSumInfo.SpotWasteQty),
                            (orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty), (orderSumInfo.FutuStrikeQty + orderSumInfo.SpotStrikeQty));
                            if (NeedRemove(orderSumInfo.OrderState))
                            {
                                continue;
                            }
                            Dispatcher.Invoke(() =>
                            {
                                FutuSpotSumOrderList.Insert(0, orderSumInfo);
                                FutuSpotSumOrderList = new ObservableCollection<FutuAndStockOrderSumModel>(FutuSpotSumOrderList.OrderByDescending(o => o.OrderBatchNo).ToList());
                            });
                        }
                    }
                }
                //以下进行订单是否是批量的判定
                foreach (int batch_no in CommandBatchNos)
                {
                    Operator OptInfo = OperatorManager.Instance.GetOperatorInfo();
                    ReqFuncpubL_17_126DTO funcSpotsum = new ReqFuncpubL_17_126DTO(OptInfo.CommonDTO);
                    funcSpotsum.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(funcSpotsum.CommonDTO.func_code);
                    funcSpotsum.record_batch_no = batch_no;
                    funcSpotsum.comm_trd_type = (int)CommandType.Cmdt;
                    funcSpotsum.row_count = -1;

                    string singleSpot;
                    OptInfo.TradeLogic.AsyncSend(funcSpotsum, out singleSpot, req_OnSpotSumReceviedCallBackForAuto, 5000);
                }

            }
            catch (Exception e1)
            {
                LogHelper.Logger.Error("期货对冲交易汇总订单报错：" + e1.Message);
            }
        }

        /// <summary>
        /// Reply handler for the per-command queries. It detaches itself from the request first,
        /// then parses the records and fills the row whose OrderBatchNo equals the first record's
        /// record_batch_no. Failures are logged at debug level, and an empty result changes
        /// nothing.
        /// </summary>
        private void req_OnSpotSumReceviedCallBackForAuto(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotSumReceviedCallBackForAuto;
            if (req.IsSuccess)
            {
                List<FuncpubL_17_126Model> spotsumList = BaseClient.GetFuncpubL_17_126Models(req, unpacker);

                if (spotsumList.Count > 0)
                {
                    FutuAndStockOrderSumModel singleSpotSum = FutuSpotSumOrderList.FirstOrDefault(o => o.OrderBatchNo == spotsumList[0].record_batch_no);
                    if (singleSpotSum != null)
                    {
                        // calcPanKouForAuto runs before the columns are filled. After it, the leg
                        // checks decide which columns this record may set.
                        singleSpotSum.calcPanKouForAuto();

                        // Basket columns need a spot leg, the nominal base difference needs a
                        // futures leg, and pankou, basket base difference and tracking deviation
                        // need both. A row missing either leg gets its two pankou display strings
                        // blanked.
                        if (singleSpotSum.SpotDirection != -1)
                        {
                            singleSpotSum.BasketNum = spotsumList[0].basket_copies.ToString("N2");
                            singleSpotSum.BasketName = spotsumList[0].basket_name;
                            singleSpotSum.ReplaceCash = spotsumList[0].cash_replace_amt.ToString("N2");
                        }
                        if (singleSpotSum.FutuDirection != -1)
                        {
                            singleSpotSum.NominalBaseDiff = spotsumList[0].name_base_diff.ToString("N2");
                        }
                        if (singleSpotSum.SpotDirection != -1 && singleSpotSum.FutuDirection != -1)
                        {
                            singleSpotSum.OrderPanKou = spotsumList[0].hedging_pankou.ToString("N2");
                            singleSpotSum.BasketsBaseDiff = spotsumList[0].basket_base_diff.ToString("N2");
                            singleSpotSum.TrackingDeviation = spotsumList[0].track_base_diff.ToString("N2");
                        }
                        if (singleSpotSum.SpotDirection == -1 || singleSpotSum.FutuDirection == -1)
                        {
                            singleSpotSum.ShowDealPanKou = "";
                            singleSpotSum.ShowConsultPanKou = "";
                        }
                    }
                }
            }
            else
            {
                LogHelper.Logger.Debug("期货对冲交易汇总订单获取对冲篮子信息失败：" + req.ErrorInfo);
            }
        }

        /// <summary>
        /// Reply handler for the per-batch queries sent from the two update methods. It works like
        /// the auto handler but calls calcPanKou, and numbers are shown with "N2" formatting, for
        /// example 1234.5 becomes "1,234.50" under an English culture.
        /// </summary>
        private void req_OnSpotSumReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotSumReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncpubL_17_126Model> spotsumList = BaseClient.GetFuncpubL_17_126Models(req, unpacker);
                if (spotsumList.Count > 0)
                {
                    // Only the first record is used. If the row was removed in the meantime,
                    // nothing is changed.
                    FutuAndStockOrderSumModel singleSpotSum = FutuSpotSumOrderList.FirstOrDefault(o => o.OrderBatchNo == spotsumList[0].record_batch_no);
                    if (singleSpotSum != null)
                    {
                        singleSpotSum.calcPanKou();

                        if (singleSpotSum.SpotDirection != -1)
                        {
                            singleSpotSum.BasketNum = spotsumList[0].basket_copies.ToString("N2");
                            singleSpotSum.BasketName = spotsumList[0].basket_name;
                            singleSpotSum.ReplaceCash = spotsumList[0].cash_replace_amt.ToString("N2");
                        }
                        if (singleSpotSum.FutuDirection != -1)
                        {
                            singleSpotSum.NominalBaseDiff = spotsumList[0].name_base_diff.ToString("N2");
                        }
                        if (singleSpotSum.SpotDirection != -1 && singleSpotSum.FutuDirection != -1)
                        {
                            singleSpotSum.OrderPanKou = spotsumList[0].hedging_pankou.ToString("N2");
                            singleSpotSum.BasketsBaseDiff = spotsumList[0].basket_base_diff.ToString("N2");
                            singleSpotSum.TrackingDeviation = spotsumList[0].track_base_diff.ToString("N2");
                        }
                        if (singleSpotSum.SpotDirection == -1 || singleSpotSum.FutuDirection == -1)
                        {
                            singleSpotSum.ShowDealPanKou = "";
                            singleSpotSum.ShowConsultPanKou = "";
                            return;
                        }
                    }
                }
            }
            else
            {
                LogHelper.Logger.Debug("期货对冲交易汇总订单获取对冲篮子信息失败：" + req.ErrorInfo);
            }
        }
        /// <summary>
        /// Spot counterpart of FilterFutuOrderInfo. A blank Oper_kind passes, any other value must
        /// be "38", the operator rule applies when IsShowOrther is false, and the batch must be in
        /// SpotOrderBatchNos.
        /// </summary>
        private bool FilterSpotOrderInfo(StockOrderSumInfoModel orderInfo)
        {
            if (!string.IsNullOrWhiteSpace(orderInfo.Oper_kind))
            {
                if (orderInfo.Oper_kind != "38")
                {
                    return false;
                }
            }
            if (!ConfigCenter.Instance.IsShowOrther)
            {
                //二级 机构编号与当前登录用户编号不等且机构编号不是系统挂卖大账号   
                if (orderInfo.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no &&
                    99990001 != orderInfo.Operator_no)
                {
                    return false;
                }
            }
            if (!SpotOrderBatchNos.Contains(orderInfo.Batch_no))
            {
                return false;
            }
            
            return true;
        }

        #region 套保篮子
        private void Instance_OnHedgingBasketInfoUpdated(HedgingBasketInfoModel obj)
        {
            // Applies a single hedging basket record on the dispatcher.
            Dispatcher.Invoke(() =>
            {
                UpdateHedgingBasketInfo(obj);
            });
        }

        private void Instance_OnHedgingBasketInfoRecevied(List<HedgingBasketInfoModel> objs)
        {
            // A null list is ignored; otherwise each record goes through UpdateHedgingBasketInfo
            // on the dispatcher.
            if (objs != null)
            {
                Dispatcher.Invoke(() =>
                {
                    foreach (HedgingBasketInfoModel o in objs)
                    {
                        UpdateHedgingBasketInfo(o);
                    }
                });
            }
        }
        /// <summary>
        /// Fills a row's basket columns from a pushed basket record. Null records and records of
        /// any command type other than HedgeMarketMank are skipped, and the row is matched on
        /// record_batch_no. The same leg rules as the query callbacks decide which columns are set.
        /// </summary>
        private void UpdateHedgingBasketInfo(HedgingBasketInfoModel obj)
        {
            if (obj == null)
            {
                return;
            }

            if (obj.comm_trd_type != (short)CommandType.HedgeMarketMank)
            {
                return;
            }

            FutuAndStockOrderSumModel orderSumInfo = FutuSpotSumOrderList.FirstOrDefault(o => o.OrderBatchNo == obj.record_batch_no);
            if (orderSumInfo != null)
            {
                orderSumInfo.calcPanKou();
                if (orderSumInfo.SpotDirection != -1)
                {
                    // BasketNum uses plain ToString here, while both query callbacks format it
                    // with "N2".
                    orderSumInfo.BasketNum = obj.basket_copies.ToString();
                    orderSumInfo.BasketName = obj.basket_name;
                    orderSumInfo.ReplaceCash = obj.cash_replace_amt.ToString("N2");
                }
                if (orderSumInfo.FutuDirection != -1)
                {
                    orderSumInfo.NominalBaseDiff = obj.name_base_diff.ToString("N2");
                }
                if (orderSumInfo.SpotDirection != -1 && orderSumInfo.FutuDirection != -1)
                {
                    orderSumInfo.BasketsBaseDiff = obj.basket_base_diff.ToString("N2");
                    orderSumInfo.OrderPanKou = obj.hedging_pankou.ToString("N2");
                    orderSumInfo.TrackingDeviation = obj.track_base_diff.ToString("N2");
                }
            }
        }
        #endregion

        /// <summary>
        /// Stores the grid and loads its saved column layout under the key
        /// "FutuAndStockBasketView". DoCustomColumn uses the same key, so the two must stay in
        /// step.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("FutuAndStockBasketView", gridView);
        }

        /// <summary>
        /// 自定义列
        /// </summary>
        private ICommand _CustomColumnsCommand;
        /// <summary>
        /// Created on first access and reused afterwards; the same pattern applies to each command
        /// property below.
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (_CustomColumnsCommand == null)
                    _CustomColumnsCommand = new DelegateCommand(DoCustomColumn);

                return _CustomColumnsCommand;
            }
        }

        /// <summary>
        /// Opens the column-setup dialog for this grid under the shared layout key.
        /// </summary>
        private void DoCustomColumn()
        {
            GridParamDlgViewModel paramDlg = new GridParamDlgViewModel("FutuAndStockBasketView", gridView, null);
            ShowDialog<GridParamDlgView>(paramDlg, null);
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        private ICommand _ExportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_ExportDataCommand == null)
                    _ExportDataCommand = new DelegateCommand(ExportData);

                return _ExportDataCommand;
            }
        }

        /// <summary>
        /// Exports the current grid contents through GridViewExportHelper, with this view model
        /// passed as the second argument.
        /// </summary>
        private void ExportData()
        {
            new GridViewExportHelper().Export(gridView, this);
        }

        private ICommand selectionChangedCommand;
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
        /// On a background task, splits the selected rows by isAutoOrder. Command-level rows go
        /// into CommandBatchNos and batch-level rows into BatchNos, and one event carrying both
        /// lists is published for other views.
        /// </summary>
        private void SelectionChanged()
        {
            Task.Run(() =>
            {
                FutuSpotSumOrderClickEventArg clickArg = new FutuSpotSumOrderClickEventArg();
                clickArg.BatchNos = new List<int>();
                clickArg.CommandBatchNos = new List<int>();
                foreach (FutuAndStockOrderSumModel sumOrder in SelectedFutuSpotSumOrders)
                {
                    if (sumOrder.isAutoOrder)
                    {
                        clickArg.CommandBatchNos.Add(sumOrder.OrderBatchNo);
                    }
                    else
                    {
                        clickArg.BatchNos.Add(sumOrder.OrderBatchNo);
                    }
                }
                this.EventAggregator.GetEvent<PubSubEvent<FutuSpotSumOrderClickEventArg>>().Publish(clickArg);
            });
        }

        /// <summary>
        /// 本人下的、未结束的订单
        /// </summary>
        private bool IsOwnOpenOrder(OrderInfoModel order)
        {
            // Both conditions are required: an order placed by another operator, or one whose
            // status is in UnCancelableStatus, is never offered for cancel or cancel-and-replace.
            return order.Operator_no == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no
                && !UnCancelableStatus.Contains(order.OrderStatus);
        }

        /// <summary>
        /// 撤单
        /// </summary>
        private ICommand _CancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                    _CancelCommand = new DelegateCommand(DoCancel);

                return _CancelCommand;
            }
        }

        /// <summary>
        /// Collects the current operator's open futures and stock orders of operation kind "38" or
        /// "40" that belong to the selected rows. It then shows a confirmation dialog or sends the
        /// cancels directly, depending on configuration. When nothing qualifies, an alert is shown
        /// and nothing is sent.
        /// </summary>
        private void DoCancel()
        {
            if (SelectedFutuSpotSumOrders.Count == 0)
            {
                Alert("请选择需撤销的订单");
                return;
            }
            Operator OptInfo = OperatorManager.Instance.GetOperatorInfo();
            List<FutuAndStockOrderCancelModel> futuCancelList = new List<FutuAndStockOrderCancelModel>();
            List<FutuAndStockOrderCancelModel> spotCancelList = new List<FutuAndStockOrderCancelModel>();
            foreach (FutuAndStockOrderSumModel sumOrder in SelectedFutuSpotSumOrders)
            {
                // A row whose number is a selected command is matched against each order's command
                // batch number; any other row is matched against the order batch number. This
                // mirrors how command-level and batch-level rows are keyed.
                bool isCommand = CommandBatchNos.Contains(sumOrder.OrderBatchNo);
                foreach (OrderInfoModel order in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel())
                {
                    int batchNo = isCommand ? order.Command_batch_no : order.Batch_no;
                    if ((order.Oper_kind == "38" || order.Oper_kind == "40") && sumOrder.OrderBatchNo == batchNo && IsOwnOpenOrder(order))
                    {
                        futuCancelList.Add(new FutuAndStockOrderCancelModel()
                        {
                            Product = order.Product_Name,
                            Account = order.Asset_account_name,
                            ExchangeGroup = order.Exch_group_name,
                            Order_Id = order.OrderId,
                            StockCode = order.InstrumentID,
                            StockName = order.StockName,
                            OpenClose = order.CombOffsetFlag,
                            Order_dir = order.Direction,
                            Order_qty = order.VolumeTotalOriginal,
                            Order_Date = order.Order_date,
                            Order_price = order.LimitPrice,
                            OrderMsg = "待确认撤单"
                        });
                    }
                }
                foreach (OrderInfoModel order in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel())
                {
                    int batchNo = isCommand ? order.Command_batch_no : order.Batch_no;
                    if ((order.Oper_kind == "38" || order.Oper_kind == "40") && sumOrder.OrderBatchNo == batchNo && IsOwnOpenOrder(order))
                    {
                        spotCancelList.Add(new FutuAndStockOrderCancelModel()
                        {
                            Product = order.Product_Name,
                            Account = order.Asset_account_name,
                            ExchangeGroup = order.Exch_group_name,
                            Order_Id = order.OrderId,
                            StockCode = order.StockCode,
                            StockName = order.StockName,
                            Exchange_no = order.Exchange_no,
                            Order_dir = order.Direction,
                            Order_qty = order.VolumeTotalOriginal,
                            Order_Date = order.Order_date,
                            Order_price = order.LimitPrice,
                            OrderMsg = "待确认撤单"
                        });
                    }
                }
            }
            // Selected rows can exist with no cancellable orders, for example when every matching
            // order is closed or was placed by someone else.
            if (futuCancelList.Count == 0 && spotCancelList.Count == 0)
            {
                Alert("所选订单状态无法撤单");
                return;
            }
            // The confirmation setting defaults to true when unset. In that case the dialog
            // receives both lists and does the sending, and this method returns without sending
            // anything itself.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.OrderConfirm, "befor_cancel_confirm", true))
            {
                FutuAndStockOrderCancelDlgViewModel cancelDlg = new FutuAndStockOrderCancelDlgViewModel(futuCancelList, spotCancelList);
                ShowDialog<FutuSpotOrderCancelDlgView>(cancelDlg, null);
                return;
            }
            // The direct send matches orders the same way as above. Each
            // request's reply goes to a callback that logs failures.
            foreach (FutuAndStockOrderSumModel sumOrder in SelectedFutuSpotSumOrders)
            {
                bool isCommand = CommandBatchNos.Contains(sumOrder.OrderBatchNo);
                foreach (OrderInfoModel order in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel())
                {
                    if ((order.Oper_kind == "38" || order.Oper_kind == "40") && sumOrder.OrderBatchNo == (isCommand ? order.Command_batch_no : order.Batch_no) && IsOwnOpenOrder(order))
                    {
                        // One cancel request per order, built from the order date and order id,
                        // with replies handled by Instance_OnFutuCancelReceviedCallBack.
                        ReqFunctdfutuL_4_12DTO futuCancel = new ReqFunctdfutuL_4_12DTO(OptInfo.CommonDTO);
                        futuCancel.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(futuCancel.CommonDTO.function_code);
                        futuCancel.order_date = order.Order_date;
                        futuCancel.order_id = order.OrderId;

                        string futuSerial;
                        OptInfo.TradeLogic.AsyncSend(futuCancel, out futuSerial, Instance_OnFutuCancelReceviedCallBack, 5000);
                    }
                }
                foreach (OrderInfoModel order in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel())
                {
                    if ((order.Oper_kind == "38" || order.Oper_kind == "40") && sumOrder.OrderBatchNo == (isCommand ? order.Command_batch_no : order.Batch_no) && IsOwnOpenOrder(order))
                    {
                        ReqFunctdsecuL_4_12DTO spotCancel = new ReqFunctdsecuL_4_12DTO(OptInfo.CommonDTO);
                        spotCancel.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(spotCancel.CommonDTO.function_code);
                        spotCancel.order_date = order.Order_date;
                        spotCancel.order_id = order.OrderId;

                        string spotSerial;
                        OptInfo.TradeLogic.AsyncSend(spotCancel, out spotSerial, Instance_OnSpotCancelReceviedCallBack, 5000);
                    }
                }
            }
        }

        /// <summary>
        /// Detaches itself from the request, then reports a failed futures cancel to the message
        /// log. A successful reply needs no action here, because the order change arrives through
        /// the data-center events.
        /// </summary>
        private void Instance_OnFutuCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnFutuCancelReceviedCallBack;
            if (!req.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo, 0, 0, null, null, false);
            }
        }

        /// <summary>
        /// Same handling as the futures cancel reply, for stock cancels.
        /// </summary>
        private void Instance_OnSpotCancelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnSpotCancelReceviedCallBack;
            if (!req.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo, 0, 0, null, null, false);
            }
        }

        /// <summary>
        /// 撤补
        /// </summary>
        private ICommand _ModifyCommand;
        public ICommand ModifyCommand
        {
            get
            {
                if (_ModifyCommand == null)
                    _ModifyCommand = new DelegateCommand(DoModify);

                return _ModifyCommand;
            }
        }

        /// <summary>
        /// Builds cancel-and-replace lists for both legs and opens the modify dialog with them,
        /// prefilled with the current price and quantity. Unlike DoCancel, it always shows the
        /// dialog and never sends directly.
        /// </summary>
        private void DoModify()
        {
            if (SelectedFutuSpotSumOrders.Count == 0)
            {
                Alert("请选择需撤补的订单");
                return;
            }
            List<FutuAndStockOrderModifyModel> futuModifyList = new List<FutuAndStockOrderModifyModel>();
            List<FutuAndStockOrderModifyModel> spotModifyList = new List<FutuAndStockOrderModifyModel>();
            foreach (FutuAndStockOrderSumModel sumOrder in SelectedFutuSpotSumOrders)
            {
                foreach (OrderInfoModel order in TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel())
                {
                    // Only "38" orders matched on their own batch number qualify, so a
                    // command-level row adds nothing unless some order's batch number equals that
                    // row's number.
                    if (order.Oper_kind == "38" && sumOrder.OrderBatchNo == order.Batch_no && IsOwnOpenOrder(order))
                    {
                        futuModifyList.Add(new FutuAndStockOrderModifyModel()
                        {
                            Product = order.Product_Name,
                            Account = order.Asset_account_name,
                            ExchangeGroup = order.Exch_group_name,
                            Order_Id = order.OrderId,
                            StockCode = order.StockCode,
                            StockName = order.StockName,
                            OpenClose = order.CombOffsetFlag,
                            Order_dir = order.Direction,
                            Order_qty = order.VolumeTotalOriginal,
                            Limit_price = order.LimitPrice,
                            NewOrder_price = order.LimitPrice,
                            NewOrder_qty = order.VolumeTotalOriginal,
                            OrderBatchNo = order.Batch_no,
                            Order_Date = order.Order_date,
                            OrderMsg = "待确认撤补"
                        });
                    }
                }
                foreach (OrderInfoModel order in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel())
                {
                    if (order.Oper_kind == "38" && sumOrder.OrderBatchNo == order.Batch_no && IsOwnOpenOrder(order))
                    {
                        spotModifyList.Add(new FutuAndStockOrderModifyModel()
                        {
                            Product = order.Product_Name,
                            Account = order.Asset_account_name,
                            ExchangeGroup = order.Exch_group_name,
                            Order_Id = order.OrderId,
                            StockCode = order.StockCode,
                            StockName = order.StockName,
                            Exchange_no = order.Exchange_no,
                            Order_dir = order.Direction,
                            Order_qty = order.VolumeTotalOriginal,
                            Limit_price = order.LimitPrice,
                            NewOrder_price = order.LimitPrice,
                            NewOrder_qty = order.VolumeTotalOriginal,
                            OrderBatchNo = order.Batch_no,
                            Order_Date = order.Order_date,
                            OrderMsg = "待确认撤补"
                        });
                    }
                }
            }
            if (futuModifyList.Count == 0 && spotModifyList.Count == 0)
            {
                Alert("所选订单状态无法撤补");
                return;
            }
            FutuAndStockOrderModifyDlgViewModel modifyDlg = new FutuAndStockOrderModifyDlgViewModel(futuModifyList, spotModifyList);
            ShowDialog<FutuSpotOrderModifyDlgView>(modifyDlg, null);
        }

        /// <summary>
        /// 订单查询
        /// </summary>
        private ICommand _OrderSelectCmd;
        public ICommand OrderSelectCmd
        {
            get
            {
                if (_OrderSelectCmd == null)
                    _OrderSelectCmd = new DelegateCommand(DoOrderSelect);

                return _OrderSelectCmd;
            }
        }

        /// <summary>
        /// Clears every row and rebuilds from the data centers using the current batch lists,
        /// without recomputing them; SelectSumCommand and the order-update handlers are the paths
        /// that recompute.
        /// </summary>
        private void DoOrderSelect()
        {
            Dispatcher.Invoke(() =>
            {
                FutuSpotSumOrderList.Clear();
            });
            GetAllSumOrderList();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private ICommand _RefreshCommand;
        /// <summary>
        /// Refresh runs the same DoOrderSelect as OrderSelectCmd, so the two commands behave
        /// identically.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                if (_RefreshCommand == null)
                    _RefreshCommand = new DelegateCommand(DoOrderSelect);

                return _RefreshCommand;
            }
        }
    }
}
