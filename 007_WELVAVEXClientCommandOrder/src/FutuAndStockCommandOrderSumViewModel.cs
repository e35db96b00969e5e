/*
 * Builds and maintains a grid of futures-spot hedging commands, one row per command batch number,
 * by merging a futures summary record and a stock summary record that share that batch number and
 * carry operation way "76". Rows are first built from the trading data centers' cached summaries.
 * After that they are patched by the data centers' received and update events. Each patch
 * recomputes the combined quantities, a status code from GetCommandStatus and whether the row
 * stays visible according to NeedRemove. It then sends a per-batch query whose reply, like the
 * hedging basket events, fills the basket, base-difference and pankou columns. The check-box
 * filters are loaded from and saved to a server template under configtype, and totals of futures
 * and spot deal value are re-summed after each event.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Data;
using WELVAVEX.Client.Util;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// 期货现货指令汇总-
    /// </summary>
    public class FutuAndStockCommandOrderSumViewModel : LDWindowViewModel
    {
        #region --------------Binding Property-------------------

        /// <summary>
        /// Row key is CommandBatchNo. When a row is added, the update methods replace the whole
        /// collection with a sorted copy. Views must therefore bind through this property, whose
        /// SetProperty raises the change, rather than hold on to the old instance.
        /// </summary>
        private ObservableCollection<FutuSpotCommandSumModel> _FutuSpotSumCommandList = new ObservableCollection<FutuSpotCommandSumModel>();
        /// <summary>
        /// 期现对冲汇总指令列表
        /// </summary>
        public ObservableCollection<FutuSpotCommandSumModel> FutuSpotSumCommandList
        {
            get { return _FutuSpotSumCommandList; }
            set
            {
                SetProperty(ref _FutuSpotSumCommandList,value);
            }
        }

        /// <summary>
        /// Read by SelectionDoubleClick; while it is null a double-click publishes nothing.
        /// </summary>
        private FutuSpotCommandSumModel _SelectedFutuSpotSumCommand = null;
        /// <summary>
        /// 期现对冲汇总指令选中
        /// </summary>
        public FutuSpotCommandSumModel SelectedFutuSpotSumCommand
        {
            get { return _SelectedFutuSpotSumCommand; }
            set
            {
                SetProperty(ref _SelectedFutuSpotSumCommand,value);
            }
        }

        /// <summary>
        /// Read by SelectionChanged on a thread-pool task, which copies each row's CommandBatchNo
        /// into the published event.
        /// </summary>
        private ObservableCollection<FutuSpotCommandSumModel> _SelectedFutuSpotSumCommands = new ObservableCollection<FutuSpotCommandSumModel>();
        /// <summary>
        /// 期现对冲汇总指令被选中的列表
        /// </summary>
        public ObservableCollection<FutuSpotCommandSumModel> SelectedFutuSpotSumCommands
        {
            get { return _SelectedFutuSpotSumCommands; }
            set
            {
                SetProperty(ref _SelectedFutuSpotSumCommands,value);
            }
        }

        /// <summary>
        /// Like the other status flags, this one is read by NeedRemove only while a row is built or
        /// patched. Toggling it does not re-filter rows already shown until a refresh rebuilds the
        /// list or the next update for that batch arrives. When false, status "3" rows with an
        /// unfilled leg are hidden.
        /// </summary>
        private bool _IsTradExeCheck = false;
        /// <summary>
        /// 是否交易中
        /// </summary>
        public bool IsTradExeCheck
        {
            get { return _IsTradExeCheck; }
            set { SetProperty(ref _IsTradExeCheck,value);}
        }

        /// <summary>
        /// When false, NeedRemove hides rows whose futures and spot legs are both fully filled.
        /// </summary>
        private bool _IsTradDoneCheck = false;
        /// <summary>
        /// 是否完成
        /// </summary>
        public bool IsTradDoneCheck
        {
            get { return _IsTradDoneCheck; }
            set { SetProperty(ref _IsTradDoneCheck,value);}
        }

        /// <summary>
        /// When false, NeedRemove hides rows in status "6", and rows in status "5" whose cancelled
        /// plus filled quantities cover the whole command.
        /// </summary>
        private bool _IsTradCancelCheck = false;
        /// <summary>
        /// 是否已撤
        /// </summary>
        public bool IsTradCancelCheck
        {
            get { return _IsTradCancelCheck; }
            set { SetProperty(ref _IsTradCancelCheck,value);}
        }

        private bool _IsTradSomeCancelCheck = false;
        /// <summary>
        /// 是否部分撤单
        /// </summary>
        public bool IsTradSomeCancelCheck
        {
            get{return _IsTradSomeCancelCheck;}
            set{SetProperty(ref _IsTradSomeCancelCheck,value);}
        }

        /// <summary>
        ///  模板价-基差
        /// </summary>
        private double _TemplateBaseDiff = 0d;
        public double TemplateBaseDiff
        {
            get { return _TemplateBaseDiff; }
            set { SetProperty(ref _TemplateBaseDiff, value); }
        }

        /// <summary>
        /// 敞口
        /// </summary>
        private double _Exposure = 0.0;
        public double Exposure
        {
            get { return this._Exposure; }
            set { this.SetProperty<double>(ref this._Exposure, value, "Exposure"); }
        }

        /// <summary>
        /// 期货市值
        /// </summary>
        private double _FuturesMarketValue = 0.0;
        public double FuturesMarketValue
        {
            get { return this._FuturesMarketValue; }
            set { this.SetProperty<double>(ref this._FuturesMarketValue, value, "FuturesMarketValue"); }
        }

        /// <summary>
        /// 市场市值
        /// </summary>
        private double _SportMarketValue = 0.0;
        public double SportMarketValue
        {
            get { return this._SportMarketValue; }
            set { this.SetProperty<double>(ref this._SportMarketValue, value, "SportMarketValue"); }
        }


        /// <summary>
        /// Set only by GetTraderAmt, as the sum of FutuDealMarketValue over the rows currently in
        /// the list.
        /// </summary>
        private double _totalFutuCommAmt = 0.0;
        /// <summary>
        /// 累计总期货
        /// </summary>
        public double TotalFutuCommAmt
        {
            get { return _totalFutuCommAmt; }
            set { SetProperty(ref _totalFutuCommAmt, value); }
        }
        private double _totalSpotCommAmt = 0.0;
        /// <summary>
        /// 累计总现货
        /// </summary>
        public double TotalSpotCommAmt
        {
            get { return _totalSpotCommAmt; }
            set { SetProperty(ref _totalSpotCommAmt, value); }
        }
        /// <summary>
        /// Set by GetTraderAmt to the futures total minus the spot total.
        /// </summary>
        private double _totalNettingAmt = 0.0;
        /// <summary>
        /// 累计净值
        /// </summary>
        public double TotalNettingCommAmt
        {
            get { return _totalNettingAmt; }
            set { SetProperty(ref _totalNettingAmt, value); }
        }
        #endregion 绑定属性

        /// <summary>
        /// Set by SetRadGridView. The column dialog and the export command both work on this grid,
        /// so SetRadGridView has to run before either command is used.
        /// </summary>
        private RadGridView gridView;
        private ICommand _CustomColumnsCommand;
        private ICommand _ExportDataCommand;

        /// <summary>
        /// The instance created here is replaced in the constructor by whatever
        /// SetupTemplateHelper.LoadFromServer returns. IntSetConfig skips a null result.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Key under which the template is both loaded and saved; the two calls must use the same
        /// value for the flags to round-trip.
        /// </summary>
        ConfigType configtype = ConfigType.T9001010101;
        /// <summary>
        /// 构造函数
        /// </summary>
        public FutuAndStockCommandOrderSumViewModel()
        {
            // Order matters here. The flags are applied before GetAllSumCommandList because
            // NeedRemove reads them while the initial rows are built, and the totals are computed
            // only after the rows exist.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            //订阅强制保存
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);

            // Builds rows from data already cached in the data centers before the push events are
            // hooked up.
            GetAllSumCommandList();

            // The data centers are reached through the shared TraderDataCenterManager.Instance, so
            // these subscriptions keep this view model referenced. UnInit removes each one with
            // the same handler.
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandSumInfoRecevied += Instance_OnFutuCommandSumInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandSumInfoUpdate += Instance_OnFutuCommandSumInfoUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoRecevied += Instance_OnSpotCommandSumInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoUpdate += Instance_OnSpotCommandSumInfoUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnHedgingBasketInfoUpdate += Instance_OnHedgingBasketInfoUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnHedgingBasketInfoRecevied += Instance_OnHedgingBasketInfoRecevied;

            // Initial totals over the rows just built.
            this.GetTraderAmt();
        }

        /// <summary>
        /// 第一次加载数据，获取汇总指令
        /// </summary>
        private void GetAllSumCommandList()
        {
            // The list is rebuilt from the cached summaries only; no server query is made here.
            // Futures records are processed first, so each matching spot record is then merged
            // into an existing row. A spot record whose batch has no row yet creates its own row
            // and looks up the futures summary itself.
            FutuSpotSumCommandList.Clear();

            //获取到汇总指令中的期货的所有记录
            List<FutuCommandSumInfoModel> futuinfo =
                TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandSumInfo().Where(o => o.comm_oper_way == "76").ToList();
            foreach (var item in futuinfo)
            {
                // Each record goes through the same path as a pushed update, so filtering and the
                // per-batch basket query apply here too.
                UpdateFutuSumCommandInfo(item);
            }

            //获取汇总记录中的现货
            List<StockCommandSumInfoModel> stockinfo =
                TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockCommandSumInfo().Where(o => o.Command_oper_way == "76").ToList();
            foreach (var item in stockinfo)
            {
                UpdateSpotSumCommandInfo(item);
            }

        }

        public override void UnInit()
        {
            // The flags are saved before unsubscribing, so the server template reflects the check
            // boxes at close.
            SaveSetConfig();

            //事件反订阅
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandSumInfoRecevied -= Instance_OnFutuCommandSumInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandSumInfoUpdate -= Instance_OnFutuCommandSumInfoUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoRecevied -= Instance_OnSpotCommandSumInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoUpdate -= Instance_OnSpotCommandSumInfoUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnHedgingBasketInfoUpdate -= Instance_OnHedgingBasketInfoUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnHedgingBasketInfoRecevied -= Instance_OnHedgingBasketInfoRecevied;
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            base.UnInit();
        }

        #region -----保存配置------
        /// <summary>
        /// Copies three of the template flags into the check boxes. With a null template all flags
        /// stay false, so NeedRemove hides cancelled, in-trading and completed rows.
        /// </summary>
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
        /// Writes the check-box flags back into the template and stores it under configtype. Called
        /// from UnInit and from ForceToSave when a StopWorkEventArg is published.
        /// </summary>
        public void SaveSetConfig()
        {
            st.IsAllTraded = IsTradDoneCheck;
            st.IsCancel = IsTradCancelCheck;
            st.IsExecuteButNotTraded = IsTradExeCheck;
            Client.DataCenter.SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }
        #endregion

        private void GetTraderAmt()
        {
            // Worked example: rows with futures deal values 600,000 and 400,000 and spot deal
            // values 500,000 and 450,000 give a futures total of 1,000,000, a spot total of
            // 950,000 and a netting total of 50,000.
            TotalFutuCommAmt = FutuSpotSumCommandList.Sum(o => o.FutuDealMarketValue);
            TotalSpotCommAmt = FutuSpotSumCommandList.Sum(o => o.SpotDealMarketValue);
            TotalNettingCommAmt = TotalFutuCommAmt - TotalSpotCommAmt;
        }

        /// <summary>
        /// 期货接受汇总指令成功
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnFutuCommandSumInfoRecevied(List<FutuCommandSumInfoModel> obj)
        {
            // The whole batch runs inside one myDispatachInvoke call, tagged with the handler
            // name, and the totals are re-summed once after all items rather than per item.
            myDispatachInvoke(() =>
            {
                foreach (var item in obj)
                {
                    UpdateFutuSumCommandInfo(item);
                }
                this.GetTraderAmt();
            }, "Instance_OnFutuCommandSumInfoRecevied");
        }

        /// <summary>
        /// 期货接受汇总指令成功更新
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnFutuCommandSumInfoUpdate(FutuCommandSumInfoModel obj)
        {
            // A single pushed change goes through the same merge path, followed by a re-sum of the
            // totals.
            myDispatachInvoke(() =>
            {
                UpdateFutuSumCommandInfo(obj);
                this.GetTraderAmt();
            }, "Instance_OnFutuCommandSumInfoUpdate");
        }

        /// <summary>
        /// 更新期指汇总指令
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateFutuSumCommandInfo(FutuCommandSumInfoModel obj)
        {
            try
            {
                // The command record, not the summary, supplies hedge type and limit price. When
                // no command with this batch number is cached, HedgeType becomes "-1" and
                // FutuLimitPrice becomes empty.
                FutuCommandInfoModel futucommandinfo = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo()
                    .FirstOrDefault(p => p.comm_batch_no == obj.comm_batch_no);
                // Only the first row with this batch number is used. The add branch inserts a row
                // only when none is found, which keeps one row per batch.
                FutuSpotCommandSumModel orderSumInfo = FutuSpotSumCommandList.FirstOrDefault(p => p.CommandBatchNo == obj.comm_batch_no);
                if (orderSumInfo != null)
                {
                    // The row is patched in place on the UI dispatcher. The combined fields add
                    // these futures values to the spot values already stored in the row, so they
                    // are only as current as the last spot merge; UpdateSpotSumCommandInfo does
                    // the mirror image.
                    base.Dispatcher.Invoke(new Action(() =>
                    {
                        orderSumInfo.ContractCode = obj.contrc_code;
                        orderSumInfo.FutuDirection = obj.comm_dir;
                        orderSumInfo.ContractNum = obj.comm_qty;
                        orderSumInfo.FutuOrderQty = obj.order_qty;
                        orderSumInfo.FutuCancelQty = obj.comm_cancel_qty;
                        orderSumInfo.FutuAwaitCancelQty = obj.comm_await_cancel_qty;
                        // Example: 10 contracts commanded, 6 ordered and 1 cancelled leave 3
                        // contracts remaining.
                        orderSumInfo.ContractRemainNum = obj.comm_qty - obj.order_qty - obj.comm_cancel_qty;
                        orderSumInfo.FutuStrikeQty = obj.strike_qty;
                        orderSumInfo.FutuDealMarketValue = obj.strike_amt;
                        // Strike quantity over command quantity net of cancels, forced to 0 when
                        // nothing has been struck.
                        orderSumInfo.FutuDealRatio = (obj.strike_qty == 0) ? 0 : obj.strike_qty / (obj.comm_qty - obj.comm_cancel_qty);
                        orderSumInfo.FutuAccount = obj.asset_acco_no;
                        orderSumInfo.FutuProduct = obj.pd_no;
                        orderSumInfo.FutuProductName = obj.Product_Name;
                        orderSumInfo.FutuExchangeGroupName = obj.Exch_group_name;
                        orderSumInfo.FutuAccountName = obj.Asset_account_name;
                        orderSumInfo.FutuExchangeGroup = obj.exch_group_no;
                        orderSumInfo.OpenClose = obj.contrc_dir;
                        // Example: 10 futures contracts plus 1,000 spot shares give a command
                        // number of 1,010. Order, deal and cancel numbers are combined the same
                        // way.
                        orderSumInfo.CommandNum = obj.comm_qty + orderSumInfo.SpotCommandQty;
                        orderSumInfo.OrderNum = obj.order_qty + orderSumInfo.SpotOrderQty;
                        orderSumInfo.DealVolume = obj.strike_qty + orderSumInfo.SpotStrikeQty;
                        orderSumInfo.Cancel_qty = obj.comm_cancel_qty + orderSumInfo.SpotCancelQty;
                        // The status code is derived from the sums of both legs, so one leg with
                        // orders outstanding affects the status of the whole row.
                        orderSumInfo.CommandState = GetCommandStatus(orderSumInfo.ContractNum + orderSumInfo.SpotCommandQty,
                            orderSumInfo.FutuOrderQty + orderSumInfo.SpotOrderQty,
                            orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty,
                            orderSumInfo.FutuAwaitCancelQty + orderSumInfo.SpotAwaitCancelQty);
                        // "-1" marks an unknown hedge type; SelectionDoubleClick parses this
                        // string back to an int.
                        orderSumInfo.HedgeType = (futucommandinfo == null || futucommandinfo.hedge_type == 0) ? "-1" : futucommandinfo.hedge_type.ToString();
                        orderSumInfo.FutuLimitPrice = (futucommandinfo != null) ? futucommandinfo.comm_limit_price.ToString("N2") : "";
                        orderSumInfo.ContractCodeNo = obj.contrc_code_no;
                        // A row that no longer passes the filters is dropped here. The basket
                        // query below is still sent, but its callback finds no row for the batch
                        // and changes nothing.
                        if (NeedRemove(orderSumInfo))
                        {
                            FutuSpotSumCommandList.Remove(orderSumInfo);
                        }
                    }));
                    //查询模板基差
                    Operator op = OperatorManager.Instance.GetOperatorInfo();
                    ReqFuncpubL_17_126DTO req = new ReqFuncpubL_17_126DTO(op.CommonDTO);
                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                    req.record_batch_no = obj.comm_batch_no;
                    req.comm_trd_type = (int)CommandTradeType.FutuStockHedging;
                    req.row_count = -1;
                    string error;
                    // AsyncSend takes 5000 as its timeout argument. Its boolean result and the
                    // error text are not acted on; a failed reply is only logged inside the
                    // callback.
                    if (op.TradeLogic.AsyncSend(req, out error, req_OnSpotSumReceviedCallBack, 5000))
                    {
                    }
                }
                else    //不存在于列表中
                {
                    //判断是否符合加入的条件
                    if (!FilterFutuCommandInfo(obj))
                    {
                        return;
                    }

                    // A new row needs the matching spot summary (same batch and operation way
                    // "76"). If none exists, the spot fields default to 0 or empty and
                    // SpotDirection to -1. That -1 later tells the basket updates that the row has
                    // no spot leg.
                    StockCommandSumInfoModel stockcommandsumInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter
                    .GetStockCommandSumInfo().FirstOrDefault(o => o.Batch_no == obj.comm_batch_no && o.Command_oper_way == "76");
                    orderSumInfo = new FutuSpotCommandSumModel()
                    {
                        CommandBatchNo = obj.comm_batch_no,
                        FutuDirection = obj.comm_dir,
                        ContractCode = obj.contrc_code,
                        ContractNum = obj.comm_qty,
                        FutuOrderQty = obj.order_qty,
                        FutuCancelQty = obj.comm_cancel_qty,
                        FutuAwaitCancelQty = obj.comm_await_cancel_qty,
                        ContractRemainNum = obj.comm_qty - obj.order_qty - obj.comm_cancel_qty,
                        FutuStrikeQty = obj.strike_qty,
                        FutuDealMarketValue = obj.strike_amt,
                        FutuDealRatio = (obj.strike_qty == 0) ? 0 : obj.strike_qty / (obj.comm_qty - obj.comm_cancel_qty),
                        FutuAccount = obj.asset_acco_no,
                        FutuProduct = obj.pd_no,
                        FutuExchangeGroup = obj.exch_group_no,
                        FutuProductName = obj.Product_Name,
                        FutuExchangeGroupName = obj.Exch_group_name,
                        FutuAccountName = obj.Asset_account_name,
                        OpenClose = obj.contrc_dir,
                        SpotDealMarketValue = (stockcommandsumInfo == null) ? 0 : stockcommandsumInfo.Execution_amt,
                        SpotDealRatio = (stockcommandsumInfo == null || (stockcommandsumInfo.Command_qty - stockcommandsumInfo.Cancel_qty) == 0 ) ? 0 : (double)stockcommandsumInfo.Execution_qty / (stockcommandsumInfo.Command_qty - stockcommandsumInfo.Cancel_qty),
                        SpotAccount = (stockcommandsumInfo == null) ? 0 : stockcommandsumInfo.AssetAccoNo,
                        SpotProduct = (stockcommandsumInfo == null) ? 0 : stockcommandsumInfo.Product_No,
                        SpotExchangeGroup = (stockcommandsumInfo == null) ? 0 : stockcommandsumInfo.Exch_group_No,
                        SpotAccountName = (stockcommandsumInfo == null) ? "" : stockcommandsumInfo.Asset_account_name,
                        SpotProductName = (stockcommandsumInfo == null) ? "" : stockcommandsumInfo.Product_Name,
                        SpotExchangeGroupName = (stockcommandsumInfo == null) ? "" : stockcommandsumInfo.Exch_group_name,
                        SpotDirection = (stockcommandsumInfo == null) ? -1 : stockcommandsumInfo.Command_dir,
                        SpotCommandQty = (stockcommandsumInfo == null) ? 0 : stockcommandsumInfo.Command_qty,
                        SpotOrderQty = (stockcommandsumInfo == null) ? 0 : stockcommandsumInfo.Order_qty,
                        SpotCancelQty = (stockcommandsumInfo == null) ? 0 : stockcommandsumInfo.Cancel_qty,
                        SpotStrikeQty = (stockcommandsumInfo == null) ? 0 : stockcommandsumInfo.Execution_qty,
                        CommandNum = obj.comm_qty + ((stockcommandsumInfo == null) ? 0 : stockcommandsumInfo.Command_qty),
                        OrderNum = obj.order_qty + ((stockcommandsumInfo == null) ? 0 : stockcommandsumInfo.Order_qty),
                        DealVolume = obj.strike_qty + ((stockcommandsumInfo == null) ? 0 : stockcommandsumInfo.Execution_qty),
                        Cancel_qty = obj.comm_cancel_qty + ((stockcommandsumInfo == null) ? 0 : stockcommandsumInfo.Cancel_qty),
                        Command_operator = obj.comm_opor,
                        Command_operator_name=obj.Command_operator_name,
                        Command_executor = obj.comm_executor,
                        Command_executor_name=obj.Command_executor_name,
                        Command_date = obj.comm_date,
                        Command_time = obj.comm_time,
                        Command_end_date = obj.comm_end_date,
                        Command_end_time = obj.comm_end_time,
                        HedgeType = (futucommandinfo == null || futucommandinfo.hedge_type == 0) ? "-1" : futucommandinfo.hedge_type.ToString(),
                        FutuLimitPrice = (futucommandinfo != null) ? futucommandinfo.comm_limit_price.ToString("N2") : "",
                        ContractCodeNo = obj.contrc_code_no
                    };
                    // The status is set after the initializer because it reads properties the
                    // initializer has just filled.
                    orderSumInfo.CommandState = GetCommandStatus(orderSumInfo.ContractNum + orderSumInfo.SpotCommandQty,
                                            orderSumInfo.FutuOrderQty + orderSumInfo.SpotOrderQty,
                                            orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty,
                                            orderSumInfo.FutuAwaitCancelQty + orderSumInfo.SpotAwaitCancelQty);

                    // A row rejected by the filters is neither added nor queried for basket data.
                    if (NeedRemove(orderSumInfo))
                    {
                        return;
                    }

                    // The new row is inserted and the collection is replaced with a copy sorted by
                    // batch number, highest first. For example, batches 105 and 103 plus a new 104
                    // end up ordered 105, 104, 103.
                    base.Dispatcher.Invoke(new Action(() =>
                    {
                        FutuSpotSumCommandList.Insert(0, orderSumInfo);
                        FutuSpotSumCommandList = new ObservableCollection<FutuSpotCommandSumModel>(
                            FutuSpotSumCommandList.OrderByDescending(o => o.CommandBatchNo).ToList());
                    }));

                    //查询模板基差
                    Operator op = OperatorManager.Instance.GetOperatorInfo();
                    ReqFuncpubL_17_126DTO req = new ReqFuncpubL_17_126DTO(op.CommonDTO);
                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                    req.record_batch_no = obj.comm_batch_no;
                    req.comm_trd_type = (int)CommandTradeType.FutuStockHedging;
                    req.row_count = -1;
                    string error;
                    // Same basket query as in the update branch, sent once the new row exists so
                    // that the callback can find it.
                    op.TradeLogic.AsyncSend(req, out error, req_OnSpotSumReceviedCallBack, 5000);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the dispatcher call or from building the
                // request, is logged with its message and swallowed. This lets the surrounding
                // loops go on with the next record.
                LogHelper.Logger.Error("期货对冲指令汇总订单报错：" + ex.Message);
            }
        }

        /// <summary>
        /// 判断期货指令是否符合条件
        /// </summary>
        /// <param name="orderInfo">151推送指令</param>
        private bool FilterFutuCommandInfo(FutuCommandSumInfoModel orderInfo)
        {
            // A record is accepted only if it carries operation way "76", its executor is the
            // logged-in operator number, and its summary approval status is not "1".
            if (orderInfo.comm_oper_way != "76")
            {
                return false;
            }
            // This check compares numeric operator numbers. NeedRemove separately compares the
            // executor's string form with OperatorAccount, so a row is shown only when both checks
            // agree.
            int operatorNo = OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no;
            //执行人是登录账号
            if (orderInfo.comm_executor != operatorNo)
            {
                return false;
            }
            //不是全量审批待审批项
            if (orderInfo.comm_sum_approve_status == "1")
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 现货交易汇总指令接受成功
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnSpotCommandSumInfoRecevied(List<StockCommandSumInfoModel> obj)
        {
            // Like the futures handler: a whole batch is merged inside one dispatcher call and the
            // totals are re-summed once at the end.
            myDispatachInvoke(() =>
            {
                foreach (var item in obj)
                {
                    UpdateSpotSumCommandInfo(item);
                }
                this.GetTraderAmt();
            }, "Instance_OnSpotCommandSumInfoRecevied");
        }

        /// <summary>
        /// 现货交易汇总指令接受成功
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnSpotCommandSumInfoUpdated(StockCommandSumInfoModel obj)
        {
            // A single pushed spot change, merged and followed by a re-sum of the totals.
            myDispatachInvoke(() =>
            {
                UpdateSpotSumCommandInfo(obj);
                this.GetTraderAmt();
            }, "Instance_OnSpotCommandSumInfoUpdated");
        }

        /// <summary>
        /// 更新现货汇总指令
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateSpotSumCommandInfo(StockCommandSumInfoModel obj)
        {
            try
            {
                // In this method the command record is used only for FutuLimitPrice when a new row
                // is built.
                FutuCommandInfoModel futucommandinfo = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo()
                    .FirstOrDefault(p => p.comm_batch_no == obj.Batch_no);
                FutuSpotCommandSumModel orderSumInfo = FutuSpotSumCommandList.FirstOrDefault(p => p.CommandBatchNo == obj.Batch_no);
                if (orderSumInfo != null)
                {
                    // Mirror of the futures patch. Spot fields are overwritten, and the combined
                    // fields add the futures values already stored in the row. ContractRemainNum
                    // is recomputed from those stored futures values, not from this record.
                    base.Dispatcher.Invoke(new Action(() =>
                    {
                        orderSumInfo.SpotDealMarketValue = obj.Execution_amt;
                        // Example: 300 shares executed out of 1,000 commanded with none cancelled
                        // gives 0.3. When command minus cancel is 0, the ratio is 0 instead of a
                        // division.
                        orderSumInfo.SpotDealRatio = (obj.Command_qty - obj.Cancel_qty) == 0 ? 0 :(double)obj.Execution_qty / (obj.Command_qty - obj.Cancel_qty);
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
                        orderSumInfo.ContractRemainNum = orderSumInfo.ContractNum - orderSumInfo.FutuOrderQty - orderSumInfo.FutuCancelQty;
                        orderSumInfo.OrderNum = obj.Order_qty + orderSumInfo.FutuOrderQty;
                        orderSumInfo.DealVolume = obj.Execution_qty + orderSumInfo.FutuStrikeQty;
                        orderSumInfo.Cancel_qty = obj.Cancel_qty + orderSumInfo.FutuCancelQty;
                        // The status again comes from the sums of both legs, with
                        // FutuAwaitCancelQty and SpotAwaitCancelQty taken from what the row
                        // already holds.
                        orderSumInfo.CommandState = GetCommandStatus(orderSumInfo.ContractNum + orderSumInfo.SpotCommandQty,
                                                orderSumInfo.FutuOrderQty + orderSumInfo.SpotOrderQty,
                                                orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty,
                                                orderSumInfo.FutuAwaitCancelQty + orderSumInfo.SpotAwaitCancelQty);
                        // As on the futures side, the row is removed if it now fails the filters,
                        // and the basket query below is still sent.
                        if (NeedRemove(orderSumInfo))
                        {
                            FutuSpotSumCommandList.Remove(orderSumInfo);
                        }
                    }));
                    //查询模板基差
                    Operator op = OperatorManager.Instance.GetOperatorInfo();
                    ReqFuncpubL_17_126DTO req = new ReqFuncpubL_17_126DTO(op.CommonDTO);
                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                    // The batch number is cast to int for both the row key and the request field.
                    req.record_batch_no = (int)obj.Batch_no;
                    req.comm_trd_type = (int)CommandTradeType.FutuStockHedging;
                    req.row_count = -1;
                    string error;
                    if (op.TradeLogic.AsyncSend(req, out error, req_OnSpotSumReceviedCallBack, 5000))
                    {
                    }
                }
                else    //不存在于列表中
                {
                    //判断是否符合加入的条件
                    if (!FilterSpotCommandInfo(obj))
                    {
                        return;
                    }
                    // The matching futures summary is optional. Without it, the futures fields
                    // default to 0 or empty and FutuDirection to -1, which suppresses the
                    // futures-only and combined basket columns later.
                    FutuCommandSumInfoModel futucommandsumInfo = TraderDataCenterManager.Instance.InFutuTradingDataCenter
                        .GetFutuCommandSumInfo().FirstOrDefault(o => o.comm_batch_no == obj.Batch_no && o.comm_oper_way == "76");
                    orderSumInfo = new FutuSpotCommandSumModel()
                    {
                        CommandBatchNo = (int)obj.Batch_no,
                        ContractCode = (futucommandsumInfo == null) ? "" : futucommandsumInfo.contrc_code,
                        FutuDirection = (futucommandsumInfo == null) ? -1 : futucommandsumInfo.comm_dir,
                        ContractNum = (futucommandsumInfo == null) ? 0 : futucommandsumInfo.comm_qty,
                        FutuOrderQty = (futucommandsumInfo == null) ? 0 : futucommandsumInfo.order_qty,
                        FutuCancelQty = (futucommandsumInfo == null) ? 0 : futucommandsumInfo.comm_cancel_qty,
                        FutuAwaitCancelQty = (futucommandsumInfo == null) ? 0 : futucommandsumInfo.comm_await_cancel_qty,
                        ContractRemainNum = (futucommandsumInfo == null) ? 0 : futucommandsumInfo.comm_qty - futucommandsumInfo.order_qty - futucommandsumInfo.comm_cancel_qty,
                        FutuStrikeQty = (futucommandsumInfo == null) ? 0 : futucommandsumInfo.strike_qty,
                        FutuDealMarketValue = (futucommandsumInfo == null) ? 0 : futucommandsumInfo.strike_amt,
                        FutuDealRatio = (futucommandsumInfo == null || futucommandsumInfo.strike_qty == 0) ? 0 : futucommandsumInfo.strike_qty / (futucommandsumInfo.comm_qty - futucommandsumInfo.comm_cancel_qty),
                        FutuAccount = (futucommandsumInfo == null) ? 0 : futucommandsumInfo.asset_acco_no,
                        FutuProduct = (futucommandsumInfo == null) ? 0 : futucommandsumInfo.pd_no,
                        FutuExchangeGroup = (futucommandsumInfo == null) ? 0 : futucommandsumInfo.exch_group_no,
                        FutuProductName = (futucommandsumInfo == null) ? "" : futucommandsumInfo.Product_Name,
                        FutuExchangeGroupName = (futucommandsumInfo == null) ? "" : futucommandsumInfo.Exch_group_name,
                        FutuAccountName = (futucommandsumInfo == null) ? "" : futucommandsumInfo.Asset_account_name,
                        FutuLimitPrice = (futucommandinfo != null) ? futucommandinfo.comm_limit_price.ToString("N2") : "",
                        OpenClose = (futucommandsumInfo == null) ? 0 : futucommandsumInfo.contrc_dir,
                        HedgeType = (futucommandsumInfo == null || futucommandsumInfo.hedge_type == 0) ? "-1" : futucommandsumInfo.hedge_type.ToString(),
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
                        CommandNum = obj.Command_qty + ((futucommandsumInfo == null) ? 0 : futucommandsumInfo.comm_qty),
                        OrderNum = obj.Order_qty + ((futucommandsumInfo == null) ? 0 : futucommandsumInfo.order_qty),
                        DealVolume = obj.Execution_qty + ((futucommandsumInfo == null) ? 0 : futucommandsumInfo.strike_qty),
                        Cancel_qty = obj.Cancel_qty + ((futucommandsumInfo == null) ? 0 : futucommandsumInfo.comm_cancel_qty),
                        Command_operator = obj.Command_operator,
                        Command_operator_name = obj.Command_operator_name,
                        Command_executor = obj.Command_executor,
                        Command_executor_name=obj.Command_executor_name,
                        Command_date = obj.Command_date,
                        Command_time = obj.Command_time,
                        Command_end_date = obj.Command_end_date,
                        Command_end_time = obj.Command_end_time,
                        ContractCodeNo = (futucommandsumInfo == null) ? 0 : futucommandsumInfo.contrc_code_no
                    };
                    // Set after the initializer, using the spot values plus any futures values
                    // found above.
                    orderSumInfo.CommandState = GetCommandStatus(orderSumInfo.ContractNum + orderSumInfo.SpotCommandQty,
                                            orderSumInfo.FutuOrderQty + orderSumInfo.SpotOrderQty,
                                            orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty,
                                            orderSumInfo.FutuAwaitCancelQty + orderSumInfo.SpotAwaitCancelQty);

                    // Rejected rows are neither added nor queried.
                    if (NeedRemove(orderSumInfo))
                    {
                        return;
                    }

                    // Same insert-then-resort as the futures path, so the list stays ordered by
                    // batch number, highest first, whichever leg arrives first.
                    base.Dispatcher.Invoke(new Action(() =>
                    {
                        FutuSpotSumCommandList.Insert(0, orderSumInfo);
                        FutuSpotSumCommandList = new ObservableCollection<FutuSpotCommandSumModel>(
                            FutuSpotSumCommandList.OrderByDescending(o => o.CommandBatchNo).ToList());
                    }));
                    //查询模板基差
                    Operator op = OperatorManager.Instance.GetOperatorInfo();
                    ReqFuncpubL_17_126DTO req = new ReqFuncpubL_17_126DTO(op.CommonDTO);
                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                    req.record_batch_no = (int)obj.Batch_no;
                    req.comm_trd_type = (int)CommandTradeType.FutuStockHedging;
                    req.row_count = -1;
                    string error;
                    // The basket query for the new row, with its result ignored in the same way as
                    // above.
                    op.TradeLogic.AsyncSend(req, out error, req_OnSpotSumReceviedCallBack, 5000);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error("期货对冲交易汇总订单报错：" + ex.Message);
            }
        }

        /// <summary>
        /// Handles the reply to the per-batch basket query sent by both update methods. It fills
        /// the same columns as UpdateHedgingBasketInfo, but from the query result.
        /// </summary>
        private void req_OnSpotSumReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself so that each request delivers its reply to this method
            // only once.
            req.OnReceviedCallBack -= req_OnSpotSumReceviedCallBack;

            if (req.IsSuccess)
            {
                //订单模板基差，暂时算法
                List<FuncpubL_17_126Model> result = BaseClient.GetFuncpubL_17_126Models(req, unpacker);
                // Only the first returned record is used, and the row is found by that record's
                // batch number, not by the request's.
                if (result.Count > 0)
                {
                    FutuSpotCommandSumModel orderSumInfo = FutuSpotSumCommandList.FirstOrDefault(o => o.CommandBatchNo == result[0].record_batch_no);
                    if (orderSumInfo != null)
                    {
                        orderSumInfo.BasketID = result[0].basket_id;
                        // calcPanKou is called after BasketID is set and before the string columns
                        // are written.
                        orderSumInfo.calcPanKou();
                        // The columns are gated by leg. Basket figures need a spot leg, the
                        // nominal base difference needs a futures leg, and pankou, basket base
                        // difference and tracking deviation need both. Every figure is formatted
                        // with "N2".
                        if (orderSumInfo.SpotDirection != -1)
                        {
                            orderSumInfo.BasketNum = result[0].basket_copies.ToString("N2");
                            orderSumInfo.BasketRemainNum = result[0].remain_copies.ToString("N2");
                            orderSumInfo.BasketName = result[0].basket_name;
                            orderSumInfo.ReplaceCash = result[0].cash_replace_amt.ToString("N2");
                        }
                        if(orderSumInfo.FutuDirection != -1)
                        {
                            orderSumInfo.NominalBaseDiff = result[0].name_base_diff.ToString("N2");
                        }
                        if (orderSumInfo.SpotDirection != -1 && orderSumInfo.FutuDirection != -1)
                        {
                            orderSumInfo.OrderPanKou = result[0].hedging_pankou.ToString("N2");
                            orderSumInfo.BasketsBaseDiff = result[0].basket_base_diff.ToString("N2");
                            orderSumInfo.TrackingDeviation = result[0].track_base_diff.ToString("N2");
                        }
                    }
                }
            }
            else
            {
                // A failed reply leaves the row's basket columns as they were and is only logged.
                LogHelper.Logger.Error("期货对冲交易汇总订单获取对冲篮子信息失败：" + req.ErrorMessage);
            }
        }

        /// <summary>
        /// 判断现货指令是否符合条件
        /// </summary>
        /// <param name="orderInfo">151推送指令</param>
        private bool FilterSpotCommandInfo(StockCommandSumInfoModel orderInfo)
        {
            if (orderInfo.Command_oper_way != "76")
            {
                return false;
            }
            int operatorNo = OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no;
            //执行人是登录账号
            if (orderInfo.Command_executor != operatorNo)
            {
                return false;
            }
            //不是全量审批待审批项
            if (orderInfo.Comm_sum_approve_status == "1")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断该条指令是否需要移除
        /// </summary>
        /// <param name="orderSumInfo"></param>
        /// <returns></returns>
        private bool NeedRemove(FutuSpotCommandSumModel orderSumInfo)
        {
            //已撤
            if (!IsTradCancelCheck)
            {
                // Example for the status "5" case: 10 contracts plus 100 shares commanded, 4
                // cancelled and 106 filled across both legs gives 110 = 110, so the partly
                // cancelled row counts as finished and is hidden.
                if (orderSumInfo.CommandState == "6" ||
                    (orderSumInfo.CommandState == "5" && (orderSumInfo.FutuCancelQty + orderSumInfo.SpotCancelQty + orderSumInfo.FutuStrikeQty + orderSumInfo.SpotStrikeQty == orderSumInfo.SpotCommandQty + orderSumInfo.ContractNum)))
                {
                    return true;
                }
            }
            //交易中
            if (!IsTradExeCheck)
            {
                // Status "3" means every unit has been ordered and none cancelled. Such a row is
                // hidden as in-trading while either leg's fill is below its command quantity.
                if (orderSumInfo.CommandState == "3")
                {
                    // Under status "3", a row is hidden while filled quantity is still below the
                    // command quantity on a leg.
                    if (orderSumInfo.ContractNum > orderSumInfo.FutuStrikeQty ||  orderSumInfo.SpotCommandQty > orderSumInfo.SpotStrikeQty)
                    {
                        return true;
                    }
                }
            }
            //已完成
            if (!IsTradDoneCheck)
            {
                // A leg with 0 commanded and 0 filled passes this test. A row with only one leg is
                // therefore treated as done once that leg is fully filled.
                if (orderSumInfo.ContractNum == orderSumInfo.FutuStrikeQty && orderSumInfo.SpotCommandQty == orderSumInfo.SpotStrikeQty)
                {
                    return true;
                }
            }
            //期货、现货，只显示本人对冲指令
            if (orderSumInfo.Command_executor.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
            {
                // This check runs whatever the check boxes say. It compares the executor number,
                // turned into a string, with the logged-in operator's OperatorAccount. The earlier
                // checks return first, so only rows that pass all of them reach this one.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取指令状态
        /// </summary>
        /// <returns></returns>
        private string GetCommandStatus(double commqty, double orderqty, double cancelqty, double awaitcancelqty)
        {
            // The rules are tested in order and the first match wins; every argument is a
            // futures-plus-spot sum. Example: 0 ordered, 0 cancelled and 0 awaiting cancel gives
            // "1", even when commqty is 0.
            if (orderqty == 0 && cancelqty == 0 && awaitcancelqty == 0)
            {
                return "1";
            }
            else if (orderqty > 0 && commqty > orderqty && cancelqty == 0 && awaitcancelqty == 0)
            {
                // Example: 10 commanded, 4 ordered, no cancels or pending cancels gives "2".
                return "2";
            }
            else if (commqty == orderqty && cancelqty == 0 && awaitcancelqty == 0)
            {
                // Example: 10 commanded and 10 ordered with no cancels gives "3". NeedRemove
                // treats this as in-trading until both legs are filled.
                return "3";
            }
            else if (cancelqty == 0 && awaitcancelqty > 0)  //部分撤单、已撤数量为0、待撤数量>0 --> 撤单中
            {
                // Reached only when some quantity has been ordered. For example, 10 commanded, 5
                // ordered, 0 cancelled and 2 awaiting cancel gives "4".
                return "4";
            }
            else if (commqty > cancelqty && cancelqty > 0)  //已撤数量>0、已撤数量<指令数量(已撤数量不可能>指令数量) --> 部分撤单
            {
                // Example: 10 commanded with 3 cancelled gives "5", whether or not cancels are
                // still pending.
                return "5";
            }
            else if (commqty == cancelqty)  //已撤数量=指令数量 --> 全部撤单
            {
                // Example: 10 commanded and 10 cancelled gives "6".
                return "6";
            }
            // Fallback. For example, 10 commanded and 12 ordered with no cancels matches no rule
            // above and returns "1", the same code as a command with no orders.
            return "1";
        }

        /// <summary>
        /// 收到篮子变动消息【回推】
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnHedgingBasketInfoUpdated(HedgingBasketInfoModel obj)
        {
            // A pushed basket change; all filtering and UI-thread handling happen in
            // UpdateHedgingBasketInfo.
            UpdateHedgingBasketInfo(obj);
        }

        /// <summary>
        /// 收到篮子变动消息【响应后台请求回应】
        /// </summary>
        /// <param name="objs"></param>
        private void Instance_OnHedgingBasketInfoRecevied(List<HedgingBasketInfoModel> objs)
        {
            // A null list is ignored; each item is otherwise merged one by one.
            if (objs == null)
            {
                return;
            }
            foreach (var item in objs)
            {
                UpdateHedgingBasketInfo(item);
            }
        }

        /// <summary>
        /// 更新篮子相关信息
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateHedgingBasketInfo(HedgingBasketInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                // Only records of the futures-stock hedging trade type are applied, and null
                // records are skipped.
                if (obj == null || obj.comm_trd_type != (int)CommandTradeType.FutuStockHedging)
                {
                    return;
                }

                // Baskets are matched to rows by batch number. A batch with no row, for example
                // one hidden by NeedRemove, is ignored.
                FutuSpotCommandSumModel orderSumInfo = FutuSpotSumCommandList.FirstOrDefault(o => o.CommandBatchNo == obj.record_batch_no);
                if (orderSumInfo != null)
                {
                    orderSumInfo.BasketID = obj.basket_id;
                    orderSumInfo.calcPanKou();
                    // The same leg gating as in req_OnSpotSumReceviedCallBack: spot-only basket
                    // figures, futures-only nominal base difference, and the combined figures only
                    // when both legs exist.
                    if (orderSumInfo.SpotDirection != -1)
                    {
                        orderSumInfo.BasketNum = obj.basket_copies.ToString("N2");
                        orderSumInfo.BasketRemainNum = obj.remain_copies.ToString("N2");
                        orderSumInfo.BasketName = obj.basket_name;
                        orderSumInfo.ReplaceCash = obj.cash_replace_amt.ToString("N2");
                    }
                    if (orderSumInfo.FutuDirection != -1)
                    {
                        orderSumInfo.NominalBaseDiff = obj.name_base_diff.ToString("N2");
                    }
                    if (orderSumInfo.SpotDirection != -1 && orderSumInfo.FutuDirection != -1)
                    {
                        orderSumInfo.OrderPanKou = obj.hedging_pankou.ToString("N2");
                        orderSumInfo.BasketsBaseDiff = obj.basket_base_diff.ToString("N2");
                        orderSumInfo.TrackingDeviation = obj.track_base_diff.ToString("N2");
                    }
                }
            }, "UpdateHedgingBasketInfo");
        }

        public void SetRadGridView(RadGridView grid)
        {
            // The key string passed here is also used by DoCustomColumn, so the column settings
            // edited in the dialog apply to the same grid layout.
            gridView = grid;
            GridFieldManager.InitGridField("FutuAndStockCommandOrderSumView", gridView);
        }

        public ICommand CustomColumnsCommand
        {
            get
            {
                // Created on first access and reused afterwards; the other commands follow the
                // same pattern.
                if (_CustomColumnsCommand == null)
                {
                    _CustomColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return _CustomColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // Opens the column settings dialog for the grid stored by SetRadGridView, under the
            // same key used at initialization.
            GridParamDlgViewModel vm = new GridParamDlgViewModel("FutuAndStockCommandOrderSumView",
                gridView, null);
            this.ShowDialog<GridParamDlgView>(vm);
        }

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

        private void ExportData()
        {
            // Exports whatever the stored grid currently shows, so the rows hidden by NeedRemove
            // are not included.
            new GridViewExportHelper().Export(gridView, this);
        }

        private ICommand doubleClickCommand;
        /// <summary>
        /// 选择合约代码命令
        /// </summary>
        public ICommand DoubleClickCommand
        {
            get
            {
                if (doubleClickCommand == null)
                {
                    doubleClickCommand = new DelegateCommand(SelectionDoubleClick);
                }
                return doubleClickCommand;
            }
        }

        private void SelectionDoubleClick()
        {
            // Turns the selected row into a DoubleClickCommandEventArg for the order entry side;
            // nothing happens without a selection.
            if (SelectedFutuSpotSumCommand != null)
            {
                double remainnum = 0;
                double totalnum = 0;
                bool isSetIsAllCommandNum = false;
                // The basket figures are stored as "N2" strings. A failed parse leaves 0, and the
                // thousands separators produced by "N2" are accepted by this TryParse overload.
                double.TryParse(SelectedFutuSpotSumCommand.BasketRemainNum, out remainnum);
                double.TryParse(SelectedFutuSpotSumCommand.BasketNum, out totalnum);

                // Example: a basket remainder of "0.00" while the spot leg has 1,000 commanded,
                // 600 ordered and 0 cancelled leaves 400 > 0. In that case the basket count is
                // forced to 1, IsAllCommandNum is set and the user is alerted. A null
                // BasketRemainNum, meaning no basket data has arrived, skips this adjustment.
                if (SelectedFutuSpotSumCommand.BasketRemainNum != null && remainnum == 0 && SelectedFutuSpotSumCommand.SpotCommandQty - SelectedFutuSpotSumCommand.SpotOrderQty - SelectedFutuSpotSumCommand.SpotCancelQty > 0)
                {
                    remainnum = 1;
                    isSetIsAllCommandNum = true;
                    base.Alert("篮子份数为0，但是现货指令有剩余数量，下单时篮子份数置为 1 份！");
                }
                double replacecash = 0;
                double.TryParse(SelectedFutuSpotSumCommand.ReplaceCash, out replacecash);

                int hedgetype = 0;
                // HedgeType "-1" parses to -1; a non-numeric string leaves 0.
                int.TryParse(SelectedFutuSpotSumCommand.HedgeType, out hedgetype);

                // Futures quantities come from the row directly: ContractRemainNum is what is left
                // to order and ContractNum is the full command.
                DoubleClickCommandEventArg e = new DoubleClickCommandEventArg()
                {
                    FuturesContract = SelectedFutuSpotSumCommand.ContractCodeNo,
                    ContractNum = SelectedFutuSpotSumCommand.ContractRemainNum,
                    TotalContractNum = SelectedFutuSpotSumCommand.ContractNum,
                    SpotBasket = SelectedFutuSpotSumCommand.BasketID,
                    BasketNum = remainnum,
                    TotalBasketNum = totalnum,
                    FutuProduct = SelectedFutuSpotSumCommand.FutuProduct,   //期货产品
                    FutuAccount = SelectedFutuSpotSumCommand.FutuAccount,   //期货账户
                    FutuExchangeGroup = SelectedFutuSpotSumCommand.FutuExchangeGroup,   //期货交易单元
                    SpotProduct = SelectedFutuSpotSumCommand.SpotProduct,     //现货产品
                    SpotAccount = SelectedFutuSpotSumCommand.SpotAccount,   //账户
                    SpotExchangeGroup = SelectedFutuSpotSumCommand.SpotExchangeGroup,   //交易单元
                    ContrcDir = SelectedFutuSpotSumCommand.OpenClose,
                    OrderDir = SelectedFutuSpotSumCommand.FutuDirection,
                    SpotDirection = SelectedFutuSpotSumCommand.SpotDirection,
                    HedgeType = hedgetype,
                    CommandBatchNo = SelectedFutuSpotSumCommand.CommandBatchNo,
                    ReplaceCash = replacecash,
                    IsAllCommandNum = isSetIsAllCommandNum
                };
                // Published through the shared EventAggregator; this class does not subscribe to
                // it.
                base.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<DoubleClickCommandEventArg>>().Publish(e);
            }
        }

        private ICommand selectionChangedCommand;
        /// <summary>
        /// 选择合约代码命令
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

        private void SelectionChanged()
        {
            // The batch numbers are gathered and published on a thread-pool task, so the command
            // returns at once.
            Task.Run(() =>
            {
                SelectCommandEventArg e = new SelectCommandEventArg();
                e.CommandBatchNos = new List<int>();
                foreach (var item in SelectedFutuSpotSumCommands)
                {
                    e.CommandBatchNos.Add(item.CommandBatchNo);
                }
                base.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SelectCommandEventArg>>().Publish(e);
            });

        }

        private ICommand _RefreshCommand;
        /// <summary>
        /// 重新汇总命令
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

        private void DoRefresh()
        {
            // Rebuilds the rows from the cached summaries with the current check-box flags; the
            // totals are not re-summed here.
            GetAllSumCommandList();
        }

        /// <summary>
        /// 期货撤单回应
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void Instance_OnFutuCancelReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Detaches itself after one reply. A failure is added to the message log, and both
            // futures queries run whether or not the cancel succeeded.
            req.OnReceviedCallBack -= Instance_OnFutuCancelReceviedCallBack;
            if (!req.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
            }
            // Re-queries the futures summaries and commands so that the data center's events can
            // refresh the rows.
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryFutuCommandSumInfo();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryFutuCommandInfo();
        }

        /// <summary>
        /// 现货撤单回应
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void Instance_OnSpotCancelReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Same pattern as the futures cancel callback, for the stock side.
            req.OnReceviedCallBack -= Instance_OnSpotCancelReceviedCallBack;

            if (!req.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
            }
            //更新
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
            // Re-queries the stock summaries and commands whether or not the cancel succeeded.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
        }

        #region 查询指令

        private ICommand _OrderSelectCmd;
        /// <summary>
        /// 查询指令命令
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
        /// 查询指令
        /// </summary>
        private void DoOrderSelect()
        {
            // Same rebuild as RefreshCommand: the list is cleared and refilled from the cached
            // data with the current filters.
            GetAllSumCommandList();
        }
        #endregion
    }
}
