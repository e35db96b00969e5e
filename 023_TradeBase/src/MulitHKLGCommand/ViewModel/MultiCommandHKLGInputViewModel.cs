/*
 * Backs a multi-account command entry form for Hong Kong stock-connect trades. The user picks a
 * market (the SH code list pairs with MarketID 3 and the SZ list with 4), a code, a price and a
 * volume, and these become commands for the accounts in the grid. Init must run first: it
 * subscribes to events, builds the account grid model, loads rates, limits and price-step tables,
 * and restores the last market. Account, position and quote events feed DoCalcQty, which rebuilds
 * the shared _calcParam and recomputes per-account quantities on a work dispatcher. DoOK can route
 * through DoRiskCalc's dialog before DoOrder generates and confirms commands, and UnInit saves the
 * market and config and drops the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.MulitHKLGCommand.ViewModel
{
    public class MultiCommandHKLGInputViewModel : TradeBaseViewModel
    {
        #region 变量01
        /// <summary>
        /// Init replaces this with a fresh instance. Command generation, risk info and quantity
        /// calculation all run through whichever instance is current, and GetCalcParam copies it
        /// into _calcParam only when that slot is empty.
        /// </summary>
        private TradeBaseModel Model = new TradeBaseModel();


        /// <summary>
        /// Shared by GetCalcParam (stored into _calcParam), DoRiskCalc (shown in the dialog) and
        /// DoOrder (confirms the generated commands).
        /// </summary>
        private RiskModel RiskModel = new RiskModel(ConfigType.Unkown);

        /// <summary>
        /// Token returned by the rate subscription in Subscribe; UnSubscribe needs it to detach
        /// OnHKRatioChanged.
        /// </summary>
        private SubscriptionToken _subsriTokenRate;

        #endregion

        #region 公共属性

        private MultiAccountViewModel _AccountViewModel;

        public MultiAccountViewModel AccountViewModel
        {
            get { return _AccountViewModel; }
            set
            {
                SetProperty(ref _AccountViewModel, value);
            }
        }

        /// <summary>
        /// 股票代码列表（深证港股通、沪证港股通）
        /// </summary>
        private ObservableCollection<CodeInfo> _HKSHStockCodeInfos = new ObservableCollection<CodeInfo>(DC.CodeDC.Ins.SHHKCode);
        /// <summary>
        /// Both market lists are copied from the code data center when the view model is built.
        /// MarketID swaps HKStockCodeInfos between them instead of filtering one list.
        /// </summary>
        private ObservableCollection<CodeInfo> _HKSZStockCodeInfos = new ObservableCollection<CodeInfo>(DC.CodeDC.Ins.SZHKCode);
        private ObservableCollection<CodeInfo> _HKStockCodeInfos;

        public ObservableCollection<CodeInfo> HKStockCodeInfos
        {
            get { return _HKStockCodeInfos; }
            set
            {
                SetProperty(ref _HKStockCodeInfos, value);
            }
        }



        /// <summary>
        /// 委托价格
        /// </summary>
        private NumericUpDown _OrderPrice = new NumericUpDown();

        public NumericUpDown OrderPrice
        {
            get { return _OrderPrice; }
            set
            {
                // Replacing the control also resets Price from its value, or to 0 when the control
                // is cleared. Later edits reach Price through
                // OrderPrice_OnNumericUpDownValueChanged, which Init wires after it creates the
                // control.
                SetProperty(ref _OrderPrice, value);
                if (value != null)
                {
                    Price = value.Value.Value;
                }
                else
                {
                    Price = 0;
                }
            }
        }

        /// <summary>
        /// 下单市场
        /// </summary>
        private ObservableCollection<string> _OrderMarkets;

        public ObservableCollection<string> OrderMarkets
        {
            get { return _OrderMarkets; }
            set
            {
                if (_OrderMarkets != value)
                {
                    SetProperty(ref _OrderMarkets, value);
                }
            }
        }

        private string _OrderMarket;

        public string OrderMarket
        {
            get { return _OrderMarket; }
            set
            {
                if (_OrderMarket != value)
                {
                    SetProperty(ref _OrderMarket, value);
                }
            }
        }

        private bool _SHMarketIsChecked;

        public bool SHMarketIsChecked
        {
            get { return _SHMarketIsChecked; }
            set
            {
                if (_SHMarketIsChecked != value)
                {
                    SetProperty(ref _SHMarketIsChecked, value);
                    // Only turning the flag on changes MarketID; setting it to false leaves
                    // MarketID alone, so a market is chosen by setting the other flag to true.
                    if (value)
                    {
                        MarketID = 3;
                    }
                }
            }
        }

        private bool _SZMarketIsChecked;

        public bool SZMarketIsChecked
        {
            get { return _SZMarketIsChecked; }
            set
            {
                if (_SZMarketIsChecked != value)
                {
                    SetProperty(ref _SZMarketIsChecked, value);
                    if (value)
                    {
                        MarketID = 4;
                    }
                }
            }
        }

        private int _MarketID = 3;

        public int MarketID
        {
            get { return _MarketID; }
            set
            {
                // There is no equality guard, so assigning the current value still reloads rates,
                // the limit and the code list.
                SetProperty(ref _MarketID, value);
                if (value == 3)
                {
                    BuyingRate = DC.HKRateDC.Ins.GetBuyingRate(MarketID);
                    SellingRate = DC.HKRateDC.Ins.GetSellingRate(MarketID);
                    if (HKLimitInfos != null)
                    {
                        // HKLimitInfo becomes null when no limit row matches the market.
                        HKLimitInfo = HKLimitInfos.FirstOrDefault(p => p.exch_no == value);
                    }
                    HKStockCodeInfos = _HKSHStockCodeInfos;
                }
                else
                {
                    BuyingRate = DC.HKRateDC.Ins.GetBuyingRate(MarketID);
                    SellingRate = DC.HKRateDC.Ins.GetSellingRate(MarketID);
                    if (HKLimitInfos != null)
                    {
                        HKLimitInfo = HKLimitInfos.FirstOrDefault(p => p.exch_no == value);
                    }
                    HKStockCodeInfos = _HKSZStockCodeInfos;
                }
                // The selected code is looked up again by stock code in the new list, using the
                // new exchange number. If that market has no such code, SelectedContractCode
                // becomes null. For example, switching from 3 to 4 keeps the selection only if the
                // SZ list holds the same StockCode with ExchangeNo 4.
                string stock = "";
                if (SelectedContractCode!=null)
                {
                    stock = SelectedContractCode.StockCode;
                }
                if (stock != "")
                {
                    SelectedContractCode = HKStockCodeInfos.FirstOrDefault(o => o.StockCode == stock && o.ExchangeNo == MarketID);
                }

            }
        }

        /// <summary>
        ///  买入汇率
        /// </summary>
        private double _buying_rate = 0;
        public double BuyingRate
        {
            get { return _buying_rate; }
            set
            {
                SetProperty(ref _buying_rate, value);
            }
        }

        /// <summary>
        ///  卖出汇率
        /// </summary>
        private double _selling_rate = 0;
        public double SellingRate
        {
            get { return _selling_rate; }
            set
            {
                SetProperty(ref _selling_rate, value);
            }
        }

        /// <summary>
        /// 最小价格变动
        /// </summary>
        private ObservableCollection<HKMinimumPriceModel> _The_minimum_price_List;

        public ObservableCollection<HKMinimumPriceModel> The_minimum_price_List
        {
            get { return _The_minimum_price_List; }
            set
            {
                SetProperty(ref _The_minimum_price_List, value);
            }
        }

        /// <summary>
        /// 单笔限额
        /// </summary>
        private HKLimitModel _HKLimitInfo;

        public HKLimitModel HKLimitInfo
        {
            get { return _HKLimitInfo; }
            set
            {
                SetProperty(ref _HKLimitInfo, value);
            }
        }

        private ObservableCollection<HKLimitModel> hKLimitInfos;

        public ObservableCollection<HKLimitModel> HKLimitInfos
        {
            get { return hKLimitInfos; }
            set
            {
                SetProperty(ref hKLimitInfos, value);
            }
        }

        private double? volume = 0;

        public double? Volume
        {
            get { return volume; }
            set
            {
                // A cleared input becomes 0, so Volume is never null after an assignment and the
                // amount stays numeric.
                if (value == null)
                {
                    value = 0;
                }
                SetProperty(ref volume, value);
                // The amount is price times volume, e.g. 12.5 × 400 = 5000. It is refreshed here
                // only when the price control holds a value; otherwise the previous amount stays.
                if (OrderPrice.Value != null)
                    OrderVoumeValue = OrderPrice.Value * Volume;
            }
        }

        private double? orderVoumeValue = 0;

        public double? OrderVoumeValue
        {
            get { return orderVoumeValue; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty(ref orderVoumeValue, value);
            }
        }

        private double availableSellQtyTotal = 0;

        public double AvailableSellQtyTotal
        {
            get { return availableSellQtyTotal; }
            set
            {
                // Each new total triggers DoSetAllCommand, which overwrites Volume from the
                // selected accounts' positions. GetAggregateData sets this property at the end of
                // GetCalcParam, so Volume is recomputed on every recalculation once
                // AccountViewModel exists.
                SetProperty(ref availableSellQtyTotal, value);
                DoSetAllCommand();
            }
        }


        /// <summary>
        /// 备注
        /// </summary>
        private string _remarkInfo;
        public string RemarkInfo
        {
            get
            {
                return _remarkInfo;
            }
            set
            {
                // The length check only logs an error. A value over 50 characters is still stored
                // and later copied into _calcParam.RemarkInfo.
                if (SetProperty(ref _remarkInfo, value))
                {
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        if (value.Length > 50)
                        {
                            MessageLogCenter.Instance.AddErrorMessage("备注字段已输入超过50个字符，请注意");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 外围接口下单时间格式
        /// </summary>
        private InputMode timeInputMode;

        public InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set
            {
                SetProperty(ref timeInputMode, value);
            }
        }

        /// <summary>
        /// 下单的截止时间
        /// </summary>

        private DateTime commandEndDate;

        public DateTime CommandEndDate
        {
            get
            {
                return commandEndDate;
            }
            set
            {
                SetProperty(ref commandEndDate, value);
            }
        }



        /// <summary>
        /// Permission flags read in Init from menu numbers. Init uses them to move the restored
        /// market off a market the operator lacks.
        /// </summary>
        private bool _IsCanDoStockMultCommandHKSH = true;
        public bool IsCanDoStockMultCommandHKSH
        {
            get { return _IsCanDoStockMultCommandHKSH; }
            set
            {
                SetProperty(ref _IsCanDoStockMultCommandHKSH, value);
            }
        }

        private bool _IsCanDoStockMultCommandHKSZ = true;
        public bool IsCanDoStockMultCommandHKSZ
        {
            get { return _IsCanDoStockMultCommandHKSZ; }
            set
            {
                SetProperty(ref _IsCanDoStockMultCommandHKSZ, value);
            }
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// Must run before the other members, since most handlers dereference AccountViewModel,
        /// OrderPrice and _localConfig, which are set up here. LocalConfigChange runs after the
        /// base Init so that its forced flags win over the loaded ones.
        /// </summary>
        public void Init(Telerik.Windows.Controls.RadGridView gridview)
        {
            Subscribe();
            gridView = gridview;
            SetGridName("MultiCommandHKLGInputViewAcc");

            IsCanDoStockMultCommandHKSH = SystemFunctionCenter.Instance.IsExistMenuNo(10012011);
            IsCanDoStockMultCommandHKSZ = SystemFunctionCenter.Instance.IsExistMenuNo(10012012);

            _clientType = ClientType.StockMultHKLGCommand;
            _viewConfigType = ConfigType.StockMultHKLGCommandParamSet;
            _configType = _viewConfigType;
            Init(_configType, true, true, ConfigType.StockCommandParamSetCommon);
            LocalConfigChange();

            // Direction 31 matches the Dir value that GetCalcParam puts into _calcParam. The
            // default group name comes from the loaded config, or is empty when no config is
            // loaded.
            AccountViewModel = new MultiAccountViewModel(new AccountViewParam
            {
                Config = _localConfig,
                ClientType = _clientType,
                Direction = 31,
                AccountTypeList = new List<int> { 1 },
                AccountGroupTypeList = new List<int> { 1 },
                GridName = GridName,
                GridView = gridView,
                SubCapital = true,
                SubExchGroup = true,
                SubPosi = true,
                SubPd = true,
                IsHK = true,
                IsCommand = true,
                DefualtGroupName = _localConfig != null ? _localConfig.AccountGroupName : ""
            });

            Model = new TradeBaseModel();

            // These events drive recalculation. Group, selection and position or capital changes
            // rerun DoCalcQty, while quantity and parameter edits only refresh _calcParam.
            AccountViewModel.OnAccountGroupsInfoChanged += OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged += OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged += OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged += OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged += OnPosiOrCapitalChanged;

            AccountViewModel.SetGridName(GridName, gridview);

            // Initial rates and limit for the starting MarketID of 3. Later market changes and the
            // limit-update event keep them current.
            BuyingRate = DC.HKRateDC.Ins.GetBuyingRate(MarketID);
            SellingRate = DC.HKRateDC.Ins.GetSellingRate(MarketID);
            HKLimitInfos = HKLimitDataCenter.Instance.InfoDatas;
            HKLimitInfo = HKLimitInfos.FirstOrDefault(p => p.exch_no == MarketID);
            HKLimitDataCenter.Instance.OnHKLimitInfoUpdate += Instance_OnHKLimitInfoUpdate;


            OrderPrice = new NumericUpDown(Double.MaxValue, 0, "港元", 0, 0, 3);
            OrderPrice.OnNumericUpDownValueChanged += OrderPrice_OnNumericUpDownValueChanged;

            The_minimum_price_List = HKMinimumPriceDataCenter.Instance.InfoDatas;
            OrderMarkets = new ObservableCollection<string>() { "沪港通", "深港通" };

            // Sets the default step before any price is entered: the first step-table entry, or
            // 0.001 if the table is empty. OnPriceChanged later picks the entry that matches the
            // price and stock type. If the table is null, the control's own default step stays.
            if (The_minimum_price_List != null)
            {
                var LimtInfo = The_minimum_price_List.FirstOrDefault();
                if (LimtInfo != null)
                {
                    OrderPrice.SmallChange = LimtInfo.step_price;
                }
                else
                {
                    OrderPrice.SmallChange = 0.001;
                }
            }


            // The saved market defaults to 1, which is not 3, so a first run with nothing saved
            // selects the SZ market on the next lines.
            _localConfig.MarketID = ConfigCenter.Instance.GetConfigInt(_localConfig.configtype, "MarketID", 1);

            // SHMarketIsChecked starts false, so assigning false to it does nothing. Setting
            // SZMarketIsChecked to true moves MarketID to 4, which switches rates, limit and code
            // list.
            SHMarketIsChecked = _localConfig.MarketID == 3 ? true : false;
            SZMarketIsChecked = !SHMarketIsChecked;
            OrderMarket = _localConfig.MarketID == 3 ? "沪港通" : "深港通";

            //根据功能号判断
            if (IsCanDoStockMultCommandHKSZ == false && SZMarketIsChecked == true)
            {
                // If the restored market is not permitted for this operator, the form switches to
                // the other market.
                SHMarketIsChecked = true;
                SZMarketIsChecked = !SHMarketIsChecked;
            }
            else if (IsCanDoStockMultCommandHKSH == false && SHMarketIsChecked == true)
            {
                SHMarketIsChecked = false;
                SZMarketIsChecked = !SHMarketIsChecked;
            }

            // InitDate's text is read as a year (first four digits), a month (next two) and a day
            // (next two). The deadline is that day at 17:00. Text shorter than eight characters
            // makes Substring throw.
            string time = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            CommandEndDate = new DateTime(Int32.Parse(time.Substring(0, 4)), Int32.Parse(time.Substring(4, 2)), Int32.Parse(time.Substring(6, 2)), 17, 0, 0);
        }

        /// <summary>
        /// With the pre-order risk setting on, the first call only runs DoRiskCalc. Confirming its
        /// dialog sets FromRisk and calls DoOK again, which goes straight to validation and
        /// DoOrder. IsOrderEnable stays false during the run and is set back to true on every
        /// return path.
        /// </summary>
        public override void DoOK()
        {
            IsOrderEnable = false;
            var first = ConfigCenter.Instance.GetConfigBool(ConfigType.StockMultHKLGCommandParamSet, "befor_order_dorisk", false);
            if (!FromRisk && first)
            {
                DoRiskCalc();
                IsOrderEnable = true;
                return;
            }
            // ValidateControl returns true for a blocking problem, so true means stop without
            // ordering.
            if (ValidateControl())
            {
                IsOrderEnable = true;
                return;
            }
            DoOrder();
            IsOrderEnable = true;
        }




        /// <summary>
        /// One batch number covers all commands generated here. quoteSeq and biz_no start at 0 and
        /// are filled through ref by GenerationMutilCommand; quoteSeq is then passed on to the
        /// confirmation step.
        /// </summary>
        public override void DoOrder()
        {
            base.DoOrder();

            List<StockCommandInfoRsp> rspList = new List<StockCommandInfoRsp>();

            long quoteSeq = 0;
            int biz_no = 0;

            int bizBatchNo = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.StockCommand);

            // Generation works on a ToList snapshot of the accounts, while confirmation receives
            // the live collection.
            List<StockCommandInfoRsp> mutilCmdList = Model.GenerationMutilCommand(ref quoteSeq, ref biz_no, bizBatchNo, AccountViewModel.Accounts.ToList(), _calcParam, ConfigType.StockMultHKLGCommandParamSet);
            rspList.AddRange(mutilCmdList);

            RiskModel.CommandrConfirm(rspList, AccountViewModel.Accounts, _calcParam, quoteSeq, FromRisk, ConfigType.StockMultHKLGCommandParamSet, false);

            DoAfterOrder();
        }



        /// <summary>
        /// Returns true to block ordering. A missing group or account list blocks silently; only a
        /// missing code shows an alert, which is queued through the dispatcher.
        /// </summary>
        public override bool ValidateControl()
        {
            //账户组不为空
            if (AccountViewModel.AccountGroupInfo == null)
            {
                return true;
            }

            //账户列表不为空
            if (AccountViewModel.Accounts == null)
            {
                return true;
            }

            //验证StockCode是否不为空
            if (SelectedContractCode == null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert("请先选择一个代码！");
                }));
                return true;
            }

            return false;
        }

        public override void DoRiskCalc()
        {
            //风控试算前判断 2016/12/22
            if (AccountViewModel.Accounts.Where(p =>
            {
                if (p.IsSelect)
                    return p.CalcOrderQty > 0;
                else
                    return false;
            }).Count() <= 0)
            {
                Alert("试算数量为0！");
                return;
            }
            // A batch number is drawn here for the risk trial, separate from the one DoOrder draws
            // after confirmation.
            int bizBatchNo = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.StockCommand);

            List<RiskCalcModel> infos = Model.GetMultiRiskInfos(AccountViewModel.Accounts, bizBatchNo, _calcParam);
            RiskModel.ShowCommandInfoRsps(infos, bizBatchNo, 1, true, true, false);
            // Only an explicit true from the dialog goes on to order; false or null leaves nothing
            // sent. FromRisk is reset after the nested DoOK, so the next click passes through the
            // risk step again.
            var first = ShowDialog<MultiRiskCalcView>(RiskModel);
            if (first == true)
            {
                FromRisk = true;
                DoOK();
                FromRisk = false;
            }

        }

        private void DoSetAllCommand()
        {
            // The lot size is the code's MinQty, or 100 when no code is selected. Only selected
            // accounts with a positive command-available quantity contribute to Volume.
            double codeUnit = SelectedContractCode == null ? 100 : SelectedContractCode.MinQty;
            Volume = AccountViewModel.Accounts.Where(p => p.IsSelect && p.StockPositionInfo.CommandAvailableQty > 0).Sum(o => o.StockPositionInfo.CommandAvailableQty % codeUnit);
        }

        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            if (isChanged)
            {
                // The account grid gets the new code number (0 when the code is cleared) before
                // the base class handles the change.
                AccountViewModel.SetCodeInfo(code == null ? 0 : code.CodeNo, QtyTypeInfo.Qty_type);
            }

            base.OnStockCodeChanged(isChanged, code);
        }

        public override void QuotSetPrice(double value)
        {
            base.QuotSetPrice(value);
            // Keeps the price control in step with a price taken from the quote.
            OrderPrice.Value = value;
        }

        public override void OnReceivedQuotation(StockRealTime marketData, string StockCode, int ExchangeNo, bool AutoPrice)
        {
            base.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice);
            // After the base handling, a null quote is ignored. Otherwise the quote is stored in
            // _calcParam (when it exists) for later quantity and risk work. Its volumes go to the
            // account grid and its last price to every account's position.
            if (marketData == null)
            {
                return;
            }

            if (_calcParam != null)
            {
                _calcParam.RealTimeData = marketData;
            }

            AccountViewModel.SetStrikeQty(marketData.Volumes);

            foreach (var item in AccountViewModel.Accounts)
            {
                item.StockPositionInfo.SetLastPrice(marketData.LastPrice);
            }
        }

        public override void GetCalcParam()
        {
            // Rebuilds the shared _calcParam from form state before each calculation. The model,
            // risk model and local config are filled only when empty, so an earlier assignment is
            // kept. Dir and CommandOperWay are fixed for this form.
            base.GetCalcParam();
            _calcParam.IsCommand = true;
            _calcParam.IsHK = true;
            _calcParam.ClientType = ClientType.StockMultHKLGCommand;

            if (_calcParam.RiskModel == null)
            {
                _calcParam.RiskModel = this.RiskModel;
            }
            if (_calcParam.Model == null)
            {
                _calcParam.Model = Model;
            }
            if (_calcParam.LocalConfig == null)
            {
                _calcParam.LocalConfig = _localConfig;
            }

            _calcParam.Dir = 31;
            _calcParam.CommandOperWay = "86";


            _calcParam.CommandEndDate = CommandEndDate;

            _calcParam.RemarkInfo = RemarkInfo;


            if (AccountViewModel != null)
            {
                if (AccountViewModel.OperatorInfo != null)
                {
                    _calcParam.Command_executor = AccountViewModel.OperatorInfo;
                }
                if (AccountViewModel.AccountGroupInfo != null)
                {
                    _calcParam.AccountGroupName = AccountViewModel.AccountGroupInfo.AccountGroupName;
                }
            }

            // Ends by refreshing AvailableSellQtyTotal, and through its setter, Volume.
            GetAggregateData();
        }
        public void GetAggregateData()
        {
            // Creates _calcParam if it is missing, so callers never see it null afterwards. The
            // total is skipped when the account model is not built yet.
            if (_calcParam == null)
            {
                _calcParam = new CalcParam();
            }
            if (AccountViewModel == null)
            {
                return;
            }
            _calcParam.TotalAvailableQty = AccountViewModel.TotalAvailableSellQty;
            AvailableSellQtyTotal = _calcParam.TotalAvailableQty;
        }

        public override void DoCalcQty()
        {
            if (_notCalc)
            {
                return;
            }

            // The work is queued on the plugin's work dispatcher instead of running inline, so
            // quantities are not updated yet when DoCalcQty returns. The order matters: check
            // boxes are reset, then _calcParam is rebuilt, then come totals, per-account
            // quantities, sums, closing quantities and finally the grid aggregates.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (AccountViewModel == null || AccountViewModel.Accounts == null)
                {
                    return;
                }

                AccountViewModel.ReSetAllCheckBox();

                GetCalcParam();

                // 更新可买可卖数量
                UpdateTotalAvailable();

                foreach (var account in AccountViewModel.Accounts)
                {
                    Model.TradeHKLGCalculateQty(account, _calcParam);
                }

                AccountViewModel.SumOrderQty();
                AccountViewModel.SumOrderQty();
                AccountViewModel.SetViewQty();

                //平仓数量处理
                Model.MultiTradeCalculateParam(AccountViewModel.Accounts, _calcParam);

                WELVAVEX.ClientPlugin.ViewModelBase.UpdateAggregates(gridView, PluginID, AccountViewModel);
            });
        }

        public void SetAllCheck(bool? isChecked)
        {
            // Changes the selection of every account in the grid and then recalculates.
            AccountViewModel.SetAllCheck(isChecked);
            DoCalcQty();
        }


        private void ForceToSave(StopWorkEventArg obj)
        {
            // On the stop-work event the account model is released and both configs are saved.
            AccountViewModel.UnInit();

            SaveConfig(_configType);
            SaveViewConfig(_viewConfigType);
        }

        public void DoUpdateBySelectedPosition(DoubleClickStockPositionEventArgs args)
        {
            // Handles only double-clicks raised for this form's client type, and only after an
            // account group is chosen.
            if (args == null || args.ClientType != _clientType)
            {
                return;
            }
            if (AccountViewModel.AccountGroupInfo == null)
            {
                return;
            }
            //获取对应证券代码
            CodeData codeData = DC.CodeDC.Ins.FastFindFirst(args.StockCodeNo);

            if (codeData != null)
            {
                // The market flags follow the code's exchange. Setting them can move MarketID,
                // which looks SelectedContractCode up again by stock code in that market's list.
                SelectedContractCode = codeData.CodeInfo;
                if (SelectedContractCode.ExchangeNo == 3)
                {
                    SHMarketIsChecked = true;
                    SZMarketIsChecked = false;
                }
                else
                {
                    SHMarketIsChecked = false;
                    SZMarketIsChecked = true;
                }
            }
            if (SelectedContractCode != null)
            {        //更新账户列表的选择
                //获取对应头寸
                foreach (var item in AccountViewModel.Accounts)
                {
                    // An account is selected when it holds a position in this code whose product,
                    // asset account and exchange group match it and whose InvestType is 1; every
                    // other account is deselected. If the code lookup failed but a code was
                    // already selected, the earlier code is used.
                    StockPosiData posiData = DC.PosiDC.Ins.StockPosi.AllData().FirstOrDefault(p => p.Account != null &&
                        p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo &&
                        p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo &&
                        p.codeNo == SelectedContractCode.CodeNo &&
                        p.Account.Product.No == item.AccountInfo.ProductNo &&
                        p.InvestType == 1);
                    if (posiData != null)
                    {
                        item.SetIsSelect(true);
                    }
                    else
                    {
                        item.SetIsSelect(false);
                    }
                }

                DoCalcQty();
            }
        }

        protected override void CleanAfterOrder()
        {
            base.CleanAfterOrder();

            // The price is zeroed after an order only when the local config asks for it.
            if (_localConfig.CleanPrice)
            {
                OrderPrice.Value = 0;
            }
        }

        private void DoHoldLinkDisplay(StockPosiInfoViewModelInitedEventArgs args)
        {
            // Ignores null arguments, other client types, and calls made before Init built the
            // account model.
            if (args == null)
            {
                return;
            }
            if (args.ClientType != _clientType)
            {
                return;
            }
            if (AccountViewModel == null)
            {
                return;
            }
            AccountViewModel.HoldLinkDisplay();
        }

        #endregion

        #region 私有方法

        private void OnAccountGroupInfoChanged(bool isChanged, LDAccountGroupInfoModel accountGroup)
        {
            DoCalcQty();
        }

        private void OnAccountOrderQtyChanged(AccountItem account, long qty)
        {
            // Quantity edits only refresh _calcParam, without a full DoCalcQty.
            GetCalcParam();
        }

        private void OnAccountParamChanged(AccountItem account)
        {
            GetCalcParam();
            account.SetViewQty();
        }

        private void OnAccountsSelectedChanged(List<AccountItem> accounts)
        {
            DoCalcQty();
        }

        private void OnPosiOrCapitalChanged()
        {
            // Position or capital changes refresh the totals at once and then queue a full
            // recalculation.
            GetCalcParam();
            UpdateTotalAvailable();
            DoCalcQty();
        }

        private void UpdateTotalAvailable()
        {
            // Needs _calcParam to be built, so callers run GetCalcParam first.
            AvailableQtyTotal = _calcParam.TotalAvailableQty;
        }

        /// <summary>
        /// 汇率变动需要更新下单界面的买入卖出汇率
        /// </summary>
        /// <param name="obj"></param>
        private void OnHKRatioChanged(DataChangedEventArgs<HKRateData> obj)
        {
            // The event payload is not used; both rates are read again for the current market, so
            // any rate change refreshes them.
            BuyingRate = DC.HKRateDC.Ins.GetBuyingRate(MarketID);
            SellingRate = DC.HKRateDC.Ins.GetSellingRate(MarketID);
        }

        private void Instance_OnHKLimitInfoUpdate(HKLimitModel obj)
        {
            // Updates for the other market are ignored. The current limit is read again whenever
            // MarketID changes.
            if (obj.exch_no == MarketID)
            {
                HKLimitInfo = obj;
            }
        }

        /// <summary>
        /// 金额计算
        /// </summary>
        private void OrderPrice_OnNumericUpDownValueChanged(double? _value)
        {
            // A cleared price counts as 0 and clears the amount. Otherwise the amount is price ×
            // volume, e.g. 3.45 × 2000 = 6900.
            Price = _value == null ? 0 : _value.Value;
            if (Volume != null && _value != null)
            {
                OrderVoumeValue = _value * Volume.Value;
            }
            else
            {
                OrderVoumeValue = 0;
            }
        }

        /// <summary>
        /// 根据委托价格修改最小价格变动量
        /// </summary>
        /// <param name="isChanged"></param>
        /// <param name="value"></param>
        public override void OnPriceChanged(bool isChanged, double value)
        {
            base.OnPriceChanged(isChanged, value);
            if (The_minimum_price_List != null && The_minimum_price_List.Count() != 0)
            {
                // Chooses the step tier whose half-open range [begin_price, end_price) holds the
                // price and whose stock type matches the selected code. For example, a tier from
                // 10 up to 20 with step 0.02 gives 0.02 for a price of 15 but not for 20. With no
                // code or no match, the step falls back to 0.001.
                var LimtInfo = The_minimum_price_List.FirstOrDefault(o => o.begin_price <= value && value < o.end_price && SelectedContractCode != null && SelectedContractCode.StockType == o.stock_type);
                if (LimtInfo != null)
                {
                    OrderPrice.SmallChange = LimtInfo.step_price;
                }
                else
                {
                    OrderPrice.SmallChange = 0.001;
                }
            }
        }

        protected override void LoadConfig(ConfigType configType)
        {
            base.LoadConfig(configType);
            // Reads the saved market into _localConfig again (default 1) and then reapplies the
            // forced flags after the base load.
            _localConfig.MarketID = ConfigCenter.Instance.GetConfigInt(configType, "MarketID", 1);
            LocalConfigChange();
        }

        public override void DoSetParam()
        {
            // Only a confirmed dialog reloads the config, notifies other views of this client type
            // through OnParamChangedEventArgs, and recalculates.
            var first = ShowDialog<MultiHKLGCommandParamDlgView>(new MultiHKLGCommandParamDlgViewModel());
            if (first == true)
            {
                LoadConfig(_configType);
                EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>()
                  .Publish(new OnParamChangedEventArgs { ClientType = _clientType });

                DoCalcQty();
            }
        }

        public void LocalConfigChange()
        {
            // 固定：参数设置的 自动重算、交易后清空手数
            _localConfig.ContiAutoCalc = true;
            _localConfig.CleanQty = true;
        }

        public override void UnInit()
        {
            base.UnInit();
            UnSubscribe();

            AccountViewModel.UnInit();


            SaveViewConfig(_viewConfigType);

            // Saves the market as 3 when SH is checked and as 4 otherwise, so that Init restores
            // it. This setting is saved on its own before the general config.
            ConfigCenter.Instance.SetConfigInt(_localConfig.configtype, "MarketID", (SHMarketIsChecked == true ? 3 : 4));
            ConfigCenter.Instance.SaveConfig(_localConfig.configtype);
            SaveConfig(_configType);
        }

        protected override void Subscribe()
        {
            // Each subscription here has a matching removal in UnSubscribe. The rate subscription
            // is removed through its token; the others are removed by handler.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Subscribe(DoHoldLinkDisplay);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Subscribe(DoUpdateBySelectedPosition);

            _subsriTokenRate = DataChangedHelper.Subscribe<HKRateData>(FilterData.AllHKRateData, OnHKRatioChanged);
        }

        protected override void UnSubscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Unsubscribe(DoHoldLinkDisplay);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Unsubscribe(DoUpdateBySelectedPosition);

            DataChangedHelper.Unsubscribe<HKRateData>(_subsriTokenRate);
        }


        #endregion
    }
}
