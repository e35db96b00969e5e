/*
 * Keeps a filtered, per-operator list of T0 stock sources for a grid, keeps each row's price,
 * market value and margin-buy quantity current from quotations and margin updates, and decides
 * which rows may take a new algorithm order. Rows arrive through a full rebuild (GetT0SourceInfos
 * from the data center cache, or LoadT0SourceInfo from a server query) or one at a time through
 * UpDateT0SourceInfo, and each path passes FliterForSource. Every change republishes the summed
 * SourceMarketValue and adds new stock codes to the quotation subscription that feeds
 * OnQuotationRecevied. IsCanOrder follows mother orders with strategy_oper_way "91". Init
 * subscribes the handlers that UnInit removes.
 */
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using System;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom.ResourceHelper;
using System.Windows.Input;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.PanKou;

using LDsdkDefineEx;
using WELVAVEX.Client.Commom.LogHelper;
using System.Linq;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom;
using System.Windows.Threading;
using Microsoft.Practices.Prism;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.T0Order;
using System.Reflection;

namespace WELVAVEX.Client.T0Trade
{
    /// <summary>
    /// Singleton view model for the algorithm source grid; it also registers itself as the
    /// IQuotaCallBack for the quotation subscriptions it makes.
    /// </summary>
    public class T0AlgorithmSourceInfoViewModel : LDWindowViewModel, IQuotaCallBack
    {
 /// <summary>
 /// Sort direction applied when quotes re-sort the rows: true sorts ascending by Stock_gains, false
 /// descending, and null leaves the current order alone.
 /// </summary>
 public bool? IsSorted = null;
        /// <summary>
        /// Time in seconds of the last quote-driven re-sort and market value publish, used to
        /// throttle those steps to one every three seconds or more.
        /// </summary>
        public double ViewUpdateTime = 0;
        static T0AlgorithmSourceInfoViewModel instance;
        public static T0AlgorithmSourceInfoViewModel Instance
        {
            get
            {
                // The instance is created lazily on first access and then reused for every later
                // caller.
                if (null == instance)
                {
                    instance = new T0AlgorithmSourceInfoViewModel();
                   
                }

                return instance;
            }
        }

        /// <summary>
        /// Config section under which the FilterOutDeal and ShowFinishedSource flags are read and
        /// saved.
        /// </summary>
        private DataCenter.ConfigType configtype = DataCenter.ConfigType.T0AlgorithmSourceInfoView;

        /// <summary>
        /// Strategy execution broker passed to the order confirmation dialog; it holds a single
        /// space when the query fails or returns no rows.
        /// </summary>
        public string strategy_exec_broker { get; set; }

        /// <summary>
        /// Sets up the shared sum data center on every call, but registers handlers and loads
        /// settings only when isfirstinit is true.
        /// </summary>
        public void Init()
        {
            // Runs before the isfirstinit check, so the sum data center is initialized even on a
            // repeated Init.
            T0SourceSumDataCenter.Instance.Init();
            if (!isfirstinit)
            {
                return;
            }
            EventAggregator.GetEvent<PubSubEvent<T0SourceConfigArg>>().Subscribe(GetT0SourceConfigInfos);
            // Assigning these properties runs their setters, so each one rebuilds the list through
            // GetT0SourceInfos and writes the value back to config.
            FilterOutDeal = ConfigCenter.Instance.GetConfigBool(configtype, "FilterOutDeal", false);
            ShowFinishedSource = ConfigCenter.Instance.GetConfigBool(configtype, "ShowFinishedSource", false);
            
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0SourceInfoRecevied += InStockTradingDataCenter_OnT0SourceInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0SourceInfoUpdate += InStockTradingDataCenter_OnT0SourceInfoUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0ExchSourceInfoUpdate += InStockTradingDataCenter_OnT0ExchSourceInfoUpdate;
            DataCenter.RzrqAvailableMarginHelper.AvailableMarginHelper.AvailableMarginUpdate += AvailableMarginHelper_AvailableMarginUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoAdd += InStockTradingDataCenter_OnMotherOrderInfoAdd;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoUpdate += InStockTradingDataCenter_OnMotherOrderInfoUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoQuery += InStockTradingDataCenter_OnMotherOrderInfoQuery;
            // Sends a synchronous query, so Init does not return until the broker reply or the
            // timeout arrives.
            GetStrategyExecBroker();
        }

        /// <summary>
        /// After mother orders are queried, re-applies the order lockout to the current rows.
        /// </summary>
        private void InStockTradingDataCenter_OnMotherOrderInfoQuery(List<MotherOrderModel> obj)
        {
            GetStrategyInfos();
        }

