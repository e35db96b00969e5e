/*
 * Drives the command-input area for placing one futures order across several selected accounts,
 * holding the chosen contract, direction, price type, quantity type and account selection as
 * bindable state. The constructor wires event-aggregator subscriptions and data-center events, and
 * Init must run after the view's data has loaded: it fills the price types, loads the saved
 * template, restores direction and lock settings, and sets isLoaded last. Choosing a contract sets
 * the quantity and price input limits, publishes the contract to the custom quotation list and
 * subscribes this instance to its quotes. Choosing a price type switches between automatic and
 * manual pricing and starts a recalculation. Double-clicking a position row copies its contract,
 * matching account, closing direction and, for lot quantities, its closable volume into the same
 * state.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using InputMode = Telerik.Windows.Controls.InputMode;

namespace WELVAVEX.Client.MultiAccountOrder
{
    /// <summary>
    /// 命令输入区
    /// </summary>
    public partial class MultiFutuCommandInputViewModel : AccountArea, IQuotaCallBack
    {
        #region 字段
        /// <summary>
        /// 用于存放界面控制显示信息停、显示报价、肋部报价、输入数量可为负数等
        /// </summary>
        public int ModelCount;

        /// <summary>
        /// 标识字段  本控件是否已加载
        /// </summary>
        private bool isLoaded = false;


        /// <summary>
        /// 标识字段  手工录入价格
        /// </summary>
        private bool autoPriceByHand = false;

        /// <summary>
        /// 标识字段  价格是否自动获取
        /// </summary>
        private bool autoPrice = true;

        /// <summary>
        /// 标识字段  是否首次初始化
        /// </summary>
        private bool isfirstinit = true;

        /// <summary>
        /// 界面设置模板
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();

        /// <summary>
        /// 配置类型
        /// </summary>
        private ConfigType configtype = ConfigType.MultiFutuCommandInput;

        /// <summary>
        /// 委托价格
        /// </summary>
        private double? price = 0;

        #endregion

        #region 属性
        /// <summary>
        /// 是否显示盘口
        /// </summary>
        private bool _IsShowPankou = true;

        #endregion

        #region 构造函数 初始化等
        /// <summary>
        /// 构造函数
        /// </summary>
        public MultiFutuCommandInputViewModel() : base()
        {
            // Stays false until Init has finished, so code that checks isLoaded can ignore changes
            // raised while the view is still being built.
            isLoaded = false;

            // A fresh GUID per instance keeps the radio buttons of two open instances of this view
            // in separate WPF groups; a fixed name would let a click in one instance clear the
            // selection in the other.
            DFKRadioButtonGroupName = Guid.NewGuid().ToString();

            // Forced saves, account re-sorting and position double-clicks reach this view through
            // the event aggregator, so these handlers can run before Init has been called.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<SortAccount>>().Subscribe(SortAccounts);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickTradeSumPositionCommandArgs>>().Subscribe(CalcByDoubleClickPosiInfo);

            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);
            // Assigns the backing field directly, so no change notification is raised; the clear
            // button stays hidden until a contract is chosen.
            crossButtonVisibility = Visibility.Hidden;//整体初使界面的x隐去

            EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Subscribe(SetSysParam);

            // These handlers are attached to shared data-center singletons, so account, net-value
            // and position updates reach every instance of this view that has been created.
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountUpdated += InAccountDataCenter_OnAccountUpdated;   //产生回报
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountProductNAVUpdated += InAccountDataCenter_OnAccountProductNAVUpdated;//资金型的产品的单位净值更新
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountsUpdated += InStockAccountDataCenter_OnAccountsUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated += Instance_OnPositionUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied += Instance_OnPositionRecevied;
            PositionHelper.FutuPositionHelper.PositionProfitUpdate += FutuPositionHelper_PositionProfitUpdate; //更新界面

            // Created empty here so later code can add confirmed and sent orders without checking
            // for null.
            orderConfirmInfos = new List<StockCommandInfoRsp>();
            sendOrderInfos = new List<StockCommandInfoRsp>();

            // InitDate is read as a string whose first eight characters are digits laid out as
            // year (4), month (2) and day (2).
            var operatorSetUp = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo();
            var dateFormate = operatorSetUp.InitDate.ToString();

            // The command end date is that day at 15:00:00. A string shorter than eight characters
            // makes Substring throw, and non-digit characters make int.Parse throw, so the
            // constructor fails in either case.
            commandEndDate = new DateTime(int.Parse(dateFormate.Substring(0, 4)),
                                            int.Parse(dateFormate.Substring(4, 2)),
                                            int.Parse(dateFormate.Substring(6, 2)), 15, 0, 0);

            // Each time the direction filter changes, filterOperator runs and the account funds
            // are recomputed through ItemIsSelectedChange.
            this.FilterOperator += filterOperator;
        }

        /// <summary>
        /// 双击持仓明显列表时，根据持仓信息设置委托界面
        /// </summary>
        /// <param name="args"></param>
        private void CalcByDoubleClickPosiInfo(DoubleClickTradeSumPositionCommandArgs args)
        {
            // A null argument leaves every setting unchanged.
            if (args != null)
            {
                // Setting the contract runs the SelectedContractCode setter, which reconfigures
                // the quantity and price limits and subscribes to quotes before the accounts below
                // are selected.
                SelectedContractCode = DataToNoMap.Instance.GetContractCodeInfo(args.ContractCodeNo);

                // Only the account whose asset account, exchange group and product all match the
                // clicked position ends up selected; every other account is deselected, so earlier
                // selections are replaced rather than added to.
                foreach (var account in Accounts)
                {
                    if (account.AccountInfo.AssetAccoNo == args.Asset_account_No && account.AccountInfo.Exch_group_No == args.Exch_group_No && account.AccountInfo.Product_No == args.Product_No)
                    {
                        account.IsSelect = true;
                    }
                    else
                    {
                        account.IsSelect = false;
                    }
                 }//end foreach

                // When the direction is locked the user's chosen direction is kept; otherwise the
                // clicked position's direction picks the closing side.
                if (!IsLockDir)
                {
                    // LngshtType 1 selects sell-close and any other value selects buy-close. All
                    // other direction flags are cleared first so that exactly one direction
                    // remains selected.
                    if (args.LngshtType == 1)
                    {
                        IsSelectSellCloseToday = IsSelectSellOpen = IsSelectBuyOpen = IsSelectBuyCloseToday = IsSelectBuyClose = false;
                        IsSelectSellClose = true;
                    }
                    else
                    {
                        IsSelectSellCloseToday = IsSelectSellOpen = IsSelectBuyOpen = IsSelectBuyCloseToday = IsSelectSellClose = false;
                        IsSelectBuyClose = true;
                    }
                }

                // The position's hedge flag is matched against the investment types Init creates
                // (1, 2, 3); if nothing matches, the first entry is used.
                SelectInvestmentType = AllInvestmentTypeInfos.FirstOrDefault(o => o.Qty_type == args.HedgeFlag);

                //投机套保
                if (SelectInvestmentType == null)
                {
                    SelectInvestmentType = AllInvestmentTypeInfos.FirstOrDefault();
                }


                // Only quantity type 1 (shown in lots by the contract setter) fills the volume
                // with the position's closable volume; for every other quantity type the volume is
                // reset to 0, because a lot count would not fit a percentage or amount unit.
                if (QtyTypeInfo.Qty_type == 1)
                {
                    Volume = (double)args.CanCloseVolume;
                }
                else
                {
                    Volume = 0;
                }
            }
        }

        /// <summary>
        /// 当输入方向有过滤器时，提示新的信息
        /// </summary>
        public void filterOperator()
        {
            //更新资金
            ItemIsSelectedChange(null, null);
        }

        /// <summary>
        /// 当整个界面的数据加载完毕后，再对数据做处理
        /// </summary>
        public void Init()
        {
            // PB systems enter the validity period as date and time; other systems enter a date
            // only.
            if (ConfigDataCenter.IsPBSystem)
            {
                //组合条框
                TimeInputMode = InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode = InputMode.DatePicker;
            }
            // Price types must exist before anything selects one, because SetPriceType searches
            // InputPriceTypeInfo.
            InitPriceType();
            InitBtnContent();

            // Replaces the default template created at construction with the one stored on the
            // server for this config type.
            st = SetupTemplateHelper.LoadFromServer(configtype);

            // An empty group name falls back to the all-accounts group before InitAccountGroups
            // reads it.
            if (string.IsNullOrEmpty(st.AccountGroupName))
            {
                st.AccountGroupName = "全部账号";
            }

            this.IsShowPankou = st.IsShowPankou;
            this.IsLockAllot = st.IsLockAllot;

            // The all-selected flag is taken from local config (default true) rather than from the
            // server template, and must be set before InitAccountGroups runs.
            st.IsAllSelected = ConfigCenter.Instance.GetConfigBool(configtype, "IsAllSelected", true);
            InitAccountGroups();

            QtyInfosInit();

            // The template stores the direction as 1 buy-open, 2 buy-close, 3 buy-close-today, 4
            // sell-open, 5 sell-close, 6 sell-close-today; any other value, including 0, falls
            // back to buy-open.
            switch (st.Dir)
            {
                case 1:
                    IsSelectBuyOpen = true;
                    break;
                case 2:
                    IsSelectBuyClose = true;
                    break;
                case 3:
                    IsSelectBuyCloseToday = true;
                    break;
                case 4:
                    IsSelectSellOpen = true;
                    break;
                case 5:
                    IsSelectSellClose = true;
                    break;
                case 6:
                    IsSelectSellCloseToday = true;
                    break;
                default:
                    IsSelectBuyOpen = true;
                    break;
            }

            // The direction above is restored before IsLockDir is applied, so a locked direction
            // still receives its saved value.
            IsLockAccount = st.IsLockAccount;
            IsLockDir = st.IsLockDir;
            IsLockOperator = st.IsLockOperator;
            IsLockTime = st.IsLockTime;

            // DFKShowType 1 selects the block layout and any other value selects the list layout;
            // the two flags are always opposite.
            BlockIsChecked = st.DFKShowType == 1 ? true : false;
            ListIsChecked = !BlockIsChecked;

            // These two subscriptions sit outside the isfirstinit guard, so every call to Init
            // subscribes them again.
            EventAggregator.GetEvent<PubSubEvent<ObservableCollection<UnitGroupSetModel>>>().Subscribe(UpDateAccountGroups);
            EventAggregator.GetEvent<PubSubEvent<SelectedFutuMultCommCustonQuotationArgs>>().Subscribe(SetSelectContrctBySelectCustonQuo);

            // Investment types: 1 speculation, 2 hedge, 3 arbitrage. The list is rebuilt on each
            // Init and reset to speculation, the first entry.
            List<OrderQtyTypeInfo> al = new List<OrderQtyTypeInfo>()
            {
                new OrderQtyTypeInfo("投机",1),
                new OrderQtyTypeInfo("套保",2),
                new OrderQtyTypeInfo("套利",3),
            };
            AllInvestmentTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(al);
            SelectInvestmentType = AllInvestmentTypeInfos.FirstOrDefault();
            // DoCalcQty is attached to ActionAutoCalcQty only on the first Init, so calling Init
            // again does not make quantities get calculated twice.
            if (isfirstinit)
            {
                isfirstinit = false;
                ActionAutoCalcQty += DoCalcQty; //计算份额
            }

            // Set last so that anything checking isLoaded sees true only after the template,
            // directions and locks are all in place.
            isLoaded = true;
        }

        #region 价格类型
        /// <summary>
        /// 交易价格类型
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> _InputPriceTypeInfo = new ObservableCollection<OrderQtyTypeInfo>();

        /// <summary>
        /// 选中的价格类型
        /// </summary>
        private OrderQtyTypeInfo selectedInputPrice;

        /// <summary>
        /// 价格类型初使化
        /// </summary>
        private void InitPriceType()
        {
            // Code 2 is the user-entered price and is listed first, so any fallback to
            // FirstOrDefault selects manual entry; the other codes are bid one (1), ask one (3),
            // last (4), limit-down (5), limit-up (6) and previous settlement (7).
            List<OrderQtyTypeInfo> al = new List<OrderQtyTypeInfo>()
            {
                new OrderQtyTypeInfo("指定价",2),
                new OrderQtyTypeInfo("买一价",1),
                new OrderQtyTypeInfo("卖一价",3),
                new OrderQtyTypeInfo("最新价",4),
                new OrderQtyTypeInfo("跌停价",5),
                new OrderQtyTypeInfo("涨停价",6),
                new OrderQtyTypeInfo("昨结算价",7)
            };
            // Replacing the whole collection raises one change notification for the bound list
            // instead of one per item.
            InputPriceTypeInfo = new ObservableCollection<OrderQtyTypeInfo>(al);
        }

        /// <summary>
        /// 根据方向设置价格类型
        /// </summary>
        /// <param name="dir"></param>
        private void SetPriceType(int dir)
        {
            // Buy and sell directions each have their own configured price-type code, read as a
            // string such as "3".
            string BuyPriceType = ConfigCenter.Instance.GetConfigStr(configtype, "buy_price_type");
            string SellPriceType = ConfigCenter.Instance.GetConfigStr(configtype, "sell_price_type");
            // Code 4, the last price, is the default for directions 7 and 8 and for any unknown
            // direction.
            string inputPrice = "4";
            switch (dir)
            {
                case 1://买开
                case 2://买平
                case 3://买平二
                    inputPrice = BuyPriceType;
                    break;
                case 4://卖开
                case 5://卖平
                case 6://卖平二
                    inputPrice = SellPriceType;
                    break;
                case 7://空开
                case 8://多开
                    inputPrice = "4";
                    break;
                default:
                    inputPrice = "4";
                    break;
            }

            // Codes are compared as strings. For example, dir 5 with sell_price_type "3" selects
            // the ask-one entry. A missing config value or an unknown code finds nothing and falls
            // through to the fallback below.
            var info = InputPriceTypeInfo.FirstOrDefault(o => o.Qty_type.ToString() == inputPrice);

            // The fallback is the first entry, which InitPriceType makes code 2 (manual price), so
            // the user must type a price.
            if (info == null)
            {
                info = InputPriceTypeInfo.FirstOrDefault();
            }
            // Assigning through the property runs the setter below, which switches pricing mode
            // and recalculates.
            SelectedInputPrice = info;

        }

        /// <summary>
        /// 交易价格类型
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> InputPriceTypeInfo
        {
            get { return _InputPriceTypeInfo; }
            set { SetProperty(ref _InputPriceTypeInfo, value); }
        }

        /// <summary>
        /// 选中的价格类型
        /// </summary>
        public OrderQtyTypeInfo SelectedInputPrice
        {
            get { return selectedInputPrice; }
            set
            {
                // The side effects below run even when the same price type is assigned again,
                // because the result of SetProperty is not checked.
                SetProperty(ref selectedInputPrice, value);
                // Any type other than 2 turns on automatic pricing and refreshes the price from
                // quotes through UpdatePriceByConfig(0). Type 2 turns on manual entry and leaves
                // the current price unchanged.
                if (value.Qty_type != 2)
                {
                    autoPrice = true;
                    autoPriceByHand = false;
                    UpdatePriceByConfig(0);
                }
                else
                {
                    autoPrice = false;
                    autoPriceByHand = true;
                }

                // Recalculation runs after the pricing mode flags are updated, so it uses the
                // newly chosen mode.
                DoChangeAsync(null, true, false);
            }
        }

        #endregion

        #region 买卖开平设置
        /// <summary>
        /// Backing fields for the eight button captions; InitBtnContent fills them through the
        /// public properties so the bound buttons are notified.
        /// </summary>
        private string _BuyOpenBtnContent;
        private string _BuyCloseBtnContent;
        private string _LongAimRatioBtnContent;
        private string _SellOpenBtnContent;
        private string _SellCloseBtnContent;
        private string _ShortAimRatioBtnContent;
        private string _SellCloseTodayBtnContent;
        private string _BuyCloseTodayBtnContent;

        /// <summary>
        /// 初使化按钮显示
        /// </summary>
        private void InitBtnContent()
        {
            // When the bull/bear option is set, the buttons are labelled by long/short position
            // instead of buy/sell. For example, buy-close is labelled as closing a short position
            // and sell-close as closing a long one.
            _isOrderWayBullBear = ConfigCenter.Instance.GetConfigBool(configtype, "IsOrderWayBullBear", false);
            if (_isOrderWayBullBear)
            {
                BuyOpenBtnContent = "多头开仓";
                BuyCloseBtnContent = "空头平仓";
                LongAimRatioBtnContent = "多头目标到";
                SellOpenBtnContent = "空头开仓";
                SellCloseBtnContent = "多头平仓";
                ShortAimRatioBtnContent = "空头目标到";
                BuyCloseTodayBtnContent = "平今空头";
                SellCloseTodayBtnContent = "平今多头";
            }
            else
            {
                BuyOpenBtnContent = "买开仓";
                BuyCloseBtnContent = "买平仓";
                LongAimRatioBtnContent = "买多目标到";
                SellOpenBtnContent = "卖开仓";
                SellCloseBtnContent = "卖平仓";
                ShortAimRatioBtnContent = "卖空目标到";
                BuyCloseTodayBtnContent = "买平今";
                SellCloseTodayBtnContent = "卖平今";
            }
        }

        /// <summary>
        /// 买开
        /// </summary>
        public string BuyOpenBtnContent
        {
            get { return _BuyOpenBtnContent; }
            set { SetProperty(ref _BuyOpenBtnContent, value); }
        }
        /// <summary>
        /// 买平
        /// </summary>
        public string BuyCloseBtnContent
        {
            get { return _BuyCloseBtnContent; }
            set { SetProperty(ref _BuyCloseBtnContent, value); }
        }
        /// <summary>
        /// 买多目标到
        /// </summary>
        public string LongAimRatioBtnContent
        {
            get { return _LongAimRatioBtnContent; }
            set { SetProperty(ref _LongAimRatioBtnContent, value); }
        }

        /// <summary>
        /// 卖开
        /// </summary>
        public string SellOpenBtnContent
        {
            get { return _SellOpenBtnContent; }
            set { SetProperty(ref _SellOpenBtnContent, value); }
        }
        /// <summary>
        /// 卖平
        /// </summary>
        public string SellCloseBtnContent
        {
            get { return _SellCloseBtnContent; }
            set { SetProperty(ref _SellCloseBtnContent, value); }
        }
        /// <summary>
        /// 卖空目标到
        /// </summary>
        public string ShortAimRatioBtnContent
        {
            get { return _ShortAimRatioBtnContent; }
            set { SetProperty(ref _ShortAimRatioBtnContent, value); }
        }

        /// <summary>
        /// 卖平今
        /// </summary>
        public string SellCloseTodayBtnContent
        {
            get { return _SellCloseTodayBtnContent; }
            set { SetProperty(ref _SellCloseTodayBtnContent, value); }
        }
        /// <summary>
        /// 买平今
        /// </summary>
        public string BuyCloseTodayBtnContent
        {
            get { return _BuyCloseTodayBtnContent; }
            set { SetProperty(ref _BuyCloseTodayBtnContent, value); }
        }

        /// <summary>
        /// 是否上期所
        /// </summary>
        private Visibility visibleColseToday = Visibility.Collapsed;
        /// <summary>
        /// 多空单边还是多空同边
        /// </summary>
        private bool _isOrderWayBullBear = false;
        #endregion
        #endregion

        #region 合约选择
        /// <summary>
        /// 控件焦点转移事件
        /// </summary>
        public event ControlFocusHandler ControlFocusEvent;

        /// <summary>
        /// 合约控件名称
        /// </summary>
        private string StockCodeBox = "RadAutoCompleteBoxStock";

        /// <summary>
        /// x的显示状态
        /// </summary>
        private Visibility crossButtonVisibility;

        /// <summary>
        /// 是否上期所
        /// </summary>
        public Visibility VisibleColseToday
        {
            get
            {
                return visibleColseToday;
            }
            set
            {
                SetProperty(ref visibleColseToday, value);
            }
        }

        /// <summary>
        /// 清除委托合约的选择
        /// </summary>
        /// <param name="obj"></param>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            // Setting the contract to null through the property hides the clear button and
            // requests the last quotation; the typed text is cleared separately.
            SelectedContractCode = null;
            CodeText = "";
        }

        //清除button的命令
        public DelegateCommand<object> ClearSelectionCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// x的显示状态
        /// </summary>
        public Visibility CrossButtonVisibility
        {
            get
            {
                return crossButtonVisibility;
            }
            set
            {
                SetProperty(ref crossButtonVisibility, value);
            }
        }

        /// <summary>
        /// 合约
        /// </summary>
        public ContractCodeInfo SelectedContractCode
        {
            get { return selectedContractCode; }
            set
            {
                // The whole setup below runs only when a different contract is assigned; assigning
                // the same instance again does nothing.
                if (selectedContractCode != value)
                {
                    SetProperty(ref selectedContractCode, value);

                    if (value != null)
                    {
                        if (QtyTypeInfo != null)
                        {
                            // Quantity types 3, 4, 5, 8, 9, 10 and 11 are percentages: step 1, two
                            // decimals, maximum 100, and no allotment panel. Type 1 is lots and
                            // types 2 and 14 are amounts in units of ten thousand yuan, both
                            // unbounded with allotment shown. Any other type leaves the previous
                            // limits in place.
                            if (QtyTypeInfo.Qty_type == 3
                                || QtyTypeInfo.Qty_type == 4
                                || QtyTypeInfo.Qty_type == 5
                                || QtyTypeInfo.Qty_type == 8
                                || QtyTypeInfo.Qty_type == 9
                                || QtyTypeInfo.Qty_type == 11
                                || QtyTypeInfo.Qty_type == 10)
                            {
                                VolumeStepValue = 1;
                                VolumeDecimal = 2;
                                VolumeMaxnum = 100;
                                VolumeUnit = "%";
                                IsShowAllot = false;
                            }
                            else if (QtyTypeInfo.Qty_type == 1)
                            {
                                VolumeStepValue = 1;
                                VolumeDecimal = 0;
                                VolumeMaxnum = long.MaxValue;
                                VolumeUnit = "手";
                                IsShowAllot = true;
                            }
                            else if (QtyTypeInfo.Qty_type == 2 || QtyTypeInfo.Qty_type == 14)
                            {
                                VolumeStepValue = 1;
                                VolumeDecimal = 0;
                                VolumeMaxnum = long.MaxValue;
                                VolumeUnit = "万元";
                                IsShowAllot = true;
                            }
                        }
                        else
                        {

                            // With no quantity type chosen, the step is the contract's trading
                            // unit. value is non-null in this branch, so the 100 default is not
                            // reached.
                            VolumeStepValue = SelectedContractCode == null ? 100 : SelectedContractCode.Contract_unit;
                            VolumeUnit = "";
                        }

                        // The price input takes its step and number of decimals from the contract.
                        PriceStepValue = SelectedContractCode.Step_price;
                        PriceDecimal = SelectedContractCode.Precision;

                        CrossButtonVisibility = Visibility.Visible;

                        // Exchange 12 is the only one for which the close-today option is shown;
                        // for every other exchange it is collapsed.
                        if (value.Exchange_no == 12)
                        {
                            VisibleColseToday = Visibility.Visible;
                        }
                        else
                        {
                            VisibleColseToday = Visibility.Collapsed;
                        }

                        // Adding the contract to the custom quotation list is queued through
                        // Dispatcher.BeginInvoke, so it runs after this setter returns rather than
                        // inside it.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            EventAggregator.GetEvent<PubSubEvent<AddCustonFutuQuoArgs>>().Publish(new AddCustonFutuQuoArgs
                            {
                                Contract_code_no = value.Contrc_code_no,
                                ExchangeName = value.Exchange_name,
                                ExchangeNo = value.Exchange_no,
                                InstrumentId = value.Contract_code,
                                InstrumentName = value.Contract_name
                            });
                        }), "SelectedContractCode");

                        #region 订阅
                        // This instance is passed as the IQuotaCallBack, so quotes for the new
                        // contract come back through its callback methods.
                        QuotationDataCenter.Instance.SubQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code, this);
                        #endregion

                        //获取资金比
                        GetAssetMarginRatio(0);
                        //设置优先保证金率
                        marginRatioPrefer = GetMarginRatioPrefer(value);
                    }
                    else
                    {
                        // With no contract the clear button is hidden, and the quote subscription
                        // and margin settings from the previous contract stay as they were.
                        CrossButtonVisibility = Visibility.Hidden;
                    }
                    // The last quotation is requested in both branches, whether a contract was set
                    // or cleared.
                    ReqLastQuotation();
                }
            }
        }

        /// <summary>
        /// 按目标比例判断各选中账户的委托方向
        /// </summary>
        private void JudgeAimAccoDir()
        {
            // Only selected accounts receive a direction, and each one's order_dir is decided by
            // comparing its current ratio with the target in Volume.
            foreach (Account account in Accounts.Where(o => o.IsSelect))
            {
                // Type 25 compares margin against net value and type 26 compares market value
                // against net value; any other quantity type leaves order_dir unchanged.
                if (intqtytype == 25)
                {
                    //保证金占净值比
                    double currRatio = account.AccountInfo.CurrMarginPropPdNav * 100;
                    // The ratio is a fraction, so it is scaled to a percent before being compared
                    // with Volume. For example, 0.3 becomes 30: with a long target of 40 the
                    // result is "110", and with a long target of 20 it is "220". If neither target
                    // button is selected, order_dir is left unchanged.
                    if (currRatio <= Volume && IsSelectLongAimRatio)
                    {
                        account.order_dir = "110";
                    }
                    else if (currRatio <= Volume && IsSelectShortAimRatio)
                    {
                        account.order_dir = "210";
                    }
                    else if (currRatio > Volume && IsSelectLongAimRatio)
                    {
                        account.order_dir = "220";
                    }
                    else if (currRatio > Volume && IsSelectShortAimRatio)
                    {
                        account.order_dir = "120";
                    }
                }
                else if (intqtytype == 26)
                {
                    //市值占净值比
                    double currRatio = account.AccountInfo.MarketValuePropPdNav * 100;
                    // Same four outcomes as type 25, using the market-value ratio: at or below
                    // target gives "110" (long) or "210" (short), above target gives "220" (long)
                    // or "120" (short).
                    if (currRatio <= Volume && IsSelectLongAimRatio)
                    {
                        account.order_dir = "110";
                    }
                    else if (currRatio <= Volume && IsSelectShortAimRatio)
                    {
                        account.order_dir = "210";
                    }
                    else if (currRatio > Volume && IsSelectLongAimRatio)
                    {
                        account.order_dir = "220";
                    }
                    else if (currRatio > Volume && IsSelectShortAimRatio)
                    {
                        account.order_dir = "120";
                    }
                }
            }
        }

        #endregion

        #region  公共属性
        /// <summary>
        /// 账户分组
        /// </summary>
        private AccountGroupInfoModel accountGroupInfo;

        /// <summary>
        /// 账户分组列表
        /// </summary>
        private ObservableCollection<AccountGroupInfoModel> accountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();

        private System.Timers.Timer timer;

        /// <summary>
        /// 选中的合约
        /// </summary>
        private ContractCodeInfo selectedContractCode = null;

        /// <summary>
        /// 数量类型锁定标识
        /// </summary>
        private bool _IsLockQtyType;

        /// <summary>
        /// 部分标识锁定标识
        /// </summary>
        private bool _IsLockAccount = false;

        /// <summary>
        /// 方向
        /// </summary>
        private bool _IsLockDir = false;

        /// <summary>
        /// 交易员
        /// </summary>
        private bool _IsLockOperator = false;

        /// <summary>
        /// 数量分配
        /// </summary>
        private bool isLockAllot = false;

        /// <summary>
        /// 有效期
        /// </summary>
        private bool isLockTime = false;

        /// <summary>
        /// 碎片分块 标识
        /// </summary>
        private bool _BlockIsChecked = true;

        /// <summary>
        /// 碎片列表标识
        /// </summary>
        private bool _ListIsChecked = false;

        /// <summary>
        /// 账户权限类型
        /// </summary>
        private ClientType ThisClientType = ClientType.MULTI_BO;

        /// <summary>
        /// 数量类型
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> qtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();

        /// <summary>
        /// 数量类型
        /// </summary>
        private OrderQtyTypeInfo qtyTypeInfo;

        /// <summary>
        /// 投资类型
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> allinvestmentTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();

        /// <summary>
        /// 份额分配类型
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> allotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();

        /// <summary>
        /// 份额分配类型
        /// </summary>
        private OrderQtyTypeInfo allotTypeInfo;

        /// <summary>
        /// 委托方式
        /// </summary>
        private OrderQtyTypeInfo selectInvestmentType;//投机

        /// <summary>
        /// 客户端需要初始化的账户数量
        /// </summary>
        private int InitAccountSum = 0;
        private int InitAccountCount = 0;

        /// <summary>
        /// 合约信息   用于委托状态对应合约显示
        /// </summary>
        private List<StockCodeInfo> codeInfoList;
        /// <summary>
        /// 委托成功信息列表
        /// </summary>
        private List<StockCommandInfoRsp> orderConfirmInfos;
        /// <summary>
        /// 发送的委托信息列表
        /// </summary>
        private List<StockCommandInfoRsp> sendOrderInfos;

        /// <summary>
        /// 操作员信息
        /// </summary>
        OperatorInfoModel _operatorInfo;

        /// <summary>
        /// 交易员列表
        /// </summary>
        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();

        /// <summary>
        /// 交易员是否显示
        /// </summary>
        private Visibility isOperatorVisiable = ConfigDataCenter.IsCommandNeedTrader ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// 委托有效期
        /// </summary>
        private DateTime commandEndDate;

        /// <summary>
        /// 有效期类型
        /// </summary>
        private InputMode timeInputMode;

        /// <summary>
        /// 计量单位
        /// </summary>
        private double volumeStepValue = 1;

        /// <summary>
        /// 数量小数位位数
        /// </summary>
        private int volumeDecimal;

        /// <summary>
        /// 手数数量框最大值
        /// </summary>
        private long? volumeMaxnum;

        /// <summary>
        /// 选中方向的可平数量合计
        /// </summary>
        private double availableAmtTotal = 0.0;

        /// <summary>
        /// 数量单位
        /// </summary>
        private string volumeUnit = "份";

        /// <summary>
        /// 合约
        /// </summary>
        private string codeText;
        #endregion

        #region 委托区属性
        //对于当前UI设计按钮样式相同，无具体命名
        private Style _ButtonStyle;
        private Style backgroundBrush;

        /// <summary>
        /// 投机方式控件标识
        /// </summary>
        private bool isSelectBuyOpen;

        /// <summary>
        /// The six direction flags are set one at a time by Init and, with the others cleared, by
        /// the position double-click.
        /// </summary>
        private bool isSelectBuyClose;

        private bool isSelectBuyCloseToday;

        private bool isSelectSellOpen;

        private bool isSelectSellClose;

        private bool isSelectSellCloseToday;

        /// <summary>
        /// The long and short target-ratio flags are read by JudgeAimAccoDir to choose each
        /// account's direction.
        /// </summary>
        private bool isSelectLongAimRatio;

        private bool isSelectShortAimRatio;
        #endregion

        #region 委托区处理属性
        /// <summary>
        /// 账户资金信息-总  用于目标资金比的计算
        /// </summary>
        private double TotalCurrentHoldQty = 0.0;  //账户持仓市值合计
        private double TotalBeginHoldQty = 0.0;    //账户期初市值合计
        private double TotalBeginAmt = 0.0;        //账户期初资金合计
        private double TotalAvailableQty = 0.0;    //账户可用头寸合计
        private double TotalAvailableAmt = 0.0;    //账户可用资金合
        private double TotalWeightRatio = 0.0;     //账户权益权重合计
        private double TotalNAV = 0.0;             //账户权益合计
        private double TotalFloatBalance = 0.0;    //账户浮动盈亏合计

        /// <summary>
        /// 价格步长值
        /// </summary>
        private double priceStepValue = 0.1;

        /// <summary>
        /// 价格小数位位数
        /// </summary>
        private int priceDecimal = 1;

        /// <summary>
        /// 委托数量
        /// </summary>
        private double? volume = 1;

        /// <summary>
        /// 买价对应的价格类型
        /// </summary>
        private string _buyPriceType;

        /// <summary>
        /// 卖价对应的价格类型
        /// </summary>
        private string _sellPriceType;

        /// <summary>
        /// 界面显示的最新价
        /// </summary>
        private double LastPrice = 0;

        private int _MaxQty;
        private double UpPrice = 0;
        private double DownPrice = 0;
        /// <summary>
        /// 报价
        /// </summary>        
        private StockRealTime _realTimeData;
        #endregion

        #region 委托区命令
        /// <summary>
        /// 风险试算
        /// </summary>
        private ICommand riskCalcCommand;

        /// <summary>
        /// 是否风险试算触发的倒挂检查
        /// </summary>
        private bool fromrisk = false;

        /// <summary>
        /// 数量试算
        /// </summary>
        private ICommand qtyCalcCommand;

        /// <summary>
        /// 数量类型
        /// </summary>
        private int intqtytype = 0;
        /// <summary>
        /// 分配方式
        /// </summary>
        private int intallottype = 0;

        /// <summary>
        /// 用于计算的数量
        /// </summary>
        private double volumeforcalc = 0;

        /// <summary>
        /// 合约方向
        /// </summary>
        private int contrcdir = 0;

        /// <summary>
        /// 委托方向
        /// </summary>
        private int orderdir = 0;

        /// <summary>
        /// 合约最小变动单位
        /// </summary>
        private int minunit = 0;

        /// <summary>
        /// 优先保证金比例
        /// </summary>
        double marginRatioPrefer = 0;


        /// <summary>
        /// 准备发送标识
        /// </summary>
        private bool REQ_CHASH_FIRST = false;
        private bool REQ_CHASH_SECOND = false;
        private bool REQ_POSITION = false;
        private int CalcAccountCount = 0;

        /// <summary>
        /// 参数设置命令
        /// </summary>
        private ICommand setParamCommand;

        /// <summary>
        /// 数量类型委托状态下默认按钮文字显示内容
        /// </summary>
        private string _OkContenName = String.Empty;

        /// <summary>
        /// 记录委托按钮类型
        /// </summary>
        private string _bsModelType = String.Empty;

        /// <summary>
        /// 导出数据命令
        /// </summary>
        private ICommand _exportDataCommand;

        /// <summary>
        /// 委托命令
        /// </summary>
        private ICommand okCommand;

        /// <summary>
        /// 列设置命令
        /// </summary>
        private ICommand customColumnsCommand;

        /// <summary>
        /// 是否保存委托记录至数据库
        /// </summary>
        private bool _needSave = true;

        /// <summary>
        /// 实盘参调价平仓最优价查询次数
        /// </summary>
        private int QuerySendCount;
        #endregion
    }
}
