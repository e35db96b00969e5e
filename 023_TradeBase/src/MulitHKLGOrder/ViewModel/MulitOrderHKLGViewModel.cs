/*
 * Drives a multi-account Hong Kong stock-connect order entry screen that prices and quantifies
 * orders across an account group, with the parameters fixed to the HKLGSELL direction. Init must
 * run first: it subscribes to events, loads the config, builds the shared MultiAccountViewModel
 * and hooks its events, and picks the Shanghai or Shenzhen market. Market switching goes through
 * the two check flags into MarketID, which refreshes the fee rates, the limit info and the code
 * list. Account, position and config changes funnel into DoCalcQty, which rebuilds _calcParam on a
 * work dispatcher and recomputes every account's quantity. Order placement runs DoOK → optional
 * DoRiskCalc → ValidateControl → DoOrder.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TradeBase.MulitHKLGOrder.ViewModel
{
    /// <summary>
    /// 多帐户沪港通委托
    /// </summary>
    public class MulitOrderHKLGViewModel : TradeBaseViewModel
    {
        /// <summary>
        /// Replaced by a fresh instance in Init, and handed to _calcParam by GetCalcParam only when
        /// _calcParam.Model is still null, so an existing one is kept.
        /// </summary>
        TradeBaseModel Model = new TradeBaseModel();
        /// <summary>
        /// Shared with _calcParam when it has none, and used both for the risk dialog and for order
        /// confirmation.
        /// </summary>
        private RiskModel RiskModel = new RiskModel();//风控
        #region 字段
        /// <summary>
        /// Created in Init. Most methods dereference it without a check, so they assume Init has
        /// already run.
        /// </summary>
        private MultiAccountViewModel _AccountViewModel;

        /// <summary>
        /// 同一批次的委托共用同一份组合持仓数据模型
        /// </summary>
        public MultiAccountViewModel AccountViewModel
        {
            get { return _AccountViewModel; }
            set
            {
                SetProperty(ref _AccountViewModel, value, "AccountViewModel");
            }
        }

        /// <summary>
        /// Both lists copy the code collections at construction, so codes added to CodeDC
        /// afterwards do not appear here. MarketID swaps between the two.
        /// </summary>
        private ObservableCollection<CodeInfo> _HKSHStockCodeInfos = new ObservableCollection<CodeInfo>(CodeDC.Ins.SHHKCode);
        private ObservableCollection<CodeInfo> _HKSZStockCodeInfos = new ObservableCollection<CodeInfo>(CodeDC.Ins.SZHKCode);

        /// <summary>
        /// Stays null until the MarketID setter runs for the first time, which Init triggers
        /// through the market check flags.
        /// </summary>
        private ObservableCollection<CodeInfo> _HKStockCodeInfos;

        /// <summary>
        /// 代码下拉列表数据源
        /// </summary>
        public ObservableCollection<CodeInfo> HKStockCodeInfos
        {
            get { return _HKStockCodeInfos; }
            set
            {
                SetProperty(ref _HKStockCodeInfos, value, "HKStockCodeInfos");
            }
        }

        private NumericUpDown _OrderPrice = new NumericUpDown();

        /// <summary>
        /// Hides the base member. Replacing the whole control copies its current value into Price,
        /// with null giving 0. In-place value edits instead reach Price through
        /// OrderPrice_OnNumericUpDownValueChanged.
        /// </summary>
        public new NumericUpDown OrderPrice
        {
            get { return _OrderPrice; }
            set
            {
                SetProperty(ref _OrderPrice, value, "OrderPrice");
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

        private ObservableCollection<string> _OrderMarkets;

		/// <summary>
		/// 委托市场
		/// </summary>
		public ObservableCollection<string> OrderMarkets
		{
			get { return _OrderMarkets; }
			set
			{
				if (_OrderMarkets != value)
				{
                    SetProperty(ref _OrderMarkets, value, "OrderMarkets");
				}
			}
		}

		private string _OrderMarket;

		/// <summary>
		/// 当前委托的市场
		/// </summary>
		public string OrderMarket
		{
			get { return _OrderMarket; }
			set
			{
				if (_OrderMarket != value)
				{
                    SetProperty(ref _OrderMarket, value, "OrderMarket");
				}
			}
		}
		/// <summary>
		/// Only checking a flag changes MarketID, and unchecking does nothing. Callers therefore
		/// set the target flag to true and the other to false, as Init and
		/// DoUpdateBySelectedPosition do.
		/// </summary>
		private bool _SHMarketIsChecked;

		public bool SHMarketIsChecked
		{
			get { return _SHMarketIsChecked; }
			set
			{
				if (_SHMarketIsChecked != value)
				{
                    SetProperty(ref _SHMarketIsChecked, value, "SHMarketIsChecked");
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
                    SetProperty(ref _SZMarketIsChecked, value, "SZMarketIsChecked");
				    if (value)
				    {
                        MarketID = 4;
				    }
				}
			}
		}
        /// <summary>
        /// Starts at 3, but the setter's side effects run only when a check flag assigns it.
        /// </summary>
        private int _MarketID = 3;

        /// <summary>
        /// 市场ID(3: 上海市场,4: 深圳市场)
        /// </summary>
        public int MarketID
        {
            // Both branches refresh the rates and the limit entry for the new market. The branches
            // differ only in which code list they install.
            get { return _MarketID; }
            set
            {
                SetProperty(ref _MarketID, value, "MarketID");
                if (value == 3)
                {
                    BuyingRate = HKRateDC.Ins.GetBuyingRate(MarketID);
                    SellingRate = HKRateDC.Ins.GetSellingRate(MarketID);
                    if (HKLimitInfos != null)
                    {
                        HKLimitInfo = HKLimitInfos.FirstOrDefault(p => p.exch_no == value);
                    }
                    HKStockCodeInfos = _HKSHStockCodeInfos;
                }
                else
                {
                    BuyingRate = HKRateDC.Ins.GetBuyingRate(MarketID);
                    SellingRate = HKRateDC.Ins.GetSellingRate(MarketID);
                    if (HKLimitInfos != null)
                    {
                        HKLimitInfo = HKLimitInfos.FirstOrDefault(p => p.exch_no == value);
                    }
                    HKStockCodeInfos = _HKSZStockCodeInfos;
                }
                //切换市场后，重置代码信息
                string stock = "";
                if (SelectedContractCode != null)
                {
                    stock = SelectedContractCode.StockCode;
                }

                if (stock != "")
                {
                    SelectedContractCode = HKStockCodeInfos.FirstOrDefault(o => o.StockCode == stock && o.ExchangeNo == MarketID);
                }
            }
        }

        private double _buying_rate;

        public double BuyingRate
        {
            get { return _buying_rate; }
            set
            {
                SetProperty(ref _buying_rate, value, "BuyingRate");
            }
        }

        private double _selling_rate;
        public double SellingRate
        {
            get { return _selling_rate; }
            set
            {
                SetProperty(ref _selling_rate, value, "SellingRate");
            }
        }
        /// <summary>
        /// Holds price tiers (begin_price, end_price, stock_type, step_price). Init and
        /// OnPriceChanged use them to set the price control's step.
        /// </summary>
        private ObservableCollection<HKMinimumPriceModel> _The_minimum_price_List;

        public ObservableCollection<HKMinimumPriceModel> The_minimum_price_List
        {
            get { return _The_minimum_price_List; }
            set
            {
                SetProperty(ref _The_minimum_price_List, value, "The_minimum_price_List");
            }
        }

        /// <summary>
        /// Chosen from HKLimitInfos by exch_no equal to MarketID. Updated on a market switch and by
        /// Instance_OnHKLimitInfoUpdate.
        /// </summary>
        private HKLimitModel _HKLimitInfo;

        /// <summary>
        /// 当前市场的港股通限制信息
        /// </summary>
        public HKLimitModel HKLimitInfo
        {
            get { return _HKLimitInfo; }
            set
            {
                SetProperty(ref _HKLimitInfo, value, "HKLimitInfo");
            }
        }

        private ObservableCollection<HKLimitModel> hKLimitInfos;

        /// <summary>
        /// 当前市场的港股通限制信息集合
        /// </summary>
        public ObservableCollection<HKLimitModel> HKLimitInfos
        {
            get
            {
                return hKLimitInfos;
            }
            set
            {
                SetProperty(ref hKLimitInfos, value, "HKLimitInfos");
            }
        }

        /// <summary>
        /// A null value is coerced to 0. Each set also recomputes OrderVoumeValue as price ×
        /// volume, for example 12.5 × 400 = 5000.
        /// </summary>
        private double? volume = 0.000000;

        /// <summary>
        /// 数量输入
        /// </summary>
        public double? Volume
        {
            get { return volume; }
            set
            {
                if (!value.HasValue)
                {
                    value = 0.000000;
                }
                SetProperty(ref volume, value, "Volume");
                // OrderPrice itself is not checked here, so this setter needs OrderPrice to be
                // assigned first.
                if (OrderPrice.Value != null)
                {
                    OrderVoumeValue = OrderPrice.Value * Volume;
                }
            }
        }

        private double? orderVoumeValue = 0.000000;

        /// <summary>
        /// 委托数量
        /// </summary>
        public double? OrderVoumeValue
        {
            get { return orderVoumeValue; }
            set
            {
                if (!value.HasValue)
                {
                    value = 0.000000;
                }
                SetProperty(ref orderVoumeValue, value, "OrderVoumeValue");
            }
        }

        /// <summary>
        /// Every set, including one with an unchanged value, calls DoSetAllCommand and overwrites
        /// Volume. GetAggregateData sets it on each GetCalcParam.
        /// </summary>
        private double availableSellQtyTotal;

        /// <summary>
        /// 组合可卖总数（用于全选数量）
        /// </summary>
        public double AvailableSellQtyTotal
        {
            get { return availableSellQtyTotal; }
            set
            {
                SetProperty(ref availableSellQtyTotal, value, "AvailableSellQtyTotal");
                DoSetAllCommand();
            }
        }

        /// <summary>
        /// Init fills this with a single entry, 限价盘 with type 8. GetCalcParam also uses 8 when
        /// nothing is selected.
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> declareTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();

        public ObservableCollection<OrderQtyTypeInfo> DeclareTypeInfos
        {
            get { return declareTypeInfos; }
            set
            {
                SetProperty(ref declareTypeInfos, value, "DeclareTypeInfos");
            }
        }

        private OrderQtyTypeInfo declareTypeInfo;

        public OrderQtyTypeInfo DeclareTypeInfo
        {
            get { return declareTypeInfo; }
            set
            {
                SetProperty(ref declareTypeInfo, value, "DeclareTypeInfo");
            }
        }
        /// <summary>
        /// Both permission flags default to true until Init reads them from the menu permissions.
        /// Init uses them to force the initial market away from one the user may not trade.
        /// </summary>
        private bool _IsCanDoStockMultCommandHKSH = true;

        /// <summary>
        /// 判断沪股通功能权限
        /// </summary>
        public bool IsCanDoStockMultCommandHKSH
        {
            get { return _IsCanDoStockMultCommandHKSH; }
            set { SetProperty(ref _IsCanDoStockMultCommandHKSH, value, "IsCanDoStockMultCommandHKSH"); }
        }

        private bool _IsCanDoStockMultCommandHKSZ = true;

        /// <summary>
        /// 判断深股通功能权限
        /// </summary>
        public bool IsCanDoStockMultCommandHKSZ
        {
            get { return _IsCanDoStockMultCommandHKSZ; }
            set { SetProperty(ref _IsCanDoStockMultCommandHKSZ, value, "IsCanDoStockMultCommandHKSZ"); }
        }

        #endregion

        #region Init
        /// <summary>
        /// Order matters here. Config loading and LocalConfigChange must run before the account
        /// view model is built, because it reads _localConfig and GridName. The price control must
        /// exist before the market flags are set, because those flags pull in the code lists.
        /// </summary>
        public void Init(Telerik.Windows.Controls.RadGridView gridview)
        {
            Subscribe();
            gridView = gridview;
            SetGridName(typeof(MultiOrderHKLGInputViewAcc).Name);
            _clientType = WELVAVEX.Client.Commom.Enums.ClientType.MultiAccountHKLG;

            // The menu numbers are passed through as given; each result gates one market.
            IsCanDoStockMultCommandHKSH = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.IsExistMenuNo(11015031);
            IsCanDoStockMultCommandHKSZ = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.IsExistMenuNo(11015032);

            _viewConfigType = ConfigType.view__MulitOrderHKLGViewModel;
            _configType = _viewConfigType;        
            Init(_configType, true, true, ConfigType.本地配置);
            LocalConfigChange();
            AccountViewModel = new MultiAccountViewModel(new
                 AccountViewParam
                 {
                     Config = _localConfig,
                     ClientType = _clientType,
                     Direction = 31,
                     AccountTypeList = new List<int>() { 1 },
                     AccountGroupTypeList = new List<int>() { 1 },
                     GridName = GridName,
                     GridView = gridView,
                     SubCapital = true,
                     SubExchGroup = true,
                     SubPosi = true,
                     SubPd = true,
                     IsHK = true,
                     IsCommand = false,
                     DefualtGroupName = _localConfig != null ? _localConfig.AccountGroupName : "",
                 });

            // Discards the instance created by the field initializer.
            Model = new TradeBaseModel();
            AccountViewModel.OnAccountGroupsInfoChanged += OnAccountGroupInfoChanged;
            AccountViewModel.OnAccountOrderQtyChanged += OnAccountOrderQtyChanged;
            AccountViewModel.OnAccountParamChanged += OnAccountParamChanged;
            AccountViewModel.OnAccountsSelectedChanged += OnAccountsSelectedChanged;
            AccountViewModel.OnPosiOrCapitalChanged += OnPosiOrCapitalChanged;
            AccountViewModel.SetGridName(GridName, gridview);
            //买入费率
            BuyingRate = HKRateDC.Ins.GetBuyingRate(MarketID);
            //卖出费率
            SellingRate = HKRateDC.Ins.GetSellingRate(MarketID);
            HKLimitInfos = HKLimitDataCenter.Instance.InfoDatas;
            HKLimitInfo = HKLimitInfos.FirstOrDefault(p => p.exch_no == MarketID);
            HKLimitDataCenter.Instance.OnHKLimitInfoUpdate += Instance_OnHKLimitInfoUpdate;
            // After this control is assigned, its value-change event keeps Price and
            // OrderVoumeValue in sync.
            OrderPrice = new NumericUpDown(Double.MaxValue, 0, "港元", 0, 0, 3);
            OrderPrice.OnNumericUpDownValueChanged += OrderPrice_OnNumericUpDownValueChanged;
            //最小价格波动
            The_minimum_price_List = HKMinimumPriceDataCenter.Instance.InfoDatas;
            //委托市场
            OrderMarkets = new ObservableCollection<string>() { "沪港通", "深港通" };
            // Uses the first tier's step as the starting increment, or 0.001 when the list is
            // empty. If the list is null, SmallChange keeps the control's own default.
            if (The_minimum_price_List != null)
            {
                var da = The_minimum_price_List.FirstOrDefault();
                if (da != null)
                {
                    OrderPrice.SmallChange = da.step_price;
                }
                else
                {
                    OrderPrice.SmallChange = 0.001;
                }
            }
            // Re-reads the saved market with a default of 1. Only a value equal to Exchange.SH
            // selects Shanghai; any other value selects Shenzhen.
            _localConfig.MarketID = ConfigCenter.Instance.GetConfigInt(_localConfig.configtype, "MarketID", 1);
            OrderMarket = _localConfig.MarketID == (int)Exchange.SH ? "沪港通" : "深港通";
            SHMarketIsChecked = _localConfig.MarketID == (int)Exchange.SH ;
            SZMarketIsChecked = !SHMarketIsChecked;
            // If the saved market lacks permission, this switches to the other one. Only one
            // branch runs, so with neither permission, a saved SZ moves to SH and a saved SH moves
            // to SZ.
            if (!IsCanDoStockMultCommandHKSZ && SZMarketIsChecked)
            {
                SHMarketIsChecked = true;
                SZMarketIsChecked = !SHMarketIsChecked;
            }
            else if (!IsCanDoStockMultCommandHKSH && SHMarketIsChecked)
            {
                SHMarketIsChecked = false;
                SZMarketIsChecked = !SHMarketIsChecked;
            }
            List<OrderQtyTypeInfo> infos = new List<OrderQtyTypeInfo>();
            infos.Add(new OrderQtyTypeInfo("限价盘", 8));
            DeclareTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(infos);
            DeclareTypeInfo = DeclareTypeInfos.FirstOrDefault();
        }
        #endregion

        #region 回调
        /// <summary>
        /// IsOrderEnable is false for the whole call and reset on every return path. When a risk
        /// check is configured and this call did not come from the risk dialog, it only runs
        /// DoRiskCalc. A confirmed dialog then re-enters here with FromRisk set, which skips the
        /// risk branch.
        /// </summary>
        public override void DoOK()
        {
            this.IsOrderEnable = false;
            bool isCheckRisk = ConfigCenter.Instance.GetConfigBool(ConfigType.view__MulitOrderHKLGViewModel, "befor_order_dorisk", false);

            //自己不发起风控，并且风控配置不允许直接下单则先发起风控
            if (!FromRisk & isCheckRisk)
            {
                DoRiskCalc();
                this.IsOrderEnable = true;
                return;
            }
            if (ValidateControl())
            {
                this.IsOrderEnable = true;
                return;
            }
            DoOrder();
            this.IsOrderEnable = true;
        }

        /// <summary>
        /// opBillNo and outLength are filled by reference in GenerationMutilOrder. opBillNo is then
        /// passed to OrderConfirm together with the generated orders and the current _calcParam.
        /// </summary>
        public override void DoOrder()
        {
            base.DoOrder();
            var res = new List<OrderInfo>();
            long opBillNo = 0;

            int outLength = 0;//跌停申报金额检查不通过个数
            var orderInfo = Model.GenerationMutilOrder(ref opBillNo, ref outLength, CommomDC.Ins.GetBizBatchNo(BizNoType.MULTI_ORDER), AccountViewModel.Accounts.ToList(), _calcParam);
            res.AddRange(orderInfo);
            RiskModel.OrderConfirm(res, AccountViewModel.Accounts, _calcParam, opBillNo, FromRisk, _configType);
            DoAfterOrder();
        }

        /// <summary>
        /// 判空
        /// </summary>
        /// <returns></returns>
        public override bool ValidateControl()
        {
            if (AccountViewModel.AccountGroupInfo == null)
            {
                return true;
            }
            if (AccountViewModel.Accounts == null)
            {
                return true;
            }
            if (SelectedContractCode == null)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Alert("请先选择一个代码！");
                }), "ValidateControl");
                return true;
            }
            return false;
        }

        /// <summary>
        /// 风控计算
        /// </summary>
        public override void DoRiskCalc()
        {
            if (AccountViewModel.Accounts.Where(p => p.IsSelect && p.CalcOrderQty > 0).Count() == 0)
            {
                this.Alert("试算数量为0！");
                return;
            }
            int batchNo = WELVAVEX.Client.DataCenter.DC.CommomDC.Ins.GetBizBatchNo(BizNoType.MULTI_ORDER);
            var infos = Model.GetMultiRiskInfos(AccountViewModel.Accounts, batchNo, _calcParam);
            RiskModel.ShowCommandInfoRsps(infos, batchNo, 2,showOrderTypeMsg: true, showErrInfo: true);
            var result = this.ShowDialog<MultiRiskCalcView>(RiskModel);
            if (result == true)
            {
                FromRisk = true;
                DoOK();
                FromRisk = false;
            }
        }
        #region DoSetAllCommand 使用最大可卖  美股暂不做设置
        /// <summary>
        /// Sums OrderAvailableQty modulo the lot unit over selected accounts with a positive
        /// available quantity. The unit is the code's MinQty, or 100 with no code. Example:
        /// available quantities of 1250 and 300 with unit 100 give 50 + 0 = 50.
        /// </summary>
        private void DoSetAllCommand()
        {

            double unit = SelectedContractCode == null ? 100 : SelectedContractCode.MinQty;
            this.Volume = AccountViewModel.Accounts.Where(p => p.IsSelect && p.StockPositionInfo.OrderAvailableQty > 0).Sum(o => o.StockPositionInfo.OrderAvailableQty % unit);
        }
        #endregion

        /// <summary>
        /// Pushes the new code number (0 when cleared) and the quantity type to the account view
        /// model only on a real change. The base handler runs afterwards in either case.
        /// </summary>
        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {

            if (isChanged)
            {
                AccountViewModel.SetCodeInfo(code == null ? 0 : code.CodeNo, QtyTypeInfo.Qty_type);
            }
            base.OnStockCodeChanged(isChanged, code);
        }

        public override void QuotSetPrice(double value)
        {
            base.QuotSetPrice(value);
            OrderPrice.Value = value;
        }

        /// <summary>
        /// Beyond the base handling, stores the snapshot for later calculation, passes its Volumes
        /// to the account view model and gives every account's position the latest price. A null
        /// snapshot is ignored.
        /// </summary>
        public override void OnReceivedQuotation(StockRealTime marketData, string StockCode, int ExchangeNo, bool AutoPrice = false)
        {
            base.OnReceivedQuotation(marketData, StockCode, ExchangeNo, AutoPrice);
            if (marketData != null)
            {
                //更新计算参数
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
        }

        /// <summary>
        /// 更新多帐户输入界面里参数
        /// </summary>
        public override void GetCalcParam()
        {
            base.GetCalcParam();
            _calcParam.IsCommand = false;
            _calcParam.IsHK = true;
            _calcParam.ClientType = WELVAVEX.Client.Commom.Enums.ClientType.MultiAccountHKLG;
            if (_calcParam.RiskModel == null)
                _calcParam.RiskModel = RiskModel;
            if (_calcParam.Model == null)
                _calcParam.Model = Model;
            _calcParam.LocalConfig = _localConfig;
            _calcParam.Dir = (int)Direction.HKLGSELL;
            _calcParam.OrderOperWay = "93";
            // Reads the nullable value directly, so the price control must hold a value at this
            // point.
            _calcParam.Price = OrderPrice.Value.Value;
            _calcParam.DeclareType = DeclareTypeInfo == null ? 8 : DeclareTypeInfo.Qty_type;
            if (AccountViewModel != null && AccountViewModel.AccountGroupInfo != null)
            {
                _calcParam.AccountGroupName = AccountViewModel.AccountGroupInfo.AccountGroupName;
            }
            GetAggregateData();
        }

        /// <summary>
        /// Creates _calcParam when absent. It then copies the group's total sellable quantity into
        /// both _calcParam and AvailableSellQtyTotal, whose setter recomputes Volume.
        /// </summary>
        public void GetAggregateData()
        {
            if (_calcParam == null)
            {
                _calcParam = new CalcParam();
            }
            if (AccountViewModel == null)
            {
                return;
            }
            //组合可卖
            _calcParam.TotalAvailableQty = AccountViewModel.TotalAvailableSellQty;
            AvailableSellQtyTotal = _calcParam.TotalAvailableQty;
        }

        /// <summary>
        /// 触发试算
        /// </summary>
        public override void DoCalcQty()
        {
            if (_notCalc)
                return;
            WELVAVEX.Client.DataCenter.Threading.WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (AccountViewModel == null || AccountViewModel.Accounts == null)
                {
                    return;
                }
                AccountViewModel.ReSetAllCheckBox();
                GetCalcParam();
                // Reads TotalAvailableQty, so it must follow GetCalcParam, which refreshes that
                // value.
                UpdateTotalAvailable();
                foreach (var account in AccountViewModel.Accounts)
                {
                    // Each account's quantity is computed from the same _calcParam. The group
                    // sums, view quantities and grid aggregates are derived only after every
                    // account is done.
                    Model.TradeHKLGCalculateQty(account, _calcParam);
                }
                AccountViewModel.SumOrderQty();
                AccountViewModel.SumOrderQty();
                AccountViewModel.SetViewQty();
                Model.MultiTradeCalculateParam(AccountViewModel.Accounts, _calcParam);
                ViewModelBase.UpdateAggregates(gridView, PluginID, AccountViewModel);
            });
        }
        #endregion
        /// <summary>
        /// 控制全选
        /// </summary>
        /// <param name="isChecked"></param>
        public void SetAllCheck(bool? isChecked)
        {
            AccountViewModel.SetAllCheck(isChecked);
            DoCalcQty();
        }

        /// <summary>
        /// Runs on the stop-work event and releases the account view model before saving both
        /// configs. Unlike UnInit, it does not write the market choice.
        /// </summary>
        private void ForceToSave(WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg obj)
        {
            AccountViewModel.UnInit();
            SaveConfig(_configType);
            SaveViewConfig(_viewConfigType);
        }

        /// <summary>
        /// 根据持仓列表选中的持仓更新当前的委托参数
        /// </summary>
        /// <param name="args"></param>
        public void DoUpdateBySelectedPosition(WELVAVEX.Client.Commom.EventArgs.DoubleClickStockPositionEventArgs args)
        {
            if (args == null || args.ClientType != _clientType)
            {
                return;
            }
            if (AccountViewModel.AccountGroupInfo == null)
            {
                return;
            }
            var data = CodeDC.Ins.FastFindFirst(args.StockCodeNo);

            if (data != null)
            {
                SelectedContractCode = data.CodeInfo;
                if (SelectedContractCode.ExchangeNo == (int)Exchange.SH)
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
            // Still runs with the previous selection when the lookup fails. Each account is
            // selected only if it holds a speculative position in the code, matched on asset
            // account, exchange group and product.
            if (SelectedContractCode != null)
            {
                foreach (var item in AccountViewModel.Accounts)
                {
                    var posi1 = PosiDC.Ins.StockPosi.AllData().Where(p => p.Account != null && p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo
                                                    && p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo
                                                    && p.codeNo == SelectedContractCode.CodeNo
                                                    && p.Account.Product.No == item.AccountInfo.ProductNo
                                                    && p.InvestType == (int)InvestType.Speculate).FirstOrDefault();
                    if (posi1 != null)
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

        /// <summary>
        /// 下单完后，清空相应界面控件
        /// </summary>
        protected override void CleanAfterOrder()
        {
            base.CleanAfterOrder();
           if (_localConfig.CleanPrice)
           {
               OrderPrice.Value = 0;
           }
        }
        /// <summary>
        /// 检查是否是本插件的链动消息
        /// </summary>
        /// <param name="args"></param>
        private void DoHoldLinkDisplay(WELVAVEX.Client.Commom.EventArgs.StockPosiInfoViewModelInitedEventArgs args)
        {
            if (args == null || args.ClientType != this._clientType || AccountViewModel == null)
            {
                return;
            }

            AccountViewModel.HoldLinkDisplay();
        }
        #region 回调方法
        private void OnAccountGroupInfoChanged(bool isChanged,
                                                      WELVAVEX.Client.DataCenter.LDAccountGroupInfoModel accountGroup)
        {
            DoCalcQty();
        }

        /// <summary>
        /// Only refreshes _calcParam. Unlike the other callbacks, it does not start a full
        /// recalculation.
        /// </summary>
        private void OnAccountOrderQtyChanged(AccountItem account, long qty)
        {
            GetCalcParam();
        }

        /// <summary>
        /// Refreshes the parameters, then updates the displayed quantity of just the affected
        /// account.
        /// </summary>
        private void OnAccountParamChanged(AccountItem account)
        {
            GetCalcParam();
            account.SetViewQty();
        }

        private void OnAccountsSelectedChanged(List<AccountItem> accounts)
        {
            DoCalcQty();
        }

        /// <summary>
        /// Refreshes the parameters and totals immediately, then queues the full recalculation,
        /// which repeats both steps on the dispatcher.
        /// </summary>
        private void OnPosiOrCapitalChanged()
        {
            GetCalcParam();
            UpdateTotalAvailable();
            DoCalcQty();
        }
        #endregion

        /// <summary>
        /// Copies into the base class's AvailableQtyTotal, a different property from
        /// AvailableSellQtyTotal. _calcParam must already exist.
        /// </summary>
        private void UpdateTotalAvailable()
        {
            this.AvailableQtyTotal = _calcParam.TotalAvailableQty;
        }

        /// <summary>
        /// Kept so UnSubscribe can remove the rate-data subscription made in Subscribe.
        /// </summary>
        private Microsoft.Practices.Prism.PubSubEvents.SubscriptionToken _subsriTokenRate;
        #region 事件处理
        /// <summary>
        /// The subscription uses FilterData.ALL, so any rate change refetches both rates for the
        /// current market.
        /// </summary>
        private void OnHKRatioChanged(WELVAVEX.Client.DataCenter.PubSubAggregator.DataChangedEventArgs<WELVAVEX.Client.DataCenter.Data.HKRateData> obj)
        {
            BuyingRate = HKRateDC.Ins.GetBuyingRate(MarketID);
            SellingRate = HKRateDC.Ins.GetSellingRate(MarketID);
        }

        /// <summary>
        /// 港股通限制推送
        /// </summary>
        /// <param name="obj"></param>
        private void Instance_OnHKLimitInfoUpdate(HKLimitModel obj)
        {
            if (obj.exch_no == MarketID)
            {
                HKLimitInfo = obj;
            }
        }

        /// <summary>
        /// A null price counts as 0 for Price. OrderVoumeValue is the product only when both price
        /// and volume have values, and otherwise 0.
        /// </summary>
        private void OrderPrice_OnNumericUpDownValueChanged(double? _value)
        {
            Price = _value.GetValueOrDefault();
            if (Volume.HasValue && _value.HasValue)
            {
                var temp = Volume.Value;
                OrderVoumeValue = _value * temp;
            }
            else
            {
                OrderVoumeValue = 0;
            }
        }
        #endregion

        #region 界面输入
        /// <summary>
        /// Picks the tier whose half-open range [begin_price, end_price) contains the price and
        /// whose stock_type matches the selected code. Example: with a tier of 10 to 20 at step
        /// 0.02, a price of 12.34 gets step 0.02. With no match, the step is 0.001; with an empty
        /// or null list, it is unchanged.
        /// </summary>
        public override void OnPriceChanged(bool isChanged, double value)
        {
            base.OnPriceChanged(isChanged, value);
            if (The_minimum_price_List != null && The_minimum_price_List.Count() != 0)
            {
                var data = The_minimum_price_List.FirstOrDefault(o => o.begin_price <= value && value < o.end_price && SelectedContractCode != null && SelectedContractCode.StockType == o.stock_type);
                if (data != null)
                {
                    OrderPrice.SmallChange = data.step_price;
                }
                else
                {
                    OrderPrice.SmallChange = 0.001;
                }
            }
        }
        #endregion

        /// <summary>
        /// Re-applies LocalConfigChange after the base load, so the forced auto-calculation and
        /// quantity-clearing flags survive a reload. The market check flags are not changed here.
        /// </summary>
        protected override void LoadConfig(WELVAVEX.Client.DataCenter.ConfigType configType)
        {
            base.LoadConfig(configType);
            _localConfig.MarketID = ConfigCenter.Instance.GetConfigInt(configType, "MarketID", 1);
            LocalConfigChange();
        }

        /// <summary>
        /// 参数设置
        /// </summary>
        public override void DoSetParam()
        {
            var paramConfigVM = new WELVAVEX.Client.SetParamDlg.MultiHKLGOrderParamDlgViewModel();
            var result = ShowDialog<WELVAVEX.Client.SetParamDlg.MultiHKLGOrderParamDlgView>(paramConfigVM);
            if (result == true)
            {
                LoadConfig(_configType);
                EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.OnParamChangedEventArgs>>().Publish(new WELVAVEX.Client.Commom.EventArgs.OnParamChangedEventArgs() { ClientType = _clientType });
                DoCalcQty();
            }
        }

        /// <summary>
        /// Forces these two options on, whatever the saved config holds.
        /// </summary>
        public void LocalConfigChange()
        {
            _localConfig.ContiAutoCalc = true;
            _localConfig.CleanQty = true;
        }

        #region 取消订阅
        /// <summary>
        /// Saves the market from the Shanghai flag, storing Exchange.SZ whenever it is unchecked.
        /// The next Init reads this value back.
        /// </summary>
        public override void UnInit()
        {
            base.UnInit();
            UnSubscribe();
            AccountViewModel.UnInit();
            SaveViewConfig(_viewConfigType);
            ConfigCenter.Instance.SetConfigInt(_localConfig.configtype, "MarketID", SHMarketIsChecked ? (int)Exchange.SH : (int)Exchange.SZ);
            ConfigCenter.Instance.SaveConfig(_localConfig.configtype);
            SaveConfig(_configType);
        }

        /// <summary>
        /// Each subscription here must be matched in UnSubscribe. Init calls this first, before any
        /// other setup.
        /// </summary>
        protected override void Subscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg>>().Subscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StockPosiInfoViewModelInitedEventArgs>>().Subscribe(DoHoldLinkDisplay);
            EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.DoubleClickStockPositionEventArgs>>().Subscribe(DoUpdateBySelectedPosition);
            _subsriTokenRate = WELVAVEX.Client.DataCenter.PubSubAggregator.DataChangedHelper.Subscribe<WELVAVEX.Client.DataCenter.Data.HKRateData>(
                WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.ALL, OnHKRatioChanged);
        }

        /// <summary>
        /// Removes exactly the handlers and the rate token added in Subscribe.
        /// </summary>
        protected override void UnSubscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg>>().Unsubscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StockPosiInfoViewModelInitedEventArgs>>().Unsubscribe(DoHoldLinkDisplay);
            EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.DoubleClickStockPositionEventArgs>>().Unsubscribe(DoUpdateBySelectedPosition);
            WELVAVEX.Client.DataCenter.PubSubAggregator.DataChangedHelper.Unsubscribe<WELVAVEX.Client.DataCenter.Data.HKRateData>(_subsriTokenRate);
        }
        #endregion
    }
}