        /// <summary>
        /// Queries the company's strategy execution broker synchronously, asking for all rows
        /// (row_count -1) with co_status "1", and hands a successful reply straight to the receive
        /// handler.
        /// </summary>
        private void GetStrategyExecBroker()
        {
            Operator info = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_3_18DTO req = new ReqFuncpubL_3_18DTO(info.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.co_no = req.CommonDTO.operator_company_no;
            req.row_count = -1;
            req.co_status = "1";
            LDFastMessageAdapter unpacker = new LDFastMessageAdapter();
            string strMsg = "";
            // SyncSend returning false means the request failed to go through; its message is
            // shown to the user on the UI thread.
            if (!info.TradeLogic.SyncSend(req, ref strMsg, ref unpacker, 5000))
            {
                Dispatcher.Invoke(() => { Alert(strMsg); }, "GetStrategyExecBroker");
            }
            else
            {
                Instance_OnQueryExecBrokerReceived(req, unpacker);
            }
        }

        /// <summary>
        /// Takes the broker from the first returned row; when the request failed it logs the error,
        /// shows an alert and leaves a single space as the broker.
        /// </summary>
        void Instance_OnQueryExecBrokerReceived(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnQueryExecBrokerReceived;
            if (req.IsSuccess)
            {
                var buySign = OperatorManager.Instance.GetOperatorInfo().TradeConnect;

                var list = Base.GetFuncpubL_3_18Models(req, unpacker);

                if (list != null && list.Count > 0)
                {
                    strategy_exec_broker = list.FirstOrDefault().strategy_exec_broker;


                }
                else
                {
                    strategy_exec_broker = " ";
                }


            }
            else
            {
                strategy_exec_broker = " ";
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
                Dispatcher.Invoke(() =>
                {
                    Alert("未获取到策略执行商！");
                }, "Instance_OnQueryExecBrokerReceived");
            }
        }

        /// <summary>
        /// Starts an asynchronous query of overnight positions for the operator's company; the
        /// reply lands in LeavePosiList, which DoOrder passes to the confirmation dialog.
        /// </summary>
        public void DoQueryT0LeavePosi()
        {
            string strMsg;
            Operator info = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_6_122DTO req = new ReqFunctdsecuL_6_122DTO(info.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.co_no = info.CommonDTO.opor_co_no;
            bool bsend = info.TradeLogic.AsyncSend(req, out strMsg, Instance_OnQueryLeavePosiReceived, 5000);
            if (!bsend)
            {
                // Only a failed send raises an alert here; a failed reply is reported by
                // Instance_OnQueryLeavePosiReceived.
                Application.Current.Dispatcher.Invoke((Action)(() => { Alert(strMsg); }));
            }
        }

        /// <summary>
        /// Replaces LeavePosiList with the parsed reply on success, or logs the error and alerts on
        /// failure, keeping the previous list.
        /// </summary>
        void Instance_OnQueryLeavePosiReceived(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnQueryLeavePosiReceived;
            if (req.IsSuccess)
            {
                if (LeavePosiList != null)
                {
                    LeavePosiList.Clear();
                }
                else
                {
                    LeavePosiList = new List<FunctdsecuL_6_122Model>();
                }
                // The list created or cleared above is replaced here by the parser's result.
                LeavePosiList = TrdSecuT0.GetFunctdsecuL_6_122Models(req, unpacker);
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
                Application.Current.Dispatcher.Invoke((Action)(() => { Alert("tdsecuA.6.122:查询隔夜仓失败！"); }));
            }
        }

        /// <summary>
        /// Event handler for a source config change; it rebuilds the whole list from the cache.
        /// </summary>
        private void GetT0SourceConfigInfos(T0SourceConfigArg args)
        {
            GetT0SourceInfos();
        }

        /// <summary>
        /// Rebuilds T0SourceInfos from the trading data center's cached sources, keeping only rows
        /// that pass the product filter, have Stock_type 1, pass FliterForSource and belong to the
        /// current operator.
        /// </summary>
        private void GetT0SourceInfos()
        {
            myDispatachInvoke(() => {
                try
                {
                    ChangeType type = ChangeType.NoChange;
                    List<int> stock_codeNos = new List<int>();

                    List<T0SourceModel> source = new List<T0SourceModel>();

              
                    var T0Source = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetT0SourceInfos();

                    Commom.LogHelper.Logger.Debug("券源信息缓存个数：" + T0Source.Count().ToString());
                    foreach (var item in T0Source)
                    {
                        // The operator check compares op_no with the logged-in operator_no, so
                        // other operators' sources never enter the grid.
                        if (FilterAccountHelper.filterOrderAccountByPdNo(item.pd_no) && item.Stock_type == 1 && FliterForSource(item)
                            && item.op_no == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                        {

                            var  source_item = new T0SourceModel();
                            // The margin level is written onto the cached item before Copy runs,
                            // so the new row receives it through Copy.
                            GetMarginLevel(item);
                            source_item.Copy(item);
                            source.Add(source_item);
                            // The market value is computed after the row is added, from the row's
                            // own quotation data.
                            source_item.GetQuotUpdateMarketValue();
                            type = ChangeType.Update;
                            stock_codeNos.Add(source_item.stock_code_no);
                            // subQuotationCodes holds each stock code once and, in the code shown,
                            // only grows, so codes of rows that later leave the grid stay
                            // subscribed.
                            if (subQuotationCodes.FirstOrDefault(o =>
                                o.StockCodeNo == item.stock_code_no) == null)
                            {
                                subQuotationCodes.Add(new SubQuotationCode(item.StockInfo));
                            }

                        }
                    }


                    Commom.LogHelper.Logger.Debug("券源信息显示个数：" + source.Count().ToString());
                    // The new collection, quote subscription, market value sum and order lockout
                    // run later on the UI dispatcher, after the event below has already been
                    // published.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        T0SourceInfos = new ObservableCollection<T0SourceModel>(source);
                        QuotationDataCenter.Instance.SubQuotation(subQuotationCodes, this);
                        T0SourceSumDataCenter.Instance.PublishSourceMarketValue(T0SourceInfos.Sum(p => p.SourceMarketValue));
                        // Order lockout is re-applied only when at least one row survived the
                        // filters.
                        if (T0SourceInfos.Count() > 0)
                        {
                            GetStrategyInfos();
                        }
                    }), "GetT0SourceInfos");

                    // type becomes Update as soon as one row passes, so an empty result publishes
                    // no change event.
                    if (type != ChangeType.NoChange)
                    {
                        // Publishes one Update event carrying every kept stock code, so listeners
                        // can refresh those codes together.
                        Commom.EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<T0SourceInfosChangeEventArg>>().Publish(new T0SourceInfosChangeEventArg() { ChangeType = ChangeType.Update, StockCodeNoList = stock_codeNos });
                    }

                }
                catch (Exception ex)
                {
                    // Any exception during the rebuild is only logged, and the grid keeps its
                    // previous rows.
                    Commom.LogHelper.Logger.Debug("T0券源初始化失败：" + ex + ";");
                }
            });
           
        }


        /// <summary>
        /// Applies one pushed source change and subscribes quotes only for a row that was newly
        /// added.
        /// </summary>
        private void InStockTradingDataCenter_OnT0SourceInfoUpdate(T0SourceModel obj)
        {
            myDispatachInvoke(() =>
            {
                // recvUpdateSubCodes is cleared first so it holds only the codes added by this
                // call; UpDateT0SourceInfo fills it.
                recvUpdateSubCodes.Clear();
                if (UpDateT0SourceInfo(obj))
                {
                    QuotationDataCenter.Instance.SubQuotation(recvUpdateSubCodes, this);
                }
            });
        }

        /// <summary>
        /// Applies a batch of pushed sources and makes one quotation subscription for all rows the
        /// batch added, instead of one call per row.
        /// </summary>
        private void InStockTradingDataCenter_OnT0SourceInfoRecevied(List<T0SourceModel> list)
        {
            myDispatachInvoke(() => {
                recvUpdateSubCodes.Clear();
                bool isUp = false;
                foreach (var obj in list)
                {
                    if (UpDateT0SourceInfo(obj))
                    {
                        isUp = true;
                    }
                    
                }
                if (isUp)
                {
                    QuotationDataCenter.Instance.SubQuotation(recvUpdateSubCodes, this);
                }
            });


        }


        /// <summary>
        /// Refreshes the overnight summary fields on every row of the same exchange group when the
        /// pushed sell quantities differ from the row's.
        /// </summary>
        private void InStockTradingDataCenter_OnT0ExchSourceInfoUpdate(T0SourceModel obj)
        {
            if (obj == null) return;
            myDispatachInvoke(() => {
                foreach (var sourceitem in T0SourceInfos.Where(p => p.exch_group_no == obj.exch_group_no))
                {

                    // Rows whose overnight trade and stock sell quantities both match are skipped,
                    // so unchanged pushes do no work.
                    if (sourceitem.over_night_sumtrd_sell_qty != obj.over_night_sumtrd_sell_qty || sourceitem.over_night_sumstk_sell_qty != obj.over_night_sumstk_sell_qty)
                    {
                        sourceitem.UpdateSUMInfo(obj);
                    }
                }
            });
        }

