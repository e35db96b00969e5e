/*
 * Runs the futures-command execution panel: when a command batch is selected, it loads that
 * batch's approved commands and builds one account row per command. It also tracks each command's
 * remaining quantity and derives the limit price, end time and direction text, then fills the
 * order fields. Quantity calculation is queued on the work dispatcher and publishes the account
 * list to other views. Placing an order either runs a risk trial dialog first or generates orders
 * and hands them to the risk model for confirmation. Command data changes for the selected batch
 * update remaining quantities and limit price. Init must run first to load config and subscribe,
 * and UnInit unsubscribes and saves config.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TradeBase.BaseInfo;
using DC = WELVAVEX.Client.DataCenter.DC;
using PubSubAggregator = WELVAVEX.Client.DataCenter.PubSubAggregator;

namespace TradeBase.CommandExe
{
    /// <summary>
    /// View model for futures command trading. The current batch (_oldArgs), the account rows
    /// (StockCommandInfos) and the per-command remaining quantities are shared by the selection
    /// handlers, the data-change handler, the quantity calculation and order placement.
    /// </summary>
    public class FutuInvestCommandExeViewModel : CommandExeBaseViewModel
    {
        #region 字段
        public delegate void ControlFocusHandler(string controlName);
        public event ControlFocusHandler ControlFocusEvent;
        /// <summary>
        /// Remaining quantity per command ID for the current batch. It is replaced with a new
        /// dictionary on each batch selection. Commands taken by another operator or with status
        /// "7" are stored as 0, and RemainQty is recomputed as the sum of its values.
        /// </summary>
        public ConcurrentDictionary<ulong, double> _commRemainQtyDic = new ConcurrentDictionary<ulong, double>();

        private TradeBaseModel _model = new TradeBaseModel();
        /// <summary>
        /// One risk model serves both the trial calculation dialog and the final order
        /// confirmation.
        /// </summary>
        private RiskModel _riskModel = new RiskModel(ConfigType.期货指令交易);
        /// <summary>
        /// True only while DoRiskCalc re-enters DoOK after the trial dialog is confirmed, so that
        /// nested call skips the pre-order trial instead of looping.
        /// </summary>
        private bool _fromRisk;
        /// <summary>
        /// Set after a new batch is loaded and read once by UpdateAccountList, which resets it, so
        /// only the first account-list publish after a selection carries NeedChange = true.
        /// </summary>
        private bool _needChange;
        /// <summary>
        /// Last accepted batch selection; DoOK and CommandChanged do nothing while it is null.
        /// </summary>
        private ExeFutuInvestCommandSumSelectionChangedEventArgs _oldArgs;

        /// <summary>
        /// False when every command of the batch belongs to another executor. DoCalcQty restores
        /// IsOrderEnable to this value rather than to true.
        /// </summary>
        private bool _canOrderEnabled = true;

        private string _dirContent;

        private bool _priceEnable = false;
        private Visibility _isPreOrder;

        /// <summary>
        /// Command direction and contract direction copied from the last command of the batch;
        /// ShowDirContent turns the pair into display text.
        /// </summary>
        private int _commDir;
        private int _contrcDir;

        //定单截止时间
        private DateTime CommandEndDate;
        #endregion

        #region 属性
        public string DirContent
        {
            get { return _dirContent; }
            set { SetProperty(ref _dirContent, value); }
        }
        public bool PriceEnable
        {
            get { return _priceEnable; }
            set { SetProperty(ref _priceEnable, value); }
        }
        /// <summary>
        /// 是否显示条件单相关
        /// </summary>
        public Visibility IsPreOrder
        {
            get { return _isPreOrder; }
            set { SetProperty(ref _isPreOrder, value); }
        }
        public bool IsPreOrderEnabled
        {
            get { return _isPreOrderEnabled; }
            set { SetProperty(ref _isPreOrderEnabled, value); }
        }
        #endregion

        #region 重写方法
        /// <summary>
        /// Backing field for IsPreOrderEnabled; OnSelectedCommandSumInfos sets it false when all of
        /// the batch's commands are taken by other operators.
        /// </summary>
        private bool _isPreOrderEnabled = true;
        /// <summary>
        /// Sets the client and config type before loading view and trade config, then subscribes
        /// and initialises the selection lists. _notCalc is held true for the whole setup and
        /// cleared only at the end.
        /// </summary>
        public void Init()
        {
            this._notCalc = true;
            this.IsShowAllot = true;
            this._configType = ConfigType.期货指令交易;
            this._clientType = ClientType.期货指令;
            this.LoadViewConfig(_configType);
            this.LoadConfig(_configType);
            this.Subscribe();
            this.QtyTypeInfosInit();
            this.AllotTypeInfosInit();
            this.ShortCutKeyInit();
            this.PriceTypeInfosInit();
            this._riskModel.IsStock = false;
            // Pre-order controls are shown or hidden from the global configuration, not from this
            // panel's config.
            this.IsPreOrder = ConfigDataCenter.IsPreOrder ? Visibility.Visible : Visibility.Collapsed;
            this._notCalc = false;
        }
        /// <summary>
        /// Refresh only re-enables the order button; it reloads no data.
        /// </summary>
        public void F5Refresh()
        {
            IsOrderEnable = true;
        }
        /// <summary>
        /// Any allotment type change triggers a fresh quantity calculation after the base class has
        /// applied it.
        /// </summary>
        protected override void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            base.OnAllotTypeChanged(isChanged, value);
            this.DoCalcQty();
        }
        protected override void Subscribe()
        {
            // The token is kept so UnSubscribe can remove this data-change handler; the other
            // three subscriptions are removed by delegate.
            this.SubscriToken = PubSubAggregator.DataChangedHelper.Subscribe<CommandData>((FilterData)2, new Action<DataChangedEventArgs<CommandData>>(this.CommandChanged));

            // A stop-work notification forces the configuration to be saved.
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(new Action<StopWorkEventArg>(this.ForceToSave));
            //订阅选中改变的事件
            this.EventAggregator.GetEvent<PubSubEvent<ExeFutuInvestCommandSumSelectionChangedEventArgs>>().Subscribe(new Action<ExeFutuInvestCommandSumSelectionChangedEventArgs>(this.OnSelectedCommandSumInfos));
            //订阅方法明细改变事件
            this.EventAggregator.GetEvent<PubSubEvent<CommandSelectedChangeEventArgs>>().Subscribe(new Action<CommandSelectedChangeEventArgs>(this.OnSelectedCommandDetialInfos));
        }

        protected override void UnSubscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<ExeFutuInvestCommandSumSelectionChangedEventArgs>>().Unsubscribe(OnSelectedCommandSumInfos);
            EventAggregator.GetEvent<PubSubEvent<CommandSelectedChangeEventArgs>>().Unsubscribe(OnSelectedCommandDetialInfos);


            DataChangedHelper.Unsubscribe<CommandData>(SubscriToken);
        }

        /// <summary>
        /// After the base handles the code change, the price step follows the new contract's
        /// StepPrice.
        /// </summary>
        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            base.OnStockCodeChanged(isChanged, code);
            this.PriceStepValue = code.StepPrice;
        }
        /// <summary>
        /// Unsubscribes before saving, so no event handler runs against this instance after
        /// shutdown begins.
        /// </summary>
        public override void UnInit()
        {
            UnSubscribe();
            SaveConfig(_configType);
            SaveViewConfig(_configType);
        }

        /// <summary>
        /// Recalculates order quantities for the selected rows. It stops early when there are no
        /// rows or when the selected contract differs from the first row's code, for example after
        /// the user types another contract.
        /// </summary>
        public override void DoCalcQty()
        {
            base.DoCalcQty();
            if (StockCommandInfos == null)
            {
                return;
            }
            if (StockCommandInfos.Count() == 0)
            {
                return;
            }
            if (SelectedContractCode.CodeNo != StockCommandInfos.FirstOrDefault().StockCodeNo)
            {
                return;
            }

            // Queued through WorkDispatcher under this plugin's ID. IsBusy stays true until the
            // calculation and account publish finish, and DoOK refuses to order while it is set.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, new System.Action(delegate ()
            {
                IsBusy = true;
                IsOrderEnable = false;
                GetCalcParam();
                // Only rows the user has ticked are passed to the calculation; unselected rows
                // keep their previous OrderQty.
                _model.FutuCommandTradeCalclateQty(StockCommandInfos.Where(p => p.IsSelect), _calcParam);
                UpdateAccountList(StockCommandInfos);
                if (IsShowRegistTips)
                    IsShowRegistTips = false;
                IsBusy = false;
                // Restores ordering to _canOrderEnabled, so a batch fully taken by others stays
                // disabled after recalculation.
                IsOrderEnable = _canOrderEnabled;
            }));

        }

        /// <summary>
        /// Fills the shared calculation parameters from selected rows only. For example, two
        /// selected rows with RealRemainingQty 30 and 20 give RemainQty 50. AccountCount leaves out
        /// rows with status "7", and a null row list yields zeros.
        /// </summary>
        public override void GetCalcParam()
        {
            base.GetCalcParam();
            _calcParam.Model = _model;
            _calcParam.RiskModel = this._riskModel;
            _calcParam.CommandEndDate = this.CommandEndDate;
            Double avialbeQty = 0;
            if (StockCommandInfos != null)
            {
                foreach (var item in StockCommandInfos)
                {
                    if (item.IsSelect)
                    {
                        avialbeQty += item.RealRemainingQty;
                    }
                }
            }
            _calcParam.RemainQty = avialbeQty;
            _calcParam.CommandQty = StockCommandInfos == null ? 0 : StockCommandInfos.Where(p => p.IsSelect).Sum(p => p.CommandQty);
            _calcParam.AccountCount = StockCommandInfos == null ? 0 : StockCommandInfos.Where(p => p.IsSelect && p.CommandStatus != "7").Count();
            // Fixed operation-way codes for normal and pre orders; they are passed on unchanged.
            _calcParam.OrderOperWay = "122";
            _calcParam.DeclareType = this.PriceTypeInfo == null ? 0 : this.PriceTypeInfo.Price_type;
            _calcParam.PreOrderOperWay = "2122";

            _calcParam.IsCommandTrade = true;
        }

        /// <summary>
        /// Places orders for the selected rows. It refuses while a calculation is running and needs
        /// a loaded batch with a non-zero batch number.
        /// </summary>
        public override void DoOK()
        {
            if (this.IsBusy)
            {
                this.Alert("数据正在计算中，请稍后下单！");
                return;
            }

            base.DoOK();
            if (this._oldArgs == null)
            {
                return;
            }
            // Batch number 0 means no commands were loaded by OnSelectedCommandSumInfos, so there
            // is nothing to order.
            if (this._oldArgs.CommandBatchNo == 0)
                return;
            this.IsOrderEnable = false;            

            // The entered volume is saved before ordering so it can be restored when auto_save_qty
            // is on.
            Double? volume = this.Volume;

            //风险试算

            bool op = ConfigCenter.Instance.GetConfigBool(_configType, "befor_order_dorisk", false);
            // With befor_order_dorisk on, the first click only runs the trial calculation. If the
            // dialog is confirmed, DoRiskCalc calls DoOK again with _fromRisk set, and the button
            // is re-enabled after that nested call returns.
            if (!this._fromRisk && op)
            {
                DoRiskCalc();
                this.IsOrderEnable = true;
                return;
            }
            String errorCode = String.Empty;
            Int64 batchNo_ = 0;
            int exchangeNo = 0;
            List<OrderInfo> testInfos = new List<OrderInfo>();

            bool done = false;
            IEnumerable<OrderInfo> orders = null;
            try
            {
                // Takes a new business batch number for futures command orders; batchNo_ and
                // exchangeNo are filled by the model through ref. Any exception is logged, the
                // button re-enabled, and no order is sent.
                orders = _model.GenerationMutilOrder(ref batchNo_, ref exchangeNo, CommomDC.Ins.GetBizBatchNo(BizNoType.FutuCommandOrder)
                        , StockCommandInfos.Where(p => p.IsSelect).ToList(), this._calcParam);
            }
            catch (Exception er)
            {
                LogHelper.Logger.Error(er.Message);
                this.IsOrderEnable = true;
                return;
            }
            done = true;
            while (!done)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            testInfos.AddRange(orders);

            // The generated orders go to the risk model for confirmation together with the
            // selected rows, the batch number and whether the trial was already done.
            _riskModel.FutuOrderConfirm(testInfos
                , StockCommandInfos.Where(p => p.IsSelect).ToList(), this._calcParam, batchNo_, this._fromRisk, this._configType);
            //完成下单

            this.IsOrderEnable = true;
            // With auto_save_qty the volume entered before ordering is kept; otherwise it is
            // cleared to 0.
            if (ConfigCenter.Instance.GetConfigBool(_configType, "auto_save_qty", false))
            {
                this.Volume = volume;
            }
            else
            {
                this.Volume = 0;
            }

            // Asks the view to move focus to the price box, if a listener is attached.
            if (ControlFocusEvent != null)
            {
                ControlFocusEvent("txtEntrustPrice");
            }
        }

        /// <summary>
        /// Runs the risk trial for selected rows whose status is not "7" and whose OrderQty is
        /// above 0. If none qualify it only alerts.
        /// </summary>
        public override void DoRiskCalc()
        {
            base.DoRiskCalc();
            List<AccountItem> infos = StockCommandInfos.Where(p => p.IsSelect && p.CommandStatus != "7" 
            && p.OrderQty != null && p.OrderQty > 0).ToList();
            if (infos.Count() <= 0)
            {
                this.Alert("试算数量为0！");
                return;
            }

            // Each trial row gets the current AllAMT before the model builds the risk requests.
            foreach (AccountItem info in infos)
            {
                info.AllAMT = this.AllAMT;
            }
            // The trial uses its own new business batch number, separate from the one DoOK later
            // takes.
            Int32 batchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.FutuCommandOrder);
            var calclateInfos = _model.GetMultiRiskInfos(infos, batchNo, _calcParam);
            _riskModel.ShowFutuCommandInfoRsps(calclateInfos, batchNo, 2, true);
            var dialogResult = this.ShowDialog<MultiRiskCalcView>(_riskModel);
            // Only a confirmed dialog (true, not false or null) proceeds to order, with _fromRisk
            // set just for that nested call.
            if (dialogResult == true)
            {
                this._fromRisk = true;
                this.DoOK();
                this._fromRisk = false;
            }
        }

        /// <summary>
        /// Opens the parameter dialog. On OK it reloads config, rebuilds shortcut keys and binds
        /// them to the current quantity type (0 when none). It then publishes the change tagged
        /// with this client type.
        /// </summary>
        public override void DoSetParam()
        {
            FutuInvestCommandExeParamDlgViewModel viewModel = new FutuInvestCommandExeParamDlgViewModel();
            bool? dialogResult = this.ShowDialog<FutuInvestCommandExeParamDlgView>(viewModel);
            if (dialogResult == true)
            {
                this.LoadConfig(_configType);

                this.ShortCutKeyInit();
                this.SetShortcutKey(this.QtyTypeInfo == null ? 0 : this.QtyTypeInfo.Qty_type);

                EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Publish(new OnParamChangedEventArgs { ClientType = this._clientType });
            }
        }
        protected override void OnDirChanged(int dir)
        {
            base.OnDirChanged(dir);
        }

        /// <summary>
        /// Rebuilds the quote from the selected contract and the futures part of the quotation. The
        /// last price falls back to the previous close when it is below 0.000001, meaning no trade
        /// yet.
        /// </summary>
        protected override void UpdateQuotation(WELVAVEX.Client.Commom.Extensions.QuotationData obj, string StockCode, int ExchangeNo)
        {
            this.RealTimeData = new WELVAVEX.Client.DataCenter.StockRealTime(SelectedContractCode.CodeNo, SelectedContractCode.Name, obj.futuData, SelectedContractCode.StepPrice, null);
            _lastPrice = RealTimeData.LastPrice;
            if (_lastPrice < 0.000001)
            {
                _lastPrice = RealTimeData.PrevClose;
            }         
        }
        #endregion

        #region 响应选中方法简介改变
        /// <summary>
        /// 选中改时，填充合约代码，方向，总量，可下数量，剩余数量，定单价格
        /// </summary>
        /// <param name="arg"></param>
        private void OnSelectedCommandSumInfos(ExeFutuInvestCommandSumSelectionChangedEventArgs arg)
        {
            // Loads a newly selected command batch; selections meant for another client type are
            // ignored.
            if (arg.ClientType != this._clientType)
            {
                return;
            }
            isLimitPrice = false;
            if(arg == null)
            {
                return;
            }

            // _notCalc is held true while rows and fields are rebuilt and is cleared on every exit
            // path.
            _notCalc = true;
            _oldArgs = arg;
            this.LimitPrice = 0;
            // A fresh dictionary drops the previous batch's remaining quantities before any new
            // ones are added.
            _commRemainQtyDic = new ConcurrentDictionary<ulong, double>();
            List<AccountItem> accounts = new List<AccountItem>();
            var operater = OperatorManager.Instance.GetOperatorInfo();
            CommandData defaultData = null;
            // Batch number 0 loads nothing; only LimitPrice and the remaining-quantity map are
            // reset.
            if (arg.CommandBatchNo != 0)
            {
                bool isPreEnabled = true;
                var batchNo = arg.CommandBatchNo;
                // Same filter CommandChanged uses: this batch, approval status "2" or "4", and
                // ExterCommFlag 1.
                var commands = DC.CommandDC.Futu.FindAll(p => p.BatchNo == batchNo && (p.ApprStatus == "2" || p.ApprStatus == "4") && p.ExterCommFlag == 1);
                if (commands == null)
                {
                    LogHelper.Logger.Error("command not find：" + batchNo);
                    this._notCalc = false;
                    return;
                }
                // Counts commands whose executor is another operator; if it equals the command
                // count, ordering is disabled.
                int isAlreadyCommCount = 0;
                foreach (var command in commands)
                {
                    // defaultData ends as the last command of the batch; its code, direction and
                    // end date drive the view fields.
                    defaultData = command;

                    var remainQty = command.RemainQty;
                    AccountItem commAccount = new AccountItem(command, 0, true);
                    accounts.Add(commAccount);
                    //已经被其他交易员承接
                    if (command.CommExecutor != operater.CommonDTO.operator_no)
                    {
                        // Commands taken by another operator still get a row but contribute no
                        // remaining quantity.
                        isAlreadyCommCount += 1;
                        remainQty = 0;
                    }

                    if (commAccount.CommandStatus == "7")
                    {
                        remainQty = 0;
                    }

                    // For CompleFlag 1 with status "1" or "2", the two-argument
                    // CommUpdateLimitPrice recomputes LimitPrice over the whole batch.
                    if (command.CompleFlag == 1)
                    {
                        if (command.CommandStatus == "1" || command.CommandStatus == "2")
                        {
                            if (!WELVAVEX.Client.Commom.Helper.CalculateHelper.ZeroJudge(LimitPrice))
                            {
                                LimitPrice = command.LimitPrice;
                            }
                            this.CommUpdateLimitPrice(command, commands);
                        }
                    }

                    if (this.StockCommandInfos != null)
                    {
                        // A row from the previous list matching on all seven keys passes its
                        // OrderQty to the new row, so reselecting the same batch keeps entered
                        // quantities.
                        var taskItem = this.StockCommandInfos.FirstOrDefault(o => o.BatchNo == commAccount.BatchNo && o.Dir == commAccount.Dir && o.CommandExecutor == commAccount.CommandExecutor && o.CommandID == commAccount.CommandID
                           && o.CommandOperator == commAccount.CommandOperator && o.ExchGroupNo == commAccount.ExchGroupNo && o.PdNo == commAccount.PdNo);
                        if (taskItem != null)
                        {
                            commAccount.OrderQty = taskItem.OrderQty;
                        }
                    }
                    // AddOrUpdate overwrites, so a repeated command ID keeps the last value seen.
                    this._commRemainQtyDic.AddOrUpdate(commAccount.CommandID, remainQty, (Key, value) => remainQty);
                }

                // Example: 3 commands, all taken by others, gives false; 2 of 3 taken gives true.
                // An empty result also gives false, since 0 equals 0.
                isPreEnabled = isPreEnabled && !(isAlreadyCommCount == commands.Count);

                if (WELVAVEX.Client.Commom.Helper.CalculateHelper.ZeroJudge(LimitPrice)) {
                    isLimitPrice = true;
                }
                // Example: two commands with remaining 100 and 50, the second taken by another
                // operator, gives RemainQty 100.
                this.RemainQty = this._commRemainQtyDic.Sum(p => p.Value);
                this.IsPreOrderEnabled = isPreEnabled;

                this._canOrderEnabled = isPreEnabled;

                if (defaultData != null)
                {
                    DateTime dt = DateTime.Now;
                    //加载定单的截止时间
                    if (defaultData.EndDate != 0)
                    {
                        // EndDate is an integer in yyyyMMdd form; if it is 0 or fails to parse,
                        // CommandEndDate keeps its earlier date part.
                        if (DateTime.TryParseExact(defaultData.EndDate.ToString(), "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
                        {
                            this.CommandEndDate = dt;
                        }
                    }
                    // EndTime is padded to six digits before parsing, so 93000 becomes "093000",
                    // which gives 09:30:00 on the date already held in CommandEndDate.
                    if (DateTime.TryParseExact(defaultData.EndTime.ToString().PadLeft(6, '0'), "HHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
                    {
                        this.CommandEndDate = new DateTime(this.CommandEndDate.Year, this.CommandEndDate.Month, this.CommandEndDate.Day, dt.Hour, dt.Minute, dt.Second);
                    }
                }
                //给view参赋值
                this.UpdateViewParam(defaultData);
                // Every new row gets the current AllAMT before the row list is replaced.
                foreach (AccountItem info in accounts)
                {
                    info.AllAMT = AllAMT;
                }
                this.StockCommandInfos = new List<AccountItem>(accounts);
                //获取账户的折算比例
                this.GetAssetMarginRatio();

                // Direction fields come from the last command and must be set before
                // ShowDirContent.
                if (defaultData != null)
                {
                    var codeinfo = defaultData.Code.CodeInfo;
                    _commDir = defaultData.CommDir;
                    _contrcDir = defaultData.ContrcDir;
                }
                this.ShowDirContent();
                // _notCalc is cleared and _needChange set before DoCalcQty, so the queued
                // calculation runs and its account publish carries NeedChange = true.
                this._notCalc = false;
                this._needChange = true;
                DoCalcQty();
                
                // Re-applied after DoCalcQty; when ordering is disabled, RemainQty is forced to 0
                // even though the map sum may be larger.
                this.IsPreOrderEnabled = isPreEnabled;
                this._canOrderEnabled = isPreEnabled;
                if (!this._canOrderEnabled)
                {
                    this.RemainQty = 0;
                }
            }
            this._notCalc = false;
        }

        /// <summary>
        /// Sends one asynchronous margin-ratio request per row, even for repeated asset accounts.
        /// Each reply applies its first record's margin_ratio to every row with that asset account.
        /// </summary>
        private void GetAssetMarginRatio()
        {
            if (this.StockCommandInfos != null)
            {

                foreach (var commmand in StockCommandInfos)
                {
                    // Operator info is read for each row to build the request header.
                    var currOpertor = OperatorManager.Instance.GetOperatorInfo();
                    var req = new WELVAVEX.Client.Contract.NewRequest.RequestpubL_18_303(currOpertor.CommonDTO);
                    req.asset_acco_no = commmand.AssetAccoNo;
                    req.contrc_code_no = commmand.StockCodeNo;
                    req.exch_no = commmand.ExchangeNo;
                    req.contrc_type = commmand.StockType;
                    req.contrc_dir = commmand.ContrcDir;
                    req.order_dir = commmand.Direction;
                    req.hedge_type = commmand.HedgeType;
                    var result = CommServiceHelper.Ins[Channel.交易].AsyncExecute(req, (response) =>
                    {
                        if (response.IsSuccess)
                        {
                            var responseModel = response as WELVAVEX.Client.Contract.NewResponse.ResponsepubL_18_303;
                            var dataList = responseModel.DataList;
                            if (dataList.Count > 0)
                            {
                                var fistModel = dataList.FirstOrDefault();
                                // The callback reads StockCommandInfos when the reply arrives, so
                                // it updates whichever row list is current then.
                                var itemModels = StockCommandInfos.Where(o => o.AccountInfo.AssetAccoNo == req.asset_acco_no);
                                foreach (var accountModel in itemModels)
                                {
                                    accountModel.MarginRatio = fistModel.margin_ratio;
                                }
                            }
                        }
                        else
                        {
                            MessageLogCenter.Instance.AddErrorMessage("获取保证金比例失败" + response.ErrorInfo);
                        }
                    }, 10000);
                    // This checks only whether the request was sent; reply failures are logged
                    // inside the callback.
                    if (!result.IsSuccess)
                    {
                        MessageLogCenter.Instance.AddErrorMessage(result.ErrorInfo);
                    }
                }
            
            }
        }

        /// <summary>
        /// Maps command direction and contract direction to display text: for example (1,1) gives
        /// "多头开仓" and (2,2) gives "多头平仓". Any other pair leaves DirContent unchanged.
        /// </summary>
        private void ShowDirContent()
        {
            if (this._commDir == 1)
            {
                if (this._contrcDir == 1) //buy_open
                {
                    this.DirContent = "多头开仓";
                }
                else if (this._contrcDir == 2)//buy_close
                {
                    this.DirContent = "空头平仓";
                }
                else if (this._contrcDir == 3)//buy_close_today
                {
                    this.DirContent = "平今空头";
                }
            }
            else if (this._commDir == 2)//tag_sell
            {
                if (this._contrcDir == 1)//sell_open
                {
                    this.DirContent = "空头开仓";
                }
                else if (this._contrcDir == 2)//sell_colse
                {
                    this.DirContent = "多头平仓";
                }
                else if (this._contrcDir == 3)//sell_colse_today
                {
                    this.DirContent = "平今多头";
                }
            }
        }
        /// <summary>
        /// 更新UIC内容
        /// </summary>
        /// <param name="command"></param>
        private void UpdateViewParam(WELVAVEX.Client.DataCenter.Data.CommandData command)
        {
            // Fills code, direction, volume and price from the batch's last command; a null
            // command leaves the view unchanged.
            if (command == null)
            {
                return;
            }

            //设置合约代码
            this.CodeText = command.Code.CodeInfo.StockCode;

            //设置方向
            if (command.CommDir == OrderDir.BUY)
            {
                TagCommandDir = "buy";
            }
            else if (command.CommDir == OrderDir.SELL)
            {
                TagCommandDir = "sell";
            }
            else
            {
                TagCommandDir = "goal";
            }
            
            // The price box is enabled once a command is loaded.
            this.PriceEnable = true;

            //获取codeInfo
            if (command.Code != null && command.Code.CodeInfo != null)
            {
                // The selected contract comes from the command, which lets DoCalcQty's code
                // comparison succeed.
                SelectedContractCode = command.Code.CodeInfo;
                if (SelectedContractCode == null)
                {
                    return;
                }
            }
            //剩余可下数量
            if (_localConfig.IsAutoQty)
                this.Volume = this.RemainQty;
            else
            {
                this.Volume = 0;
            }

            //定单价格
            double _price = 0;
            // With auto price the limit price is used directly. Otherwise the market price is
            // used, falling back to the previous close when the last price is near 0, and then
            // bounded by the limit price.
            if (_localConfig.IsAutoPrice)
            {
                _price = LimitPrice;
            }
            else
            {
                double _tmepPrice = 0;
                if (RealTimeData != null)
                {
                    _tmepPrice = RealTimeData.LastPrice;
                    if (_tmepPrice < 0.000001)
                    {
                        _tmepPrice = RealTimeData.PrevClose;
                    }
                }
                if (_tmepPrice > 0.00001)
                {
                    // For example, with last 10.5 and limit 10.2, a buy uses 10.2 and a sell uses
                    // 10.5. With limit 0, a buy ends at 0 and the price box is left unchanged.
                    if (command.CommDir == OrderDir.BUY)
                    {
                        if (_tmepPrice - LimitPrice > 0.000001)
                        {
                            _price = LimitPrice;
                        }
                        else
                        {
                            _price = _tmepPrice;
                        }
                    }
                    else if (command.CommDir == OrderDir.SELL)
                    {
                        if (_tmepPrice - LimitPrice > 0.000001)
                        {
                            _price = _tmepPrice;
                        }
                        else
                        {
                            _price = LimitPrice;
                        }
                    }
                    else
                    {
                        _price = _tmepPrice;
                    }
                }
            }
            // Price is written only when positive, so a zero result keeps the previous price.
            if (_price > 0)
            {
                this.Price = _price;
            }
        }
        #endregion

        #region 响应选中方法明细改变
        /// <summary>
        /// 选中改时，填充合约代码，方向，总量，可下数量，剩余数量，定单价格
        /// </summary>
        private void OnSelectedCommandDetialInfos(CommandSelectedChangeEventArgs obj)
        {
            // Reacts to row selection changes: RemainQty becomes the sum of RealRemainingQty over
            // selected rows, and quantities are recalculated only when that sum changed.
            if (this._clientType != obj.ClientType)
            {
                return;
            }
            if (this.StockCommandInfos == null)
            {
                return;
            }
            //剩余可下数量
            if (_canOrderEnabled)
            {
                Double remianqty = this.StockCommandInfos.Where(p => p.IsSelect).Sum(o => o.RealRemainingQty);
                if (RemainQty != remianqty)
                {
                    this.RemainQty = remianqty;
                    this.DoCalcQty();
                }
                else
                {
                    this.RemainQty = remianqty;
                }
            }
            else
            {
                // A batch fully taken by others shows 0 remaining whatever is selected.
                this.RemainQty = 0;
            }
            // With quantity type 1, the volume is clipped to the new remaining quantity; for
            // example, volume 80 with 50 remaining becomes 50.
            if (this.QtyTypeInfo != null && this.QtyTypeInfo.Qty_type == 1)
            {
                if(this.Volume > this.RemainQty)
                {
                    this.Volume = this.RemainQty;
                }
            }
        }
        /// <summary>
        /// Applies command updates for the current batch on the work dispatcher. Updates for other
        /// batches are skipped, and the account list is published once after all are processed.
        /// </summary>
        private void CommandChanged(DataChangedEventArgs<CommandData> Infos)
        {
            if (this._oldArgs == null ||
                Infos == null || Infos.Datas == null || Infos.Datas.Count == 0)
            {
                return;
            }
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, new System.Action(delegate ()
            {
                foreach (CommandData info in Infos.Datas)
                {
                    if (this._oldArgs.CommandBatchNo == info.BatchNo)
                    {
                        long remainqty = info.RemainQty;
                        // Only approved commands with ExterCommFlag 1 refresh their row and the
                        // limit price. Status "7" or another executor zeroes their remaining
                        // quantity.
                        if (info.ApprStatus == "2" || info.ApprStatus == "4")
                        {
                            if (info.ExterCommFlag == 1)
                            {
                                //已撤销或被其他交易员承接
                                if (info.CommandStatus == "7"
                                    || info.CommExecutor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                                {
                                    remainqty = 0;
                                }
                                UpdateStockCommandInfos(info);
                                CommUpdateLimitPrice(info);
                            }
                        }
                        // Approval status "1" or ExterCommFlag 2 zeroes the remaining quantity;
                        // any other status keeps the RemainQty from the update.
                        if (info.ApprStatus == "1" || info.ExterCommFlag == 2)
                        {
                            remainqty = 0;
                        }
                        // RemainQty is re-summed after each update, so it reflects every change
                        // seen so far.
                        this._commRemainQtyDic.AddOrUpdate(info.CommandId, remainqty, (Key, value) => remainqty);
                        this.RemainQty = this._commRemainQtyDic.Sum(p => p.Value);
                    }
                }
                this.UpdateAccountList(this.StockCommandInfos);
            }));
        }
        /// <summary>
        /// 受外来定单影响，更新LimitPrice
        /// </summary>
        /// <param name="info"></param>
        private void CommUpdateLimitPrice(CommandData info)
        {
            if (info == null)
            {
                return;
            }
            // Recomputes LimitPrice as the lowest positive limit among selected rows with
            // CommCompleFlag 1 and status "1" or "2", or 0 if none. For example, limits 10.0 and
            // 10.4 give 10.0.
            if (this.StockCommandInfos != null && StockCommandInfos.Count() != 0)
            {
                var priceInfo = this.StockCommandInfos.Where(p =>
                {
                    if (p.IsSelect && p.CommCompleFlag == 1)
                    {
                        if (p.CommandStatus == "1" || p.CommandStatus == "2")
                        {
                            return p.LimitPrice > 0;
                        }
                    }
                    return false;
                });
                if (priceInfo != null && priceInfo.Count() > 0)
                {
                    this.LimitPrice = priceInfo.Min(p => p.LimitPrice);
                }
                if (priceInfo.Count() == 0)
                {
                    this.LimitPrice = 0;
                }
            }
            // A buy with a positive limit can only lower LimitPrice, so 9.8 turns 10.0 into 9.8.
            // Any other direction can only raise it, so 10.6 turns 10.0 into 10.6.
            if (info.CommDir == OrderDir.BUY)
            {
                if (info.LimitPrice > 0)
                {
                    if (this.LimitPrice > info.LimitPrice)
                    {
                        this.LimitPrice = info.LimitPrice;
                    }
                }
            }
            else
            {
                if (this.LimitPrice < info.LimitPrice)
                {
                    this.LimitPrice = info.LimitPrice;
                }
            }
            // isLimitPrice is set here but never cleared; clearing happens only at the start of a
            // new batch selection.
            if (this.LimitPrice > 0) {
                this.isLimitPrice = true;
            }        
        }

        /// <summary>
        /// 受外来定单影响，更新LimitPrice，主要用于优先承接外指
        /// </summary>
        /// <param name="info"></param>
        private void CommUpdateLimitPrice(CommandData info,IList<CommandData> commands)
        {
            if (info == null)
            {
                return;
            }
            // Like the one-argument overload, but it scans the given batch commands instead of
            // selected rows. When nothing matches, LimitPrice is reset to 0 only if it was already
            // below 0.0001, so a positive value is kept.
            if (commands != null && commands.Count() != 0)
            {
                var priceInfo = commands.Where(p =>
                {
                    if (p.CompleFlag == 1)
                    {
                        if (p.CommandStatus == "1" || p.CommandStatus == "2")
                        {
                            return p.LimitPrice > 0;
                        }
                    }
                    return false;
                });
                if (priceInfo != null && priceInfo.Count() > 0)
                {
                    this.LimitPrice = priceInfo.Min(p => p.LimitPrice);
                }
                if (priceInfo.Count() == 0 && this.LimitPrice < 0.0001)
                {
                    this.LimitPrice = 0;
                }
            }
            // Same direction rule as above: a positive buy limit can only lower LimitPrice, and
            // any other direction can only raise it.
            if (info.CommDir == OrderDir.BUY)
            {
                if (info.LimitPrice > 0)
                {
                    if (this.LimitPrice > info.LimitPrice)
                    {
                        this.LimitPrice = info.LimitPrice;
                    }
                }
            }
            else
            {
                if (this.LimitPrice < info.LimitPrice)
                {
                    this.LimitPrice = info.LimitPrice;
                }
            }
            if (this.LimitPrice > 0)
            {
                this.isLimitPrice = true;
            }
        }

        /// <summary>
        /// Matches by command ID; an unknown command is appended as a new row with the current
        /// AllAMT, and a known one is updated in place.
        /// </summary>
        private void UpdateStockCommandInfos(CommandData obj)
        {
            if (StockCommandInfos != null && obj != null)
            {
                var info = this.StockCommandInfos.FirstOrDefault(p => p.CommandID == obj.CommandId);
                if (info == null)
                {
                    AccountItem commAccount = new AccountItem(obj, 0, true);
                    commAccount.AllAMT = this.AllAMT;
                    this.StockCommandInfos.Add(commAccount);
                }
                else
                {
                    info.Update(obj);
                }

            }
        }

        /// <summary>
        /// Publishes a copy of the rows with AllAMT as the price and this client type. It consumes
        /// _needChange, so later publishes carry false until the next batch selection.
        /// </summary>
        private void UpdateAccountList(IList<AccountItem> infos)
        {
            CommandExeAccountEventArgs eventAarg = new CommandExeAccountEventArgs();
            eventAarg.Price = AllAMT;
            eventAarg.AccountCommands = infos == null ? new List<AccountItem>() : new List<AccountItem>(infos);
            eventAarg.NeedChange = this._needChange;
            eventAarg.ClientType = this._clientType;
            this._needChange = false;
            EventAggregator.GetEvent<PubSubEvent<CommandExeAccountEventArgs>>().Publish(eventAarg);
        }
        /// <summary>
        /// On stop-work, view config and trade config are saved without unsubscribing, so the panel
        /// keeps working.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            this.SaveViewConfig(_configType);
            this.SaveConfig(_configType);
        }
        #endregion
    }
}