        /// <summary>
        /// Recomputes margin_buy_avail and margin_buy_avail_qty for every row matching a changed
        /// margin entry by product, exchange group and asset account.
        /// </summary>
        private void AvailableMarginHelper_AvailableMarginUpdate(List<RzrqAvailableMarginChange> obj)
        {


            foreach (var item in obj)
            {
                foreach (var orderitem in T0SourceInfos)
                {
                    if (item.Product_No == orderitem.pd_no && item.Exch_group_No == orderitem.exch_group_no && item.AssetAccoNo == orderitem.asset_acco_no)
                    {
                        orderitem.margin_buy_avail = item.OrderAvailable;
                        StockCodeInfo stockinfo = DataToNoMap.Instance.GetStockCodeByNo(orderitem.stock_code_no);
                        if (stockinfo != null)
                        {
                            // Converts available margin into shares in whole lots: margin /
                            // FinaMarginLevel (1 if zero) / last price / lot size (100 if zero),
                            // truncated, times the lot size. Example: 100000 / 0.5 / 10 / 100 =
                            // 200 lots, so 20000 shares.
                            orderitem.margin_buy_avail_qty = (long)(orderitem.margin_buy_avail / (orderitem.FinaMarginLevel == 0 ? 1 : orderitem.FinaMarginLevel) / orderitem.Last_price / (stockinfo.MinUnit == 0 ? 100 : stockinfo.MinUnit)) * (stockinfo.MinUnit == 0 ? 100 : stockinfo.MinUnit);
                            var bankTransfer = T0QueryOporTsholdSetDataCenter.Instance.GetT0OperateExchangeCapitalByNo(orderitem.pd_no, orderitem.exch_group_no, orderitem.asset_acco_no);
                            T0SourceSumModel sumModel = T0SourceSumDataCenter.Instance.InfoData;
                            // With no sum model, double.MaxValue goes into ToWholeLots, which
                            // yields long.MaxValue, so the group-wide limit then has no effect.
                            double sumAvailAmt = ToWholeLots(sumModel?.avail_amt ?? double.MaxValue, orderitem.Last_price, stockinfo.MinUnit);
                            // With no bank transfer entry for this account the cap is
                            // long.MaxValue, so only the other caps apply.
                            double availAmt = bankTransfer == null ? long.MaxValue : ToWholeLots(bankTransfer.avail_amt, orderitem.Last_price, stockinfo.MinUnit);
                            // The quantity is capped in turn by buy_avail_qty, the account's
                            // transferred cash in whole lots and the summed available amount in
                            // whole lots; the smallest wins.
                            if (orderitem.margin_buy_avail_qty > orderitem.buy_avail_qty)
                            {
                                orderitem.margin_buy_avail_qty = orderitem.buy_avail_qty;
                            }
                            if (orderitem.margin_buy_avail_qty > availAmt)
                            {
                                orderitem.margin_buy_avail_qty = availAmt;
                            }
                            if (orderitem.margin_buy_avail_qty > sumAvailAmt)
                            {
                                orderitem.margin_buy_avail_qty = sumAvailAmt;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Merges one pushed source into T0SourceInfos by row_id and returns true only when a new
        /// row was added, which is the case where callers subscribe its quotes.
        /// </summary>
        private bool UpDateT0SourceInfo(T0SourceModel obj)
        {
            bool isUp = false;
            ChangeType type = ChangeType.NoChange;
            int stock_codeNo = 0;
            var find = T0SourceInfos.FirstOrDefault(o => o.row_id == obj.row_id);
            // An existing row either takes the new values or, if it no longer passes
            // FliterForSource, is removed and reported as Delete.
            if (find != null)
            {
                if (FliterForSource(obj))
                {
                    find.UpdateInfo(obj);
                }
                else
                {
                    // Removal is queued at Background priority, so the row leaves the grid after
                    // this method has returned and after the market value sum below is published.
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                    {
                        T0SourceInfos.Remove(find);
                    }), "UpDateT0SourceInfo");
                    type = ChangeType.Delete;
                    stock_codeNo = find.stock_code_no;
                }

            }
            else
            {
                // A new row must pass the filter and belong to the current operator; otherwise
                // nothing changes and false is returned.
                if (FliterForSource(obj) && obj.op_no == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    T0SourceModel additem = new T0SourceModel();
                    additem.Copy(obj);
                    // Invoke blocks until the UI thread has checked mother orders and added the
                    // row, so the row exists when the Add event is published.
                    Dispatcher.Invoke(new Action(()=> {
                        var list = TraderDataCenterManager.Instance.InStockTradingDataCenter.GeMotherOrderInfos();
                        if (list != null)
                        {
                            // Orders whose strategy_status is "b", "8" or "2" are ignored here, so
                            // only orders with another status lock the new row.
                            var tempList = list.Where(i => i.strategy_status != "b" && i.strategy_status != "8" && i.strategy_status != "2");
                            if (tempList != null)
                            {
                                var order = tempList.FirstOrDefault(i =>
                                i.strategy_oper_way == "91" &&
                                i.opor_no == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount) &&
                                i.stock_code == additem.StockCode &&
                                i.exch_no == additem.exch_no &&
                                i.pd_no == additem.pd_no &&
                                i.asset_acco_no == additem.asset_acco_no &&
                                i.exch_group_no == additem.exch_group_no);
                                if (order != null)
                                {
                                    additem.IsCanOrder = false;
                                }
                            }
                        }
                        T0SourceInfos.Add(additem);
                        // A newly added row is unselected, so a full selection becomes partial
                        // (null).
                        if (IsAllSelected == true) 
                        {
                            IsAllSelected = null;
                        }
                       
                    }), "UpDateT0SourceInfo");
                 
                 
                    type = ChangeType.Add;
                    stock_codeNo = additem.stock_code_no;
                    if (subQuotationCodes.FirstOrDefault(o =>
                                o.StockCodeNo == obj.stock_code_no) == null)
                    {
                        subQuotationCodes.Add(new SubQuotationCode(obj.StockInfo));
                    }
                    // recvUpdateSubCodes collects codes added during the current push, without
                    // duplicates, for the caller's single subscription call.
                    if (recvUpdateSubCodes.FirstOrDefault(o =>
                                o.StockCodeNo == obj.stock_code_no) == null)
                    {
                        recvUpdateSubCodes.Add(new SubQuotationCode(obj.StockInfo));
                    }
                    isUp = true;

                }
            }

            if (type != ChangeType.NoChange)
            {
                Commom.EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<T0SourceInfosChangeEventArg>>().Publish(new T0SourceInfosChangeEventArg() { ChangeType = type, StockCodeNo = stock_codeNo});
            }
            // The market value sum is republished on every call, even when nothing changed.
            T0SourceSumDataCenter.Instance.PublishSourceMarketValue(T0SourceInfos.Sum(p => p.SourceMarketValue));
            return isUp ;
        }


        /// <summary>
        /// Tri-state header checkbox value: true when every orderable row is selected, false when
        /// none are, null when some are.
        /// </summary>
        bool? isAllSelected = false;

         /// <summary>
         /// Every stock code ever subscribed for this grid, one entry per code, passed whole to
         /// SubQuotation on each full rebuild.
         /// </summary>
         List<SubQuotationCode> subQuotationCodes = new List<SubQuotationCode>();
        /// <summary>
        /// Codes added during the current push only; cleared at the start of each push handler.
        /// </summary>
        List<SubQuotationCode> recvUpdateSubCodes = new List<SubQuotationCode>();
        /// <summary>
        /// Overnight positions from the last successful query, handed to the order confirmation
        /// dialog.
        /// </summary>
        List<FunctdsecuL_6_122Model> LeavePosiList = new List<FunctdsecuL_6_122Model>();
        public bool? IsAllSelected
        {
            get
            {
                return isAllSelected;
            }
            set
            {
                // The equality check avoids calling SetProperty when the value is unchanged.
                if (isAllSelected != value)
                {
                    SetProperty(ref isAllSelected, value);
                }
            }
        }

        bool _FilterOutDeal;
        /// <summary>
        /// Hides sources whose WithOutDeal is "是" when true; each set rebuilds the list and saves
        /// the flag to config immediately.
        /// </summary>
        public bool FilterOutDeal
        {
            get
            {
                return _FilterOutDeal;
            }
            set
            {
                SetProperty(ref _FilterOutDeal, value);
                GetT0SourceInfos();
                ConfigCenter.Instance.SetConfigBool(configtype, "FilterOutDeal", FilterOutDeal);
                ConfigCenter.Instance.SaveConfig(configtype);
            }
        }

        private bool _ShowFinishedSource;
        /// <summary>
        /// When false, FliterForSource hides sources that are fully captured and released with no
        /// trading activity; each set rebuilds the list and saves the flag.
        /// </summary>
        public bool ShowFinishedSource
        {
            get
            {
                return _ShowFinishedSource;
            }
            set
            {
                SetProperty(ref _ShowFinishedSource, value);
                GetT0SourceInfos();
                ConfigCenter.Instance.SetConfigBool(configtype, "ShowFinishedSource", ShowFinishedSource);
                ConfigCenter.Instance.SaveConfig(configtype);
            }
        }
        ObservableCollection<T0SourceModel> t0sourceInfos = new ObservableCollection<T0SourceModel>();
        /// <summary>
        /// Bound row collection; the rebuild paths and quote-driven re-sorts replace it with a new
        /// instance instead of editing it, so listeners must react to the property change.
        /// </summary>
        public ObservableCollection<T0SourceModel> T0SourceInfos
        {
            get
            {
                return t0sourceInfos;
            }
            set
            {
                SetProperty(ref t0sourceInfos, value);
            }
        }

        ObservableCollection<T0SourceModel> _SelectT0SourceInfos = new ObservableCollection<T0SourceModel>();
        public ObservableCollection<T0SourceModel> SelectT0SourceInfos
        {
            get
            {
                return _SelectT0SourceInfos;
            }
            set
            {
                SetProperty(ref _SelectT0SourceInfos, value);
            }
        }

        /// <summary>
        /// Grid whose visible items drive DoOrder and DoChangeItem, and which column setup and
        /// export act on.
        /// </summary>
        RadGridView gridView;

        /// <summary>
        /// DoOrder, DoChangeItem, DoCustomColumn and ExportData read gridView, so the view must
        /// call this before those run.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            GridFieldManager.InitGridField("T0AlgorithmSourceInfoView", gridView);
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

        /// <summary>
        /// Opens the column settings dialog for this grid's layout key, the same key used by
        /// InitGridField.
        /// </summary>
        private void DoCustomColumn()
        {
            GridParamDlgViewModel vm = new GridParamDlgViewModel("T0AlgorithmSourceInfoView", gridView, null);
            ShowDialog<GridParamDlgView>(vm);
        }



        /// <summary>
        /// Quotation callback registered through SubQuotation; a null quote is ignored.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (obj == null)
            {
                return;
            }
            UpdatePositionProfitByQuotation(obj.stockData, obj.Code, obj.ExchangeNo);
        }
        /// <summary>
        /// Updates every row with this stock code whose exchange matches the quote or is 3 or 4,
        /// but only when the price moved, no price is set yet or the market value is still zero.
        /// </summary>
        private void UpdatePositionProfitByQuotation(StockLevelRealTimeData obj, string StockCode, int ExchangeNo)
        {
            if (T0SourceInfos == null)
            {
                return;
            }

            foreach (var item in T0SourceInfos.Where(p => p.StockCode == StockCode))
            {

                if (item.exch_no == ExchangeNo || item.exch_no == 3 || item.exch_no == 4)
                {
                    // Example: a row at 10.00 receiving 10.00 again is skipped unless its market
                    // value is still zero; a tick to 10.01 passes the 0.0001 tolerance and
                    // recomputes.
                    if (Math.Abs(item.Last_price - obj.Get_Last_price()) > 0.0001 || item.Last_price < 0.00001 || item.SourceMarketValue < 0.000001)
                    {
                        item.GetSourceMarketValue(obj);
                        item.Stock_gains = obj.Get_CalcGains();
                        // Seconds are counted from day of month, hour, minute and second; day 5 at
                        // 10:00:00 gives 5*86400 + 36000 = 468000.
                        TimeSpan ts = new TimeSpan(DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                        // Re-sorting and publishing the sum happen at most once per more than
                        // three seconds, however many quotes arrive.
                        if (ts.TotalSeconds - ViewUpdateTime > 3)
                        {
                            if (IsSorted == true)
                            {
                                // Assigning a new collection does not change the one the loop is
                                // enumerating, so the loop finishes over the old collection, whose
                                // rows are the same objects.
                                T0SourceInfos = new ObservableCollection<T0SourceModel>(T0SourceInfos.OrderBy(p => p.Stock_gains));
                            }
                            else if (IsSorted == false)
                            {
                                T0SourceInfos = new ObservableCollection<T0SourceModel>(T0SourceInfos.OrderByDescending(p => p.Stock_gains));
                            }
                            ViewUpdateTime = ts.TotalSeconds;
                            T0SourceSumDataCenter.Instance.PublishSourceMarketValue(T0SourceInfos.Sum(p => p.SourceMarketValue));
                        }
                        
                        StockCodeInfo stockcodeinfo = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                        if (stockcodeinfo != null)
                        {
                            // A zero margin_buy_avail is filled from the margin helper's latest
                            // update list, matched by asset account, exchange group and product,
                            // or set to 0 when none match.
                            if (item.margin_buy_avail < 0.000001)
                            {
                                var availItem = DataCenter.RzrqAvailableMarginHelper.AvailableMarginHelper.GetUpdateList().FirstOrDefault(o =>
                                    o.AssetAccoNo == item.asset_acco_no &&
                                    o.Exch_group_No == item.exch_group_no &&
                                    o.Product_No == item.pd_no
                                );
                                item.margin_buy_avail = availItem == null ? 0 : availItem.OrderAvailable;
                            }
                            // Same whole-lot margin quantity as in
                            // AvailableMarginHelper_AvailableMarginUpdate: margin / level (1 if
                            // zero) / price / lot (100 if zero), truncated, times lot.
                            item.margin_buy_avail_qty = (long)(item.margin_buy_avail / (item.FinaMarginLevel == 0 ? 1 : item.FinaMarginLevel) / item.Last_price / (stockcodeinfo.MinUnit == 0 ? 100 : stockcodeinfo.MinUnit)) * (stockcodeinfo.MinUnit == 0 ? 100 : stockcodeinfo.MinUnit);

                            var bankTransfer = T0QueryOporTsholdSetDataCenter.Instance.GetT0OperateExchangeCapitalByNo(item.pd_no, item.exch_group_no, item.asset_acco_no);
                            T0SourceSumModel sumModel = T0SourceSumDataCenter.Instance.InfoData;
                            double sumAvailAmt = ToWholeLots(sumModel?.avail_amt ?? double.MaxValue, item.Last_price, stockcodeinfo.MinUnit);
                            double availAmt = bankTransfer == null ? long.MaxValue : ToWholeLots(bankTransfer.avail_amt, item.Last_price, stockcodeinfo.MinUnit);
                            // Caps applied in order: buy_avail_qty, the account's transferred cash
                            // in lots, then the summed available amount in lots.
                            if (item.margin_buy_avail_qty > item.buy_avail_qty)
                            {
                                item.margin_buy_avail_qty = item.buy_avail_qty;
                            }
                            if (item.margin_buy_avail_qty > availAmt)
                            {
                                item.margin_buy_avail_qty = availAmt;
                            }
                            if (item.margin_buy_avail_qty > sumAvailAmt)
                            {
                                item.margin_buy_avail_qty = sumAvailAmt;
                            }
                        }
                    }
                }
            }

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

        /// <summary>
        /// Exports the grid's contents through the shared export helper.
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper exportHelper = new GridViewExportHelper();
            exportHelper.Export(this.gridView, this);
        }

        ICommand _OrderCommand;
        public ICommand OrderCommand
        {
            get
            {
                if (_OrderCommand == null)
                {
                    _OrderCommand = new DelegateCommand(DoOrder);
                }
                return _OrderCommand;
            }
        }
        /// <summary>
        /// Fills missing prices for the selected orderable rows, then opens the order confirmation
        /// dialog for the selected rows.
        /// </summary>
        private void DoOrder()
        {
            if (T0SourceInfos == null)
            {
                Alert("请选择券源");
                return;
            }

            // At least one row must be both selected and orderable, otherwise the user is asked to
            // choose a source and nothing is sent.
            if (T0SourceInfos.Where(i => i.IsSelect == true && i.IsCanOrder == true).Count() == 0)
            {
                Alert("请选择券源");
                return;
            }

            T0AlgorithmOrderConfirmDlgViewModel vm = new T0AlgorithmOrderConfirmDlgViewModel(this.strategy_exec_broker);


            List<T0SourceModel> sources = new List<T0SourceModel>();
            List<string> subStockCodeStrs = new List<string>();
            string subStockCodeStr = "";
            int subStockCodeStrCount = 0;

            // Rows are taken from the grid's items, so the dialog gets them in the grid's
            // displayed order and only rows the grid currently shows.
            if (gridView.Items != null)
            {
                foreach (var item in gridView.Items)
                {
                    T0SourceModel order = item as T0SourceModel;
                    sources.Add(order);
                   
                }
            }

            List<T0SourceModel> noPriceList = new List<T0SourceModel>();

            // Zero-price rows are batched as stock_code_no values joined by ";". The counter rises
            // before the code is appended, so the first batch holds 299 codes and later batches
            // 300.
            foreach (var item in sources.Where(i => i.IsSelect == true && i.IsCanOrder == true).ToList())
            {
                if (item.Last_price == 0)
                {
                    noPriceList.Add(item);
                    subStockCodeStrCount = subStockCodeStrCount + 1;
                    if (subStockCodeStrCount == 300)
                    {
                        subStockCodeStrs.Add(subStockCodeStr);
                        subStockCodeStrCount = 0;
                        subStockCodeStr = "";
                    }

                    subStockCodeStr = subStockCodeStr + item.stock_code_no + ";";
                }
            }
            // The last partial batch is kept only when it holds at least one code.
            if (!string.IsNullOrWhiteSpace(subStockCodeStr))
            {
                subStockCodeStrs.Add(subStockCodeStr);
            }

            if (subStockCodeStrs.Count > 0)
            {
                foreach (var subStockCodeStrItem in subStockCodeStrs)
                {
                    LDFastMessageAdapter unpacker = null;
                    Operator info = OperatorManager.Instance.GetOperatorInfo();
                    ReqFuncpubL_1_77DTO req = new ReqFuncpubL_1_77DTO(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                    req.stock_code_no_str = subStockCodeStrItem;
                    string strMsg = "";
                    // Each batch is a synchronous price query; a failed batch is only logged and
                    // its rows keep a zero price.
                    if (info.TradeLogic.SyncSend(req, ref strMsg, ref unpacker, 1000))
                    {
                        var stockPrice = BaseSecuData.GetFuncpubL_1_77Models(req, unpacker);
                        if (stockPrice != null && stockPrice.Count > 0 && noPriceList.Count > 0)
                        {
                            foreach (var noPriceItem in noPriceList)
                            {
                                var item = stockPrice.FirstOrDefault(i => i.stock_code_no == noPriceItem.stock_code_no);
                                if (item != null)
                                {
                                    // The fetched price is written onto the row itself, so the
                                    // grid shows it too.
                                    noPriceItem.Last_price = item.last_price;
                                }
                            }
                        }
                        unpacker.FreeMsg();
                    }
                    else
                    {

                        Commom.LogHelper.Logger.Debug(req.ErrorMessage);
                    }
                }
            }


            // Every selected row in grid order goes to the dialog together with the overnight
            // positions.
            vm.ShowOrderInfoRsps(sources.Where(i => i.IsSelect == true).ToList(), LeavePosiList);
            var dialogResult = ShowDialog<T0AlgorithmOrderConfirmDlgView>(vm);
            if (dialogResult != true)
            {
                return;
            }
            // Only a confirmed dialog resets the header checkbox; a cancel keeps the selection.
            this.IsAllSelected = false;
        }

        /// <summary>
        /// Synchronously queries a stock's last price by exchange and code, returning the first
        /// row's price, or 0 when the request fails or returns nothing.
        /// </summary>
        double QueryQutationPrice(int exch_no, string stockCode)
        {
            Operator info = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_1_74DTO req = new ReqFuncpubL_1_74DTO(info.CommonDTO);
            req.stock_code = stockCode;
            req.exch_no = exch_no;
            string strMsg = null;
            double price = 0;
            LDFastMessageAdapter unpacker = null;
            if (info.TradeLogic.SyncSend(req, ref strMsg, ref unpacker, 5000))
            {
                List<FuncpubL_1_74Model> list = BaseSecuData.GetFuncpubL_1_74Models(req, unpacker);
                if (list != null && list.Count > 0)
                {
                    price = list.First().last_price;
                }
                unpacker.FreeMsg();
            }
            else
            {
                Commom.LogHelper.Logger.Debug(req.ErrorMessage);
            }

            return price;
        }

        ICommand setParamCommand = null;
        public ICommand SetParamCommand
        {
            get
            {
                if (setParamCommand == null)
                {
                    setParamCommand = new DelegateCommand(DoSetParam);
                }

                return setParamCommand;
            }
        }

        /// <summary>
        /// Optional callback run after the parameter dialog is confirmed, before the panel-wide
        /// event is published.
        /// </summary>
        public Action OnReSetParam = null;

        /// <summary>
        /// Opens the algorithm parameter dialog and, on confirm only, notifies OnReSetParam and
        /// then every listener of ReSetParamForPanelArgs.
        /// </summary>
        private void DoSetParam()
        {
            T0AlgorithmSetParmViewModel vm = new T0AlgorithmSetParmViewModel();
            var dlgRet = ShowDialog<T0AlgorithmSetParmView>(vm);
            if (dlgRet == true)
            {
                if (OnReSetParam != null)
                {
                    OnReSetParam();
                }
                EventAggregator.GetEvent<PubSubEvent<ReSetParamForPanelArgs>>().Publish(new ReSetParamForPanelArgs());
            }
        }

        /// <summary>
        /// Decides whether a source belongs in the grid; any failed rule returns false. The checks
        /// are the exchange, type, the WithOutDeal flag, a positive source quantity, the finished
        /// state, an existing unfrozen account and the deleted flag.
        /// </summary>
        private bool FliterForSource(T0SourceModel item)
        {
            if (item.exch_no == 5)
            {
                return false;
            }
            if (item.Stock_type != 1) //非融券券源
            {
                return false;
            }
            if (this.FilterOutDeal)
            {
                if (item.WithOutDeal == "是")
                {
                    return false;
                }
            }
            double diff_qty = Math.Abs(item.diff_qty);
            double strike_releas_qty = item.strike_releas_qty;
            double strike_capt_qty = item.strike_capt_qty;
            // Sources with no stock quantity (0.0001 or less) are always hidden.
            if (item.source_stock_qty <= 0.0001)
            {
                return false;
            }
            if (this.ShowFinishedSource != true)
            {
                // Hidden as finished when captured and released quantities both reach the source
                // quantity and neither trade capture nor trade release quantity is above 0.001.
                if (strike_capt_qty >= item.source_stock_qty && item.source_stock_qty <= strike_releas_qty && item.trade_capt_qty < 0.001 && item.trade_releas_qty < 0.001)
                {
                    return false;
                }
            }
            // The source's account is looked up by product, asset account and exchange group; a
            // missing or frozen account hides the source.
            var acctinfo = AccountDC.Ins.FastFindFirst(new AccountKey(item.pd_no, item.asset_acco_no, item.exch_group_no));
            if (acctinfo == null || acctinfo.IsFrozen == true)
            {
                return false;
            }
            if (item.IsDeleted == true)
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Converts an amount into a share count in whole lots. Example: 10550 / 10 / 100 = 10.55
        /// lots, giving 1000 shares. A zero price or lot gives NaN or infinity, and the result is
        /// long.MaxValue, which leaves that cap with no effect.
        /// </summary>
        private static double ToWholeLots(double amt, double price, double minUnit)
        {
            double lots = amt / price / minUnit;
            if (double.IsNaN(lots) || lots >= long.MaxValue)
            {
                return long.MaxValue;
            }
            return ((long)lots) * minUnit;
        }

        /// <summary>
        /// Sets FinaMarginLevel from the margin level table, going from the most specific match to
        /// the broadest; without a pass number for the asset account, or without any match, the
        /// level is left unchanged.
        /// </summary>
        private void GetMarginLevel(T0SourceModel item)
        {
            var passno = DataCenter.RzrqAvailableMarginHelper.AvailableMarginHelper.PassNoList.FirstOrDefault(o =>
                        o.asset_acco_no == item.asset_acco_no

                    );
            if (passno != null)
            {
                var oper = OperatorManager.Instance.GetOperatorInfo();
                // First choice: a row for this company, pass, exchange and stock.
                var model = DataCenter.RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o =>
                    o.co_no == oper.CommonDTO.opor_co_no
                    && o.pass_no == passno.pass_no
                    && o.exch_no == item.exch_no
                    && o.stock_code_no == item.stock_code_no
                );

                if (model == null)
                {
                    // Next, the same pass, exchange and stock for any company, then rows with
                    // stock_code_no 0 for this pass, first for this company and then for any
                    // company.
                    model = DataCenter.RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o =>
                    o.pass_no == passno.pass_no
                    && o.exch_no == item.exch_no
                    && o.stock_code_no == item.stock_code_no
                    );

                    if (model == null)
                    {
                        model = DataCenter.RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o =>
                                o.co_no == oper.CommonDTO.opor_co_no
                                && o.pass_no == passno.pass_no
                                && o.exch_no == item.exch_no
                                && o.stock_code_no == 0
                            );

                        if (model == null)
                        {
                            model = DataCenter.RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o =>
                                o.pass_no == passno.pass_no
                                && o.exch_no == item.exch_no
                                && o.stock_code_no == 0
                            );
                        }
                    }

                    if (model == null)
                    {
                        // Still nothing: rows matched on exchange alone, in the order company with
                        // stock_code_no 0, then this stock, then stock_code_no 0 with no other
                        // condition.
                        model = DataCenter.RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o =>
                            o.co_no == oper.CommonDTO.opor_co_no
                            && o.exch_no == item.exch_no
                            && o.stock_code_no == 0
                        );
                        if (model == null)
                        {
                            model = DataCenter.RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o =>
                            o.exch_no == item.exch_no
                            && o.stock_code_no == item.stock_code_no
                            );

                            if (model == null)
                            {
                                model = DataCenter.RzrqAvailableMarginHelper.AvailableMarginHelper.MarginLevelList.FirstOrDefault(o =>
                                o.exch_no == item.exch_no
                                && o.stock_code_no == 0
                                );
                            }
                        }

                    }
                }


                if (model != null)
                {
                    item.FinaMarginLevel = model.fina_marg_ratio;
                }
            }
        }


        /// <summary>
        /// Applies the header checkbox: true selects only orderable rows, false clears every row,
        /// and null changes nothing.
        /// </summary>
        public void DoChangeAll(bool? allselect)
        {
            if (T0SourceInfos != null)
            {
                if (allselect == true)
                {
                    foreach (var item in this.T0SourceInfos)
                    {
                        if (item.IsCanOrder == true)
                        {
                            item.IsSelect = true;
                        }
                    }
                }
                else if (allselect == false)
                {
                    foreach (var item in this.T0SourceInfos)
                    {
                        item.IsSelect = false;
                    }
                }
            }
        }

        /// <summary>
        /// Derives the header checkbox from the grid's rows: false when none are selected, true
        /// when the selected count equals the orderable count, otherwise null. Example: 5 rows, 3
        /// orderable, 3 selected gives true.
        /// </summary>
        public void DoChangeItem(bool? allselect)
        {
            if (gridView.Items != null)
            {
                List<T0SourceModel> list = new List<T0SourceModel>();
                foreach (var item in gridView.Items)
                {
                    T0SourceModel order = item as T0SourceModel;
                    list.Add(order);
                }
                int cancount = list.Where(p => p.IsCanOrder == true).Count();
                if (list.Where(p => p.IsSelect == true).Count() == 0)
                {
                    this.IsAllSelected = false;
                }
                else if (cancount == list.Where(p => p.IsSelect == true).Count())
                {
                    this.IsAllSelected = true;
                }
                else
                {
                    this.IsAllSelected = null;
                }
            }

        }

        /// <summary>
        /// Locks every row with a matching "91" order from this operator on the same stock,
        /// exchange, product, asset account and exchange group whose status is not "b", "8" or "2".
        /// Rows are only locked here, never unlocked.
        /// </summary>
        private void GetStrategyInfos()
        {
            List<MotherOrderModel> list = new List<MotherOrderModel>();

            var orderList = TraderDataCenterManager.Instance.InStockTradingDataCenter.GeMotherOrderInfos();

            if (orderList != null)
            {
                var tempList = orderList.Where(i => i.strategy_status != "b" && i.strategy_status != "8" && i.strategy_status != "2");
                if (this.T0SourceInfos != null && tempList != null)
                {
                    foreach (var item in this.T0SourceInfos)
                    {
                        var order = tempList.FirstOrDefault(i =>
                        i.strategy_oper_way == "91" &&
                        i.opor_no == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount) &&
                        i.stock_code == item.StockCode &&
                        i.exch_no == item.exch_no &&
                        i.pd_no == item.pd_no &&
                        i.asset_acco_no == item.asset_acco_no &&
                        i.exch_group_no == item.exch_group_no);

                        if (order != null)
                        {
                            item.IsCanOrder = false;
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Applies a newly added "91" order to the matching rows: status "b", "8" or "2" makes them
        /// orderable again, while any other status deselects and locks them.
        /// </summary>
        private void InStockTradingDataCenter_OnMotherOrderInfoAdd(MotherOrderModel obj)
        {
            myDispatachInvoke(() => {
                if (obj.strategy_oper_way != "91")
                {
                    return;
                }

                if (this.T0SourceInfos != null)
                {
                    foreach (var item in this.T0SourceInfos)
                    {
                        if (obj.opor_no == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount) &&
                            obj.stock_code == item.StockCode &&
                            obj.exch_no == item.exch_no &&
                            obj.pd_no == item.pd_no &&
                            obj.asset_acco_no == item.asset_acco_no &&
                            obj.exch_group_no == item.exch_group_no)
                        {
                            if ((obj.strategy_status == "b" || obj.strategy_status == "8" || obj.strategy_status == "2"))
                            {
                                item.IsCanOrder = true;
                            }
                            else
                            {
                                item.IsSelect = false;
                                item.IsCanOrder = false;
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Same matching as the add handler; an unlock also turns a full header selection into
        /// partial, and a lock leaves the row's selection as it is.
        /// </summary>
        private void InStockTradingDataCenter_OnMotherOrderInfoUpdate(MotherOrderModel obj)
        {
            myDispatachInvoke(() => {
                if (obj.strategy_oper_way != "91")
                {
                    return;
                }

                if (this.T0SourceInfos != null)
                {
                    foreach (var item in this.T0SourceInfos)
                    {
                        if (obj.opor_no == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount) &&
                            obj.stock_code == item.StockCode &&
                            obj.exch_no == item.exch_no &&
                            obj.pd_no == item.pd_no &&
                            obj.asset_acco_no == item.asset_acco_no &&
                            obj.exch_group_no == item.exch_group_no)
                        {
                            if ((obj.strategy_status == "b" || obj.strategy_status == "8" || obj.strategy_status == "2"))
                            {
                                item.IsCanOrder = true;
                                if (this.IsAllSelected == true)
                                {
                                    this.IsAllSelected = null;
                                }

                            }
                            else
                            {
                                item.IsCanOrder = false;
                            }
                        }
                    }
                }

            });
        }

        /// <summary>
        /// Starts an asynchronous server query of T0 sources; the reply rebuilds the grid in
        /// Instance_OnT0SourceQueryReceived.
        /// </summary>
        public void LoadT0SourceInfo()
        {
            Operator info = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_6_1DTO req = new ReqFunctdsecuL_6_1DTO(info.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            string strMsg;
            info.TradeLogic.AsyncSend(req, out strMsg, Instance_OnT0SourceQueryReceived, 5000);
        }

        /// <summary>
        /// Builds the row list from the server reply with the same filters as GetT0SourceInfos,
        /// except that the margin level is set on the copy rather than on the source model.
        /// </summary>
        void Instance_OnT0SourceQueryReceived(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnT0SourceQueryReceived;
            if (req.IsSuccess)
            {
                var item = TrdSecuT0.GetFunctdsecuL_6_1Models(req, unpacker);
                ObservableCollection<T0SourceModel> T0SourceList = new ObservableCollection<T0SourceModel>();
                ChangeType type = ChangeType.NoChange;
                List<int> stock_codeNos = new List<int>();

                if (item != null)
                {
                    foreach (var i in item)
                    {
                        T0SourceModel model = new T0SourceModel(i);
                        if (FilterAccountHelper.filterOrderAccountByPdNo(model.pd_no) && FliterForSource(model) && i.opor_no == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                        {

                            var source_item = new T0SourceModel();
                            source_item.Copy(model);
                            GetMarginLevel(source_item);
                            T0SourceList.Add(source_item);
                            source_item.GetQuotUpdateMarketValue();
                            type = ChangeType.Update;
                            stock_codeNos.Add(source_item.stock_code_no);
                            if (subQuotationCodes.FirstOrDefault(o =>
                                o.StockCodeNo == model.stock_code_no) == null)
                            {
                                subQuotationCodes.Add(new SubQuotationCode(model.StockInfo));
                            }
                        }
                    }
                }
                // As in GetT0SourceInfos, the collection swap and order lookup run on the
                // dispatcher after the change event below is published.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    T0SourceInfos = new ObservableCollection<T0SourceModel>(T0SourceList);
                    QuotationDataCenter.Instance.SubQuotation(subQuotationCodes, this);
                    T0SourceSumDataCenter.Instance.PublishSourceMarketValue(T0SourceInfos.Sum(p => p.SourceMarketValue));
                    if (T0SourceInfos.Count() > 0)
                    {
                        // Runs a synchronous order query on the UI thread, which sets IsCanOrder
                        // for every row.
                        LoadT0AlgorithmMothorOrder();
                    }
                }), "Instance_OnT0SourceQueryReceived");

                if (type != ChangeType.NoChange)
                {
                    Commom.EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<T0SourceInfosChangeEventArg>>().Publish(new T0SourceInfosChangeEventArg() { ChangeType = ChangeType.Update, StockCodeNoList = stock_codeNos });
                }

            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage("tdsecuL.11.101:查询策略失败！");
            }
        }

        /// <summary>
        /// Synchronously queries "91" strategies with strategy_deal_kind 1 and sets IsCanOrder on
        /// each row from the orders matching its operator, stock, exchange, product and accounts.
        /// </summary>
        public void LoadT0AlgorithmMothorOrder()
        {
            string strMsg = null;
            var oper = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_11_101DTO req = new ReqFunctdsecuL_11_101DTO(oper.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.strategy_oper_way = "91";
            req.strategy_deal_kind = 1;
            LDFastMessageAdapter unpacker = null;
            if (oper.TradeLogic.SyncSend(req, ref strMsg, ref unpacker, 5000))
            {
                if (req.IsSuccess)
                {
                    var listDatas = TrdSecuStrategy.GetFunctdsecuL_11_101Models(req, unpacker);
                    if (listDatas != null)
                    {
                        foreach (var item in this.T0SourceInfos)
                        {
                            var info = listDatas.Where(i =>
                            i.opor_no == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount) &&
                            i.stock_code == item.StockCode &&
                            i.exch_no == item.exch_no &&
                            i.pd_no == item.pd_no &&
                            i.asset_acco_no == item.asset_acco_no &&
                            i.exch_group_no == item.exch_group_no
                            );
                            // No match makes the row orderable; one match sets it from that
                            // order's status.
                            if (info != null && info.Count() > 0)
                            {
                                // With several matches the row is locked if any has a status other
                                // than "b", "8" or "2"; if none does, IsCanOrder keeps its current
                                // value.
                                if (info.Count() > 1)
                                {
                                    foreach (var i in info)
                                    {
                                        if (i.strategy_status != "b" && i.strategy_status != "8" && i.strategy_status != "2")
                                        {
                                            item.IsCanOrder = false;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    if (info.FirstOrDefault().strategy_status != "b" && info.FirstOrDefault().strategy_status != "8" && info.FirstOrDefault().strategy_status != "2")
                                    {
                                        item.IsCanOrder = false;
                                    }
                                    else
                                    {
                                        item.IsCanOrder = true;
                                    }
                                }
                            }
                            else
                            {
                                item.IsCanOrder = true;
                            }
                        }
                    }
                }
                else
                {
                    MessageLogCenter.Instance.AddErrorMessage("tdsecuL.11.101:查询策略失败！");
                    Alert(strMsg);
                }
                // The message buffer is released after a successful send, whether or not the reply
                // reported success.
                unpacker.FreeMsg();

            }
        }

        /// <summary>
        /// Stores a strategy query reply in listDatas, which FindCannotOrderSourceInfo reads; on
        /// failure listDatas keeps its previous contents.
        /// </summary>
        void Instance_OnQueryReceived(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnQueryReceived;
            if (req.IsSuccess)
            {
                if (listDatas != null)
                {
                    listDatas.Clear();
                }
                else
                {
                    listDatas = new List<FunctdsecuL_11_101Model>();
                }
                listDatas = TrdSecuStrategy.GetFunctdsecuL_11_101Models(req, unpacker);
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage("tdsecuL.11.101:查询策略失败！");
            }
        }

        /// <summary>
        /// Strategy records read by FindCannotOrderSourceInfo, filled by Instance_OnQueryReceived.
        /// </summary>
        List<FunctdsecuL_11_101Model> listDatas = new List<FunctdsecuL_11_101Model>();

        ICommand refurbishCommand = null;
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
        /// Asks the trading data center to re-query T0 sources, instead of calling this class's
        /// LoadT0SourceInfo.
        /// </summary>
        public void DoRefurbish()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryT0SourceInfo();
        }

        /// <summary>
        /// Locks every row with any matching record in listDatas, whatever that record's status.
        /// </summary>
        public void FindCannotOrderSourceInfo()
        {

            if (T0SourceInfos != null && listDatas != null)
            {

                foreach (var item in this.T0SourceInfos)
                {
                    var info = listDatas.FirstOrDefault(i =>
                            i.opor_no == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount) &&
                            i.stock_code == item.StockCode &&
                            i.exch_no == item.exch_no &&
                            i.pd_no == item.pd_no &&
                            i.asset_acco_no == item.asset_acco_no &&
                            i.exch_group_no == item.exch_group_no);
                    if (info != null)
                    {
                        item.IsCanOrder = false;
                    }

                }
            }

        }



        /// <summary>
        /// Writes both filter flags to config and saves it, so the current values persist when the
        /// view closes.
        /// </summary>
        private void ForceToSave()
        {
            ConfigCenter.Instance.SetConfigBool(configtype, "FilterOutDeal", FilterOutDeal);
            ConfigCenter.Instance.SetConfigBool(configtype, "ShowFinishedSource", ShowFinishedSource);

            ConfigCenter.Instance.SaveConfig(configtype);
        }


        /// <summary>
        /// Detaches the seven data center and margin handlers registered in Init, drops this
        /// callback's quotation subscriptions and saves settings before base cleanup.
        /// </summary>
        public override void UnInit()
        {
           
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0SourceInfoRecevied -= InStockTradingDataCenter_OnT0SourceInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0SourceInfoUpdate -= InStockTradingDataCenter_OnT0SourceInfoUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0ExchSourceInfoUpdate -= InStockTradingDataCenter_OnT0ExchSourceInfoUpdate;
            DataCenter.RzrqAvailableMarginHelper.AvailableMarginHelper.AvailableMarginUpdate -= AvailableMarginHelper_AvailableMarginUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoAdd -= InStockTradingDataCenter_OnMotherOrderInfoAdd;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoUpdate -= InStockTradingDataCenter_OnMotherOrderInfoUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnMotherOrderInfoQuery -= InStockTradingDataCenter_OnMotherOrderInfoQuery;
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            ForceToSave();
            base.UnInit();
        }

        /// <summary>
        /// Checked by Init; when it is false Init returns after initializing the sum data center,
        /// without subscribing handlers again.
        /// </summary>
        bool isfirstinit = true;
    }
}
