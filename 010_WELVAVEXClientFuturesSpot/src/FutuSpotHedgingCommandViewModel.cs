/*
 * Backs a window that issues a paired futures command and spot-basket commands. The user picks a
 * hedging combination, which selects one futures and one spot account, then a contract, lot count,
 * basket and number of basket copies. Much of the logic sits in property setters, so one
 * assignment cascades: the open/close mode sets captions, the futures open or close side, a
 * default futures price and each basket line's direction and cap, while account, contract and
 * hedge-flag changes re-request the margin ratio and re-read the closable volume. Server data
 * comes back through asynchronous request callbacks, data-center events and quote pushes to
 * OnQuotationRecevied. DoOKDouble, DoOKFutu and DoOKSpot validate the form, then either open a
 * confirmation dialog or send the commands under one batch number, counting the replies to report
 * failures once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom.Model;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using InputMode = Telerik.Windows.Controls.InputMode;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter.Model;

namespace WELVAVEX.Client.FuturesSpot
{
  public  class FutuSpotHedgingCommandViewModel: LDWindowViewModel, IQuotaCallBack
    {
        #region 全局属性
        private Style backgroundBrush;
        /// <summary>
        /// Border style bound by the view; the two mode setters swap it between
        /// LDStyle.BuyBorderStock and LDStyle.SellBorderStock.
        /// </summary>
        public Style BackgroundBrush
        {
            get { return backgroundBrush; }
            set { SetProperty(ref backgroundBrush, value); }
        }
        private bool isOpenPosition = false;
        /// <summary>
        /// Open mode, chosen at load when the saved st.Dir is 1. Setting it true turns IsEveningUp
        /// off and rebuilds the futures defaults and basket lines. Setting it false only collapses
        /// the spot panel and does not turn IsEveningUp on, so both flags can be false at once, for
        /// example when st.Dir is neither 1 nor 2.
        /// </summary>
        public bool IsOpenPosition
        {
            get { return isOpenPosition; }
            set
            {
                // The value is stored first, so that the calls below, and the setters they
                // trigger, read the new mode through IsOpenPosition.
                SetProperty(ref isOpenPosition, value);
                if (value)
                {
                    // This passes through the IsEveningUp setter, whose false branch only stores
                    // the value, so the two mode setters do not call back into each other.
                    IsEveningUp = false;
                    BackgroundBrush = LDStyle.BuyBorderStock;
                    ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                    // In open mode DoFutuCommand sends PositionDirection.Short for the futures
                    // leg, while the loop below gives the basket lines direction 1, so the futures
                    // captions name selling to open and selling to close.
                    BtnBuyText = "卖出开仓";
                    BtnSellText = "卖出平仓";
                    FutuDirBtnTag = "sell";

                    // Open mode starts on the futures open side. The IsSelectBuy setter switches
                    // the available figure to margin in yuan and requests the margin ratio again.
                    IsSelectBuy = true;
                    if (SelectedContractCode != null)
                    {
                        // The margin request carries an order_dir that depends on IsOpenPosition,
                        // so it is sent again after the mode changes.
                        GetMarginLevel();
                        QuotationData quota = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
                        if(quota!=null)
                        {
                            // Default price from the last cached quote. The sell_price_type
                            // setting picks the book side: empty or "1" takes bid1, "2" takes
                            // ask1, each only when that price is above 1e-06; otherwise the last
                            // price is kept. The deviation percent is applied, the result is moved
                            // to the nearest Step_price and clamped to the daily limits. Example:
                            // bid1 4012.3, deviation 0.05, step 0.2 gives 4012.3 × 100.05 / 100 =
                            // 4014.306, /0.2 = 20071.53, rounded to 20072, so 4014.4.
                            double futuPrice = quota.futuData.LastPrice;
                            string configStr = ConfigCenter.Instance.GetConfigStr(configtype, "sell_price_type");
                            if (string.IsNullOrWhiteSpace(configStr) && quota.futuData.BidPrice1 > 1e-06)
                                futuPrice = quota.futuData.BidPrice1;
                            else if (configStr == "1" && quota.futuData.BidPrice1 > 1e-06)
                                futuPrice = quota.futuData.BidPrice1;
                            else if (configStr == "2" && quota.futuData.AskPrice1 > 1e-06)
                                futuPrice = quota.futuData.AskPrice1;
                            // FutuPriceDeviation is a percentage: -0.1 lowers the price by a tenth
                            // of a percent, 2 raises it by two percent.
                            futuPrice = futuPrice * (100 + FutuPriceDeviation) / 100;
                            // Dividing by the tick, rounding to a whole number and multiplying
                            // back snaps the price to a multiple of Step_price; Math.Round without
                            // a mode rounds exact halves to the even neighbour.
                            futuPrice = Math.Round(futuPrice / SelectedContractCode.Step_price, 0) * SelectedContractCode.Step_price;
                            //有偏离值按最小价位次序截取
                            if (futuPrice > quota.futuData.UpperLimitPrice) //涨停按涨停价
                                futuPrice = quota.futuData.UpperLimitPrice;
                            if (futuPrice < quota.futuData.LowerLimitPrice) //跌停按跌停价
                                futuPrice = quota.futuData.LowerLimitPrice;
                            // The FuturesPrice setter rounds again to FutuPriceDecimal places and
                            // recomputes MarginDeposit from the new price.
                            FuturesPrice = futuPrice;
                        }
                        else
                        {
                            // No cached quote yet: OnQuotationRecevied fills the price from the
                            // next push for this contract and then clears the flag.
                            autoPrice = true;
                        }
                    }
                    // In open mode the basket is bought, so each line gets direction 1 and no
                    // holding cap; double.MaxValue keeps the SpotNum cap test from ever trimming
                    // the order size.
                    foreach (SpotBasketModel item in SelectedSpotBasket.ChooseSpotBaskets)
                    {
                        item.Direction = 1;
                        item.MaxNumber = double.MaxValue;
                    }
                    IsSpotOpen = Visibility.Visible;
                }
                else
                {
                    IsSpotOpen = Visibility.Collapsed;
                }
            }
        }
        private bool isEveningUp = false;
        /// <summary>
        /// Close mode, chosen at load when st.Dir is 2. Setting it true turns open mode off, picks
        /// the futures open or close side from the current position, sets a default futures price
        /// from the buy_price_type setting and turns the basket lines into sell lines capped by the
        /// spot position. Setting it false only stores the value.
        /// </summary>
        public bool IsEveningUp
        {
            get { return isEveningUp; }
            set
            {
                SetProperty(ref isEveningUp, value);
                if (value)
                {
                    // Turning open mode off runs its false branch, which collapses IsSpotOpen, so
                    // close mode leaves the spot panel hidden.
                    IsOpenPosition = false;
                    BackgroundBrush = LDStyle.SellBorderStock;
                    ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                    // In close mode DoFutuCommand sends PositionDirection.Long, so the futures
                    // captions name buying to open and buying to close.
                    BtnBuyText = "买入开仓";
                    BtnSellText = "买入平仓";
                    FutuDirBtnTag = "buy";

                    // Close side is the first choice; the position test below can move it back to
                    // the open side.
                    IsSelectSell = true;
                    // Picks the futures side from the position of this account, contract,
                    // direction and hedge flag (1 when no flag is chosen). IsOpenPosition is
                    // already false here, so the short position is read. With no position, with a
                    // positive remainder of Execution_release_qty after the six capture fields are
                    // subtracted (the same figure DoOKDouble warns about as a possible
                    // close-today), or with zero CommandCanCloseVolume, the open side is chosen;
                    // otherwise the close side stays.
                    if (SelectedFuturesAccount != null && SelectedContractCode != null)
                    {
                        PositionInfoModel model = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo, SelectedFuturesAccount.Exch_group_No,
                    SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? (int)PositionDirection.Long : (int)PositionDirection.Short, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);
                        if (model == null)
                            IsSelectBuy = true;
                        else if ((model.Execution_release_qty - model.Cur_execution_capture_qty - model.Cur_order_capture_qty - model.Cur_command_capture_qty - model.Pre_execution_capture_qty - model.Pre_order_capture_qty - model.Pre_command_capture_qty > 0) || 
                            new PositionInfo(model).CommandCanCloseVolume == 0)
                            IsSelectBuy = true;
                        else
                            IsSelectSell = true;
                    }
                    // The price rule mirrors open mode but reads buy_price_type: empty takes ask1,
                    // "1" bid1, "2" ask1, each only above 1e-06, then deviation, tick rounding and
                    // limit clamping as above.
                    if (SelectedContractCode != null)
                    {
                        GetMarginLevel();
                        QuotationData quota = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
                        if (quota != null)
                        {
                            double futuPrice = quota.futuData.LastPrice;
                            string configStr = ConfigCenter.Instance.GetConfigStr(configtype, "buy_price_type");
                            if (string.IsNullOrWhiteSpace(configStr) && quota.futuData.AskPrice1 > 1e-06)
                                futuPrice = quota.futuData.AskPrice1;
                            else if (configStr == "1" && quota.futuData.BidPrice1 > 1e-06)
                                futuPrice = quota.futuData.BidPrice1;
                            else if (configStr == "2" && quota.futuData.AskPrice1 > 1e-06)
                                futuPrice = quota.futuData.AskPrice1;
                            futuPrice = futuPrice * (100 + FutuPriceDeviation) / 100;
                            futuPrice = Math.Round(futuPrice / SelectedContractCode.Step_price, 0) * SelectedContractCode.Step_price;
                            //有偏离值按最小价位次序截取
                            if (futuPrice > quota.futuData.UpperLimitPrice) //涨停按涨停价
                                futuPrice = quota.futuData.UpperLimitPrice;
                            if (futuPrice < quota.futuData.LowerLimitPrice) //跌停按跌停价
                                futuPrice = quota.futuData.LowerLimitPrice;
                            FuturesPrice = futuPrice;
                        }
                        else
                        {
                            autoPrice = true;
                        }
                    }

                    // Lines become sell lines (direction 2) whose MaxNumber is the
                    // Command_available_qty of the matching spot position, or 0 when there is no
                    // spot account or no position for that stock.
                    foreach (SpotBasketModel item in SelectedSpotBasket.ChooseSpotBaskets)
                    {
                        item.Direction = 2;
                        item.MaxNumber = GetStockPositionInfo(item.StockCodeNo) == null ? 0 : GetStockPositionInfo(item.StockCodeNo).Command_available_qty;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the spot position for one stock number in the selected spot account, matching
        /// exchange group and asset account number but not product number. Returns null when no
        /// spot account is selected or no position matches; callers read 0 available in that case.
        /// </summary>
        private StockPositionInfoModel GetStockPositionInfo(int StockCodeNo)
        {
            if (SelectedSpotAccount == null)
            {
                return null;
            }
            return TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(p => p.StockCodeNo == StockCodeNo && p.Exch_group_No == SelectedSpotAccount.Exch_group_No
             && p.AssetAccoNo == SelectedSpotAccount.AssetAccoNo);
        }


        #region 对冲组合
        /// <summary>
        /// Replaced as a whole by the combinations callback, which then restores the selection by
        /// number.
        /// </summary>
        private ObservableCollection<HedgingCombinationModel> _HedgingCombinationList = new ObservableCollection<HedgingCombinationModel>();
        public ObservableCollection<HedgingCombinationModel> HedgingCombinationList
        {
            get { return _HedgingCombinationList; }
            set
            {
                SetProperty(ref _HedgingCombinationList, value);
            }
        }
        private HedgingCombinationModel _SelectedHedgingCombination = null;
        /// <summary>
        /// Choosing a combination selects the futures and the spot account it names, matched by
        /// asset account, exchange group and product number. An account missing from the filtered
        /// lists leaves that selection null. Both account setters publish the changed pair and
        /// rebuild the operator list, and this setter then refreshes FreeMargin, AvailableAmount
        /// and each basket line's cap.
        /// </summary>
        public HedgingCombinationModel SelectedHedgingCombination
        {
            get { return _SelectedHedgingCombination; }
            set
            {
                SetProperty(ref _SelectedHedgingCombination, value);
                if (value != null)
                {
                    // Assigning the futures account runs its setter, which publishes the account
                    // pair, requests the margin ratio and may move the futures side to open.
                    SelectedFuturesAccount = FuturesAccountList.FirstOrDefault(o => o.AssetAccoNo == value.FutuAccount && o.Exch_group_No == value.FutuExchangeGroup && o.Product_No == value.FutuProduct);
                    if (SelectedFuturesAccount != null)
                    {
                        // CalcFutuAmt runs before AvailableCommand is read so the margin figure
                        // includes the account's latest amounts.
                        SelectedFuturesAccount.CalcFutuAmt();
                    }
                    // FreeMargin holds the account's command margin on the open side and closable
                    // lots on the close side; AvailText and FreeMarginUnit label it accordingly.
                    if (IsSelectBuy)
                        FreeMargin = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.AvailableCommand;
                    else
                    {
                        // Reset to 0 first, so a missing account or contract shows zero lots
                        // rather than the margin figure left from the open side.
                        FreeMargin = 0;
                        if (SelectedFuturesAccount != null && SelectedContractCode != null)
                        {
                            PositionInfoModel model = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo, SelectedFuturesAccount.Exch_group_No,
                           SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? (int)PositionDirection.Long : (int)PositionDirection.Short, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);
                            FreeMargin = model == null ? 0 : new PositionInfo(model).CommandCanCloseVolume;
                        }
                    }

                    // Set after the futures account, so the PB operator filter in the spot setter
                    // can read the futures product that was just loaded.
                    SelectedSpotAccount = SpotAccountList.FirstOrDefault(o => o.AssetAccoNo == value.SpotAccount && o.Exch_group_No == value.SpotExchangeGroup && o.Product_No == value.SpotProduct);
                    AvailableAmount = SelectedSpotAccount == null ? 0 : SelectedSpotAccount.AvailableCommand;

                    // Caps follow the mode: uncapped in open mode, the spot position's
                    // Command_available_qty (0 when absent) in close mode.
                    foreach (SpotBasketModel item in SelectedSpotBasket.ChooseSpotBaskets)
                    {
                        item.MaxNumber = IsOpenPosition ? double.MaxValue : (GetStockPositionInfo(item.StockCodeNo) == null ? 0 : GetStockPositionInfo(item.StockCodeNo).Command_available_qty);
                    }
                }
            }
        }
        #endregion


        #region 期货账户
        /// <summary>
        /// Workflow record of the futures account's product; compared with SpotProductInfo to
        /// decide whether the operator picker is shown in PB mode.
        /// </summary>
        private ProductWorkFlowModel FutuProductInfo;
        private ObservableCollection<AccountModel> _FuturesAccountList = new ObservableCollection<AccountModel>();
        /// <summary>
        /// Filled once in GetAccountList with accounts that pass
        /// FilterAccountHelper.filterCommandAccountByPdNo.
        /// </summary>
        public ObservableCollection<AccountModel> FuturesAccountList
        {
            get { return _FuturesAccountList; }
            set
            {
                if (_FuturesAccountList != value)
                {
                    SetProperty(ref _FuturesAccountList, value);
                }
            }
        }

        /// <summary>
        /// The futures and the spot account picked here, for the position manager screen (an
        /// account not picked yet is not linked: its side shows every position).
        /// </summary>
        private void PublishChangedAccount()
        {
            // Both account setters call this after storing their value, so the event carries the
            // pair as it stands after either change; an unchosen side is sent as zeros with its
            // not-linked flag set.
            EventAggregator.GetEvent<PubSubEvent<ChangedCommandAccountEventArg>>().Publish(new ChangedCommandAccountEventArg
            {
                FutuProductNo = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.Product_No,
                FutuExchangeGroupNo = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.Exch_group_No,
                FutuAccountNo = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.AssetAccoNo,
                IsFutuNotLinkHold = SelectedFuturesAccount == null,
                SpotProductNo = SelectedSpotAccount == null ? 0 : SelectedSpotAccount.Product_No,
                SpotExchangeGroupNo = SelectedSpotAccount == null ? 0 : SelectedSpotAccount.Exch_group_No,
                SpotAccountNo = SelectedSpotAccount == null ? 0 : SelectedSpotAccount.AssetAccoNo,
                IsSpotNotLinkHold = SelectedSpotAccount == null,
            });
        }

        private AccountModel _SelectedFuturesAccount;
        /// <summary>
        /// Changing the futures account publishes the pair, requests the margin ratio for the new
        /// asset account, may move the futures side to open when the new account has nothing to
        /// close, and rebuilds the operator list when commands need an executor.
        /// </summary>
        public AccountModel SelectedFuturesAccount
        {
            get { return _SelectedFuturesAccount; }
            set
            {
                // The reference check keeps re-selecting the same account from repeating the
                // publish, the margin request and the operator rebuild.
                if (_SelectedFuturesAccount != value)
                {
                    SetProperty(ref _SelectedFuturesAccount, value);
                    PublishChangedAccount();

                    GetMarginLevel();

                    //更新可用数量
                    if (IsSelectSell && SelectedFuturesAccount != null && SelectedContractCode != null)
                    {
                        PositionInfoModel model = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo, SelectedFuturesAccount.Exch_group_No,
                        SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? (int)PositionDirection.Long : (int)PositionDirection.Short, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);
                        if (model == null)
                            IsSelectBuy = true;
                        else if ((model.Execution_release_qty - model.Cur_execution_capture_qty - model.Cur_order_capture_qty - model.Cur_command_capture_qty - model.Pre_execution_capture_qty - model.Pre_order_capture_qty - model.Pre_command_capture_qty > 0) ||
                            new PositionInfo(model).CommandCanCloseVolume == 0)
                            IsSelectBuy = true;
                    }

                    // The executor picker exists only when commands need a trader; otherwise the
                    // operator list is left as it is.
                    if (ConfigDataCenter.IsCommandNeedTrader)
                    {
                        // PB mode rebuilds the list from the product workflows: it is cleared,
                        // filled with this account's workflow operators, then narrowed to those
                        // also in the spot account's workflow. When both products have
                        // workflow_type 4 the picker is hidden and no operator is required by the
                        // send checks.
                        if (ConfigDataCenter.IsPBSystem)
                        {
                            OperatorInfos.Clear();
                            // Product number 0 is looked up when the account is cleared; a null
                            // result leaves the picker visible with an empty list.
                            FutuProductInfo = DataToNoMap.Instance.GetProductWorkFlowByNo(SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.Product_No);
                            if (FutuProductInfo != null)
                            {
                                OperatorInfosPBAdd(SelectedFuturesAccount);
                                if (SpotProductInfo != null)
                                {
                                     if (FutuProductInfo.workflow_type == 4 && SpotProductInfo.workflow_type == 4)
								    	IsOperatorVisiable = Visibility.Collapsed;
								    else
								    {
								    	IsOperatorVisiable = Visibility.Visible;
								    	OperatorInfosPBFilter(SelectedSpotAccount);
								    }
                                }
                                else
								{
									IsOperatorVisiable = Visibility.Visible;
								}
                            }
                            else
                            {
                                IsOperatorVisiable = Visibility.Visible;
                            }
                        }
                        else
                        {
                            // Outside PB mode the list is not cleared, so operators of exchange
                            // groups seen with earlier accounts stay; OperatorInfosAdd skips
                            // operator numbers already listed.
                            IsOperatorVisiable = Visibility.Visible;
                            OperatorInfosAdd(SelectedFuturesAccount);
                        }
                    }
                }
            }
        }

        #endregion

        #region 对冲标志

        private ObservableCollection<ContractPriceType> _HedgeTypeFlagList = new ObservableCollection<ContractPriceType>();
        /// <summary>
        /// Filled once by GetHedgeTypeFlagList with three flags.
        /// </summary>
        public ObservableCollection<ContractPriceType> HedgeTypeFlagList
        {
            get { return _HedgeTypeFlagList; }
            set
            {
                if (_HedgeTypeFlagList != value)
                {
                    SetProperty(ref _HedgeTypeFlagList, value);
                }
            }
        }

        private ContractPriceType _SelectedHedgeTypeFlag = null;
        /// <summary>
        /// Hedge flag is part of the position key and is sent as hedge_type in the margin request,
        /// so a change re-reads the closable lots on the close side and requests the margin ratio
        /// again. When no flag is chosen, 1 is used everywhere in its place.
        /// </summary>
        public ContractPriceType SelectedHedgeTypeFlag
        {
            get { return _SelectedHedgeTypeFlag; }
            set
            {
                if (_SelectedHedgeTypeFlag != value)
                {
                    SetProperty(ref _SelectedHedgeTypeFlag, value);

                    //更新可用数量
                    if (IsSelectSell && SelectedFuturesAccount != null && SelectedContractCode != null)
                    {
                        PositionInfoModel model = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo, SelectedFuturesAccount.Exch_group_No,
                        SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? (int)PositionDirection.Long : (int)PositionDirection.Short, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);
                        FreeMargin = model == null ? 0 : new PositionInfo(model).CommandCanCloseVolume;
                    }
                    GetMarginLevel();
                }
            }
        }


        #endregion
        private string _FutuAccountName = "";
        public string FutuAccountName
        {
            get { return _FutuAccountName; }
            set
            {
                if (_FutuAccountName != value)
                {
                    SetProperty(ref _FutuAccountName, value);
                }
            }
        }
        private string _AvailText = "";
        /// <summary>
        /// Label for FreeMargin, switched by IsSelectBuy and IsSelectSell between available margin
        /// and closable quantity.
        /// </summary>
        public string AvailText
        {
            get { return _AvailText; }
            set
            {
                if (_AvailText != value)
                {
                    SetProperty(ref _AvailText, value);
                }
            }
        }
        private double _FreeMargin = 0;
        /// <summary>
        /// Dual-purpose figure: available command margin on the futures open side, closable lots on
        /// the close side. The close-side checks in DoOKDouble and DoOKFutu compare it with
        /// FuturesNum.
        /// </summary>
        public double FreeMargin
        {
            get { return _FreeMargin; }
            set
            {
                if (_FreeMargin != value)
                {
                    SetProperty(ref _FreeMargin, value);
                }
            }
        }
        private string _FreeMarginUnit = "";
        /// <summary>
        /// Unit text for FreeMargin, yuan on the open side and lots on the close side.
        /// </summary>
        public string FreeMarginUnit
        {
            get { return _FreeMarginUnit; }
            set
            {
                if (_FreeMarginUnit != value)
                {
                    SetProperty(ref _FreeMarginUnit, value);
                }
            }
        }
        private int _FreeMarginNDD = 2;
        /// <summary>
        /// Decimal places for showing FreeMargin: 2 for money on the open side, 0 for lots on the
        /// close side.
        /// </summary>
        public int FreeMarginNDD
        {
            get { return _FreeMarginNDD; }
            set
            {
                if (_FreeMarginNDD != value)
                {
                    SetProperty(ref _FreeMarginNDD, value);
                }
            }
        }

        private Visibility _IsFutuOpen = Visibility.Visible;
        /// <summary>
        /// Collapsed when the close side is chosen; IsSelectBuy toggles it.
        /// </summary>
        public Visibility IsFutuOpen
        {
            get { return _IsFutuOpen; }
            set
            {
                SetProperty(ref _IsFutuOpen, value);
            }
        }

        private Visibility _IsSpotOpen = Visibility.Visible;
        /// <summary>
        /// Collapsed by the IsOpenPosition setter when open mode is turned off.
        /// </summary>
        public Visibility IsSpotOpen
        {
            get { return _IsSpotOpen; }
            set
            {
                SetProperty(ref _IsSpotOpen, value);
            }
        }
        #endregion

        #region 现货账户
        /// <summary>
        /// Workflow record of the spot account's product, used with FutuProductInfo for the PB
        /// operator picker.
        /// </summary>
        private ProductWorkFlowModel SpotProductInfo;
        private ObservableCollection<AccountModel> _SpotAccountList = new ObservableCollection<AccountModel>();
        public ObservableCollection<AccountModel> SpotAccountList
        {
            get { return _SpotAccountList; }
            set
            {
                if (_SpotAccountList != value)
                {
                    SetProperty(ref _SpotAccountList, value);
                }
            }
        }

        private AccountModel _SelectedSpotAccount;
        /// <summary>
        /// Mirrors SelectedFuturesAccount: publishes the account pair and rebuilds the operator
        /// list, here filling from the spot product's workflow and filtering by the futures
        /// account's workflow.
        /// </summary>
        public AccountModel SelectedSpotAccount
        {
            get { return _SelectedSpotAccount; }
            set
            {
                if (_SelectedSpotAccount != value)
                {
                    SetProperty(ref _SelectedSpotAccount, value);
                    PublishChangedAccount();

                    if (ConfigDataCenter.IsCommandNeedTrader)
                    {
                        if (ConfigDataCenter.IsPBSystem)
                        {
                            OperatorInfos.Clear();
                            SpotProductInfo = DataToNoMap.Instance.GetProductWorkFlowByNo(SelectedSpotAccount == null ? 0 : SelectedSpotAccount.Product_No);
                            if (SpotProductInfo != null)
                            {
                                // OperatorInfos was just cleared, so in PB mode the list starts
                                // from the spot side after a spot change.
                                OperatorInfosPBAdd(SelectedSpotAccount);
                                if (FutuProductInfo != null)
                                {
                                     if (SpotProductInfo.workflow_type == 4 && FutuProductInfo.workflow_type == 4)
								    	IsOperatorVisiable = Visibility.Collapsed;
								    else
								    {
								    	IsOperatorVisiable = Visibility.Visible;
								    	// Keeps only operators that the futures product's workflow
								    	// also lists, so the executor can act on both legs.
								    	OperatorInfosPBFilter(SelectedFuturesAccount);
								    }
                                }
                                else
								{
									IsOperatorVisiable = Visibility.Visible;
								}
                            }
                            else
                            {
                                IsOperatorVisiable = Visibility.Visible;
                            }
                        }
                        else
                        {
                            IsOperatorVisiable = Visibility.Visible;
                            OperatorInfosAdd(SelectedSpotAccount);
                        }
                    }
                }
            }
        }
        private string _SpotAccountName = "";
        public string SpotAccountName
        {
            get { return _SpotAccountName; }
            set
            {
                if (_SpotAccountName != value)
                {
                    SetProperty(ref _SpotAccountName, value);
                }
            }
        }
        private double _AvailableAmount = 0;
        /// <summary>
        /// Spot account's AvailableCommand, refreshed by the stock account events for the selected
        /// spot account.
        /// </summary>
        public double AvailableAmount
        {
            get { return _AvailableAmount; }
            set
            {
                if (_AvailableAmount != value)
                {
                    SetProperty(ref _AvailableAmount, value);
                }
            }
        }
        #endregion

        #region 期货条件

        private ContractCodeInfo selectedContractCode;

        /// <summary>
        /// Changing the contract resets the price and lets the next quote push fill a fresh
        /// default, loads tick size and decimals, re-reads the closable lots, subscribes to the
        /// contract's quotes and requests the margin ratio. Clearing it hides the clear button and
        /// empties the margin text. Either way the contract, lots and copies are published.
        /// </summary>
        public ContractCodeInfo SelectedContractCode
        {
            get { return selectedContractCode; }
            set
            {
                // There is no equality check, so assigning the same contract again reruns the
                // whole reset; DoubleClickProjectMonitor clears it first to get that effect.
                SetProperty(ref selectedContractCode, value);
                if (SelectedContractCode != null)
                {
                    // A double-click from the monitor sets FutuPriceDeviation just before the
                    // contract, so the deviation is kept then and reset to 0 on other changes.
                    if (!isDoubleClick)
                    {
                        FutuPriceDeviation = 0;
                    }
                    // Zero price makes the margin estimate fall back to the last price until
                    // OnQuotationRecevied writes the default price.
                    FuturesPrice= 0.0;
                    CrossButtonVisibility = System.Windows.Visibility.Visible;
                    FutuPriceStepValue = SelectedContractCode.Step_price;
                    FutuPriceDecimal = SelectedContractCode.Precision;
                    // Arms the one-shot default price in OnQuotationRecevied for the newly
                    // subscribed contract.
                    autoPrice = true;
                    if (IsSelectSell && SelectedFuturesAccount != null)
                    {
                        PositionInfoModel model = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo, SelectedFuturesAccount.Exch_group_No,
                        SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? (int)PositionDirection.Long : (int)PositionDirection.Short, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);
                        if (model == null)
                            IsSelectBuy = true;
                        else if ((model.Execution_release_qty - model.Cur_execution_capture_qty - model.Cur_order_capture_qty - model.Cur_command_capture_qty - model.Pre_execution_capture_qty - model.Pre_order_capture_qty - model.Pre_command_capture_qty > 0) ||
                            new PositionInfo(model).CommandCanCloseVolume == 0)
                            IsSelectBuy = true;
                    }
                    // On the close side FreeMargin becomes the closable lots of this contract; on
                    // the open side it keeps the account margin.
                    if (SelectedFuturesAccount != null)
                    {
                        PositionInfoModel model = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo, SelectedFuturesAccount.Exch_group_No,
                        SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? (int)PositionDirection.Long : (int)PositionDirection.Short, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);
                        if (IsSelectSell)
                            FreeMargin = model == null ? 0 : new PositionInfo(model).CommandCanCloseVolume;
                    }
                    // Subscribes this instance to the contract's quote pushes; UnInit drops all
                    // subscriptions of this instance.
                    QuotationDataCenter.Instance.SubQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code, this);
                    GetMarginLevel();
                }
                else
                {
                    MarginLevelStr = "";
                    CrossButtonVisibility = System.Windows.Visibility.Hidden;
                }
                // Published on set and on clear, with CodeInfo null in the latter case, so
                // listeners can reset what they show.
                EventAggregator.GetEvent<PubSubEvent<FutuSpotCommandChangeContractCodeEventArg>>().Publish(new FutuSpotCommandChangeContractCodeEventArg
                {
                    CodeInfo = SelectedContractCode,
                    CodeNum = FuturesNum,
                    SpotNum = SpotNum
                });
            }
        }

        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        /// <summary>
        /// Bound to the clear button: clearing the contract runs the setter's else branch, and
        /// CodeText is emptied separately because the setter does not touch it.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            SelectedContractCode = null;
            CodeText = "";
        }

        private Visibility crossButtonVisibility;
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set
            {
                SetProperty(ref crossButtonVisibility, value);
            }
        }

        /// <summary>
        /// Requests the margin ratio for the chosen contract asynchronously;
        /// req_OnGetMarginLevelReceviedCallBack stores the answer in MarginLevel, which then
        /// recomputes MarginDeposit. The asset account is 0 without a futures account and
        /// hedge_type 1 without a flag. order_dir is 2 on the open side in open mode, 1 on the open
        /// side in close mode, 1 on the close side in open mode and 2 on the close side in close
        /// mode. Nothing is sent without a contract.
        /// </summary>
        private void GetMarginLevel()
        {
            if (SelectedContractCode == null)
                return;
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_18_303DTO dto = new ReqFuncpubL_18_303DTO(item.CommonDTO);
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.function_code);
            dto.asset_acco_no = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.AssetAccoNo;
            dto.contrc_code_no = SelectedContractCode.Contrc_code_no;
            dto.contrc_type = SelectedContractCode.Contrc_type;
            dto.exch_no = SelectedContractCode.Exchange_no;
            dto.hedge_type = SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo;
            dto.contrc_dir = 1;
            dto.order_dir = IsSelectBuy ? (IsOpenPosition ? 2 : 1) : (IsOpenPosition ? 1 : 2);
            string errorMsg;
            // A send that fails before any reply is logged to the message center and no callback
            // runs.
            if (!item.TradeLogic.AsyncSend(dto, out errorMsg, req_OnGetMarginLevelReceviedCallBack))
            {
                MessageLogCenter.Instance.AddErrorMessage(errorMsg, 0, 0);
            }
        }
        private void req_OnGetMarginLevelReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself from the request first, so one request yields one
            // callback run.
            req.OnReceviedCallBack -= req_OnGetMarginLevelReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncpubL_18_303Model> ResultModels = FeeFutuClient.GetFuncpubL_18_303Models(req, unpacker);
                if (ResultModels.Count > 0)
                {
                    // The first returned row's margin_ratio is used; an empty result leaves the
                    // previous ratio, and so the previous deposit, unchanged.
                    MarginLevel = ResultModels[0].margin_ratio;
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage("获取保证金比例失败" + req.ErrorInfo, 0, 0);
            }
        }

        private string codeText;

        /// <summary>
        /// Contract code text typed by the user; only the clear command resets it here.
        /// </summary>
        public string CodeText
        {
            get { return codeText; }
            set
            {
                SetProperty(ref codeText, value);
            }
        }

        private string _BtnBuyText;
        public string BtnBuyText
        {
            get { return _BtnBuyText; }
            set
            {
                SetProperty(ref _BtnBuyText, value);
            }
        }
        private string _FutuDirBtnTag;

        /// <summary>
        /// Tag value bound for the futures side button: "sell" in open mode, "buy" in close mode.
        /// </summary>
        public string FutuDirBtnTag
        {
            get { return _FutuDirBtnTag; }
            set
            {
                SetProperty(ref _FutuDirBtnTag, value);
            }
        }
        private bool _IsSelectBuy;

        /// <summary>
        /// Futures open side. Setting it true turns the close side off (that setter's false branch
        /// only stores), shows the open panel, labels FreeMargin as available margin in yuan with 2
        /// decimals, loads the account's AvailableCommand and requests the margin ratio. Setting it
        /// false only collapses the open panel.
        /// </summary>
        public bool IsSelectBuy
        {
            get { return _IsSelectBuy; }
            set
            {
                SetProperty(ref _IsSelectBuy, value);
                if (value)
                {
                    IsSelectSell = false;
                    IsFutuOpen = Visibility.Visible;
                    AvailText = "可用保证金";
                    FreeMarginUnit = "元";
                    FreeMarginNDD = 2;
                    FreeMargin = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.AvailableCommand;
                    if (SelectedContractCode != null)
                    {
                        GetMarginLevel();
                    }
                }
                else
                {
                    IsFutuOpen = Visibility.Collapsed;
                }
               
            }
        }

        private string _BtnSellText;
        public string BtnSellText
        {
            get { return _BtnSellText; }
            set
            {
                SetProperty(ref _BtnSellText, value);
            }
        }
        private bool _IsSelectSell;

        /// <summary>
        /// Futures close side. Setting it true turns the open side off, which collapses the open
        /// panel, labels FreeMargin as closable lots with 0 decimals and loads
        /// CommandCanCloseVolume for the chosen account, contract, direction and hedge flag.
        /// Setting it false only stores the value.
        /// </summary>
        public bool IsSelectSell
        {
            get { return _IsSelectSell; }
            set
            {
                SetProperty(ref _IsSelectSell, value);
                if (value)
                {
                    IsSelectBuy = false;
                    AvailText = "可平数量";
                    // Zero first, so with no account or contract the stale margin amount is not
                    // shown as lots.
                    FreeMargin = 0;
                    FreeMarginUnit = "手";
                    FreeMarginNDD = 0;
                    if (SelectedFuturesAccount != null && SelectedContractCode != null)
                    {
                        PositionInfoModel model = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo, SelectedFuturesAccount.Exch_group_No,
                        SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? (int)PositionDirection.Long : (int)PositionDirection.Short, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);
                        FreeMargin = model == null ? 0 : new PositionInfo(model).CommandCanCloseVolume;
                    }
                    if (SelectedContractCode != null)
                    {
                        GetMarginLevel();
                    }
                }
            }
        }


        private double _MarginLevel;
        /// <summary>
        /// Margin ratio from the server. Setting it writes the percent text and recomputes
        /// MarginDeposit = price × lots × Contract_unit × ratio. When FuturesPrice is below 1e-05
        /// the last price is used, moved by the account's Comm_No_Limit_Price_Ratio (down in open
        /// mode, up in close mode) and clamped to the limits. Example: last 4000, ratio 0.01, open
        /// mode, 2 lots, unit 300, margin 0.12: 4000 × 0.99 = 3960, 3960 × 2 × 300 × 0.12 = 285120.
        /// </summary>
        public double MarginLevel
        {
            get { return _MarginLevel; }
            set
            {
                SetProperty(ref _MarginLevel, value);
                if (SelectedContractCode != null)
                {
                    // Format "p0" multiplies by 100 with no decimals, so a ratio of 0.12 shows as
                    // 12 percent; spacing and sign follow the current culture.
                    MarginLevelStr = "保证金比例：" + MarginLevel.ToString("p0");
                    if (FuturesPrice < 0.00001)
                    {
                        QuotationData quota = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
                        if (quota != null)
                        {
                            double futuPrice = quota.futuData.LastPrice;
                            // Without a futures account the raw last price is used, with neither
                            // the ratio adjustment nor the limit clamp.
                            if (SelectedFuturesAccount != null)
                            {
                                futuPrice *= 1 + SelectedFuturesAccount.Comm_No_Limit_Price_Ratio *
                               (IsOpenPosition ? -1 : 1);
                                if (futuPrice > quota.futuData.UpperLimitPrice) //涨停按涨停价
                                    futuPrice = quota.futuData.UpperLimitPrice;
                                if (futuPrice < quota.futuData.LowerLimitPrice) //跌停按跌停价
                                    futuPrice = quota.futuData.LowerLimitPrice;
                            }

                            MarginDeposit = futuPrice * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                        }
                        else
                        {
                            // No cached quote means no price to estimate from, so the deposit
                            // shows 0.
                            MarginDeposit = 0;
                        }
                    }
                    else
                        MarginDeposit = (double)FuturesPrice * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                }
                else
                {
                    MarginLevelStr = "";
                    MarginDeposit = 0;
                }
            }
        }
        private string _MarginLevelStr;
        public string MarginLevelStr
        {
            get { return _MarginLevelStr; }
            set
            {
                SetProperty(ref _MarginLevelStr, value);
            }
        }
        private double _FutuPriceDeviation;
        /// <summary>
        /// Percent offset added to the futures default price; reset to 0 on a contract change
        /// unless the change comes from a monitor double-click.
        /// </summary>
        public double FutuPriceDeviation
        {
            get { return _FutuPriceDeviation; }
            set
            {
                if (_FutuPriceDeviation != value)
                {
                    SetProperty(ref _FutuPriceDeviation, value);
                }
            }
        }
        private double? _FuturesPrice = 0.0;
        /// <summary>
        /// Limit price of the futures command. Null becomes 0 and the value is rounded to
        /// FutuPriceDecimal places before the equality check, so 4014.36 with one decimal is stored
        /// as 4014.4 and an assignment that rounds to the current value changes nothing. A change
        /// recomputes MarginDeposit by the rule in MarginLevel, including the last-price fallback
        /// below 1e-05; without a contract the deposit is 0.
        /// </summary>
        public double? FuturesPrice
        {
            get { return _FuturesPrice; }
            set
            {
                if (value == null)
                    value = 0;
                value = Math.Round((double)value, FutuPriceDecimal);
                if (_FuturesPrice != value)
                {
                    SetProperty(ref _FuturesPrice, value);
                    if (SelectedContractCode != null)
                    {
                        if (FuturesPrice < 0.00001)
                        {
                            QuotationData quota = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
                            if (quota != null)
                            {
                                double futuPrice = quota.futuData.LastPrice;
                                if (SelectedFuturesAccount != null)
                                {
                                    futuPrice *= 1 + SelectedFuturesAccount.Comm_No_Limit_Price_Ratio *
                                   (IsOpenPosition ? -1 : 1);
                                    if (futuPrice > quota.futuData.UpperLimitPrice) //涨停按涨停价
                                        futuPrice = quota.futuData.UpperLimitPrice;
                                    if (futuPrice < quota.futuData.LowerLimitPrice) //跌停按跌停价
                                        futuPrice = quota.futuData.LowerLimitPrice;
                                }

                                MarginDeposit = futuPrice * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                            }
                            else
                            {
                                MarginDeposit = 0;
                            }
                        }
                        else
                            MarginDeposit = (double)FuturesPrice * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                    }
                    else
                    {
                        MarginDeposit = 0;
                    }
                }
            }
        }

        private double _FutuPriceStepValue = 0.01;
        /// <summary>
        /// Tick size for the price spinner; replaced by the contract's Step_price when a contract
        /// is chosen.
        /// </summary>
        public double FutuPriceStepValue
        {
            get { return _FutuPriceStepValue; }
            set
            {
                SetProperty(ref _FutuPriceStepValue, value);
            }
        }
        private int _FutuPriceDecimal = 3;
        /// <summary>
        /// Decimal places for the price, 3 until a contract supplies its Precision; also drives the
        /// rounding in the FuturesPrice setter.
        /// </summary>
        public int FutuPriceDecimal
        {
            get { return _FutuPriceDecimal; }
            set
            {
                SetProperty(ref _FutuPriceDecimal, value);
            }
        }


        private double _FuturesNum;
        /// <summary>
        /// Futures lots. A change recomputes MarginDeposit by the same rule as MarginLevel and
        /// FuturesPrice, then publishes contract, lots and copies so other views follow the new
        /// size.
        /// </summary>
        public double FuturesNum
        {
            get { return _FuturesNum; }
            set
            {
                if (_FuturesNum != value)
                {

                    SetProperty(ref _FuturesNum, value);
                    if (SelectedContractCode != null)
                    {
                        if (FuturesPrice < 0.00001)
                        {
                            QuotationData quota = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
                            if (quota != null)
                            {
                                double futuPrice = quota.futuData.LastPrice;
                                if (SelectedFuturesAccount != null)
                                {
                                    futuPrice *= 1 + SelectedFuturesAccount.Comm_No_Limit_Price_Ratio *
                                   (IsOpenPosition ? -1 : 1);

                                    //涨跌停检查
                                    if (futuPrice > quota.futuData.UpperLimitPrice) //涨停按涨停价
                                        futuPrice = quota.futuData.UpperLimitPrice;
                                    if (futuPrice < quota.futuData.LowerLimitPrice) //跌停按跌停价
                                        futuPrice = quota.futuData.LowerLimitPrice;
                                }

                                MarginDeposit = futuPrice * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                            }
                            else
                            {
                                MarginDeposit = 0;
                            }
                        }
                        else
                            MarginDeposit = (double)FuturesPrice * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                    }
                    else
                    {
                        MarginDeposit = 0;
                    }
                    EventAggregator.GetEvent<PubSubEvent<FutuSpotCommandChangeContractCodeEventArg>>().Publish(new FutuSpotCommandChangeContractCodeEventArg
                    {
                        CodeInfo = SelectedContractCode,
                        CodeNum = FuturesNum,
                        SpotNum = SpotNum
                    });
                }
            }
        }
        #endregion

        #region 现货条件

        private ObservableCollection<BasketModel> _SpotBasketList = new ObservableCollection<BasketModel>();
        /// <summary>
        /// Replaced as a whole by req_OnSpotBasketReceviedCallBack; each basket's Stocks is filled
        /// later by the constituent callback.
        /// </summary>
        public ObservableCollection<BasketModel> SpotBasketList
        {
            get { return _SpotBasketList; }
            set
            {
                SetProperty(ref _SpotBasketList, value);
            }
        }
        private BasketModel _SpotBasket = null;
        /// <summary>
        /// Choosing a basket copies its replacement cash into ReplaceCash, which publishes it, and
        /// rebuilds the basket lines. When the basket's constituents have not arrived yet,
        /// GetSpotBasket builds an empty list and the constituent callback rebuilds it later.
        /// </summary>
        public BasketModel SpotBasket
        {
            get { return _SpotBasket; }
            set
            {
                SetProperty(ref _SpotBasket, value);
                if (value != null)
                {
                    ReplaceCash = SpotBasket.ReplenishmentCash;
                    GetSpotBasket();
                }
            }
        }

        private ObservableCollection<ContractPriceType> _SpotPriceTypeList = new ObservableCollection<ContractPriceType>();
        /// <summary>
        /// Filled once by GetSpotPriceTypeList with eleven book levels and the market-depth type.
        /// </summary>
        public ObservableCollection<ContractPriceType> SpotPriceTypeList
        {
            get { return _SpotPriceTypeList; }
            set
            {
                SetProperty(ref _SpotPriceTypeList, value);
            }
        }
        private ContractPriceType _SpotPriceType = null;
        /// <summary>
        /// Spot price type; each assignment publishes the type number with the current deviation.
        /// The market-depth type VMarket is the one SpotBasketStock_NumChangeEvent reprices lines
        /// for.
        /// </summary>
        public ContractPriceType SpotPriceType
        {
            get { return _SpotPriceType; }
            set
            {
                SetProperty(ref _SpotPriceType, value);
                EventAggregator.GetEvent<PubSubEvent<SelectedCommandSpotPriceTypeEventArg>>().Publish(new SelectedCommandSpotPriceTypeEventArg
                {
                    SpotPriceType = SpotPriceType.PriceTypeNo,
                    SpotPriceDeviation = SpotPriceDeviation
                });
            }
        }
        private double _SpotPriceDeviation;
        /// <summary>
        /// Percent offset applied to spot quote prices. The event it publishes reads
        /// SpotPriceType.PriceTypeNo, so SpotPriceType must be set first; the constructor calls
        /// GetSpotPriceTypeList before assigning this.
        /// </summary>
        public double SpotPriceDeviation
        {
            get { return _SpotPriceDeviation; }
            set
            {
                if (_SpotPriceDeviation != value)
                {
                    SetProperty(ref _SpotPriceDeviation, value);
                    EventAggregator.GetEvent<PubSubEvent<SelectedCommandSpotPriceTypeEventArg>>().Publish(new SelectedCommandSpotPriceTypeEventArg
                {
                    SpotPriceType = SpotPriceType.PriceTypeNo,
                    SpotPriceDeviation = SpotPriceDeviation
                });
                }
            }
        }


       
        private bool _IsLockSpotPriceType = false;
        /// <summary>
        /// Set true when a monitor double-click fills the form; only stored here, for the view to
        /// bind.
        /// </summary>
        public bool IsLockSpotPriceType
        {
            get { return _IsLockSpotPriceType; }
            set
            {
                SetProperty(ref _IsLockSpotPriceType, value);
            }
        }

        private double _SpotNum;
        /// <summary>
        /// Number of basket copies. Each line's OrderNumber becomes ParNumber × SpotNum; a
        /// PositionDirection.Short line is capped when the spot product passes
        /// CheckValidCommandPosi and the size exceeds MaxNumber. Example: ParNumber 300, SpotNum 5
        /// gives 1500; with MaxNumber 1200 the line gets 1200 when enable_false_type is 1 (the
        /// default) and 0 otherwise. The new copies are then published with the contract and lots.
        /// </summary>
        public double SpotNum
        {
            get { return _SpotNum; }
            set
            {
                if (_SpotNum != value)
                {
                    
                    SetProperty(ref _SpotNum, value);
                    // Product of the spot account (number 0 without one); with no product found,
                    // the cap test is off and lines keep the full ParNumber × SpotNum.
                    var pd = DataToNoMap.Instance.GetProductInfoByNo(SelectedSpotAccount != null ? SelectedSpotAccount.Product_No : 0);
                    var isValid = false;
                    if (pd != null)
                    {
                        var op = OperatorManager.Instance.GetOperatorInfo();
                       isValid = pd.CheckValidCommandPosi(op.Busi_config_str);

                    }
                    foreach (SpotBasketModel item in SelectedSpotBasket.ChooseSpotBaskets)
                    {
                        var orderNum = item.ParNumber * SpotNum;

                        if (item.Direction == (int)PositionDirection.Short && isValid && orderNum > item.MaxNumber)
                        {
                            // 0 按错误规则限制数量 1 直接为max
                            if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                            {
                                orderNum = item.MaxNumber;
                            }
                            else
                            {
                                orderNum = 0;
                            }
                        }
                        item.OrderNumber = orderNum;
                    }
                    EventAggregator.GetEvent<PubSubEvent<FutuSpotCommandChangeContractCodeEventArg>>().Publish(new FutuSpotCommandChangeContractCodeEventArg
                    {
                        CodeInfo = SelectedContractCode,
                        CodeNum = FuturesNum,
                        SpotNum = SpotNum
                    });
                }
            }
        }
        /// <summary>
        /// Shared event argument whose ChooseSpotBaskets holds the current basket lines;
        /// GetSpotBasket replaces that collection and publishes this object, and the mode setters,
        /// caps and send code all iterate it.
        /// </summary>
        public SelectedCommandSpotBasketEventArg SelectedSpotBasket = new SelectedCommandSpotBasketEventArg();

        private double? _ReplaceCash = 0;
        /// <summary>
        /// Replacement cash of the basket, copied from the basket on selection. Null is stored as 0
        /// and each assignment publishes the value, because the later reads cast it to double.
        /// </summary>
        public double? ReplaceCash
        {
            get { return _ReplaceCash; }
            set
            {
                if (value == null)
                    value = 0;
                SetProperty(ref _ReplaceCash, value);
                EventAggregator.GetEvent<PubSubEvent<ChangeCommandReplaceCashEventArg>>().Publish(new ChangeCommandReplaceCashEventArg
                {
                    ReplaceCash = (double)ReplaceCash
                });
            }
        }

        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();

        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get { return operatorInfos; }
            set
            {
                SetProperty(ref operatorInfos, value);
            }
        }

        private OperatorInfoModel _operatorInfo;

        /// <summary>
        /// Chosen executor. Required by the send checks while the picker is visible; restored once
        /// from st.OperatorNo after the first combination load.
        /// </summary>
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set
            {
                if (_operatorInfo != value)
                {
                    SetProperty(ref _operatorInfo, value);
                }
            }
        }

        /// <summary>
        /// Starts visible when commands need a trader; the account setters can collapse or show it
        /// later.
        /// </summary>
        private Visibility isOperatorVisiable = ConfigDataCenter.IsCommandNeedTrader ? Visibility.Visible : Visibility.Collapsed;
        public Visibility IsOperatorVisiable
        {
            get { return isOperatorVisiable; }
            set
            {
                SetProperty(ref isOperatorVisiable, value);
            }
        }

        private DateTime commandEndDate;
        /// <summary>
        /// End of the command's validity. The constructor builds it from the operator's InitDate at
        /// 15:00:00; the send code takes comm_end_time from it and comm_end_date from it too,
        /// except in PB mode where InitDate is sent.
        /// </summary>
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set { SetProperty(ref commandEndDate, value); }
        }

        private InputMode timeInputMode;
        /// <summary>
        /// Picker kind for CommandEndDate: date and time in PB mode, date only otherwise, so
        /// outside PB mode the time stays at 15:00:00.
        /// </summary>
        public InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { SetProperty(ref timeInputMode, value); }
        }


        private double _MarginDeposit;

        /// <summary>
        /// Estimated margin for the futures leg, rounded to 2 decimals before the equality check,
        /// so 285120.004 is stored as 285120. Shown in the confirmation as MarginFee on the open
        /// side only.
        /// </summary>
        public double MarginDeposit
        {
            get { return _MarginDeposit; }
            set
            {
                value = Math.Round(value, 2);
                if (_MarginDeposit != value)
                {
                    SetProperty(ref _MarginDeposit, value);
                }
            }
        }
        private double _FrozenFunds;

        /// <summary>
        /// Sum of OrderPrice × OrderNumber over the selected basket lines, set by the line change
        /// handlers. Example: 1000 shares at 10.5 and 500 at 20 give 20500.
        /// </summary>
        public double FrozenFunds
        {
            get { return _FrozenFunds; }
            set
            {

                if (_FrozenFunds != value)
                {
                    SetProperty(ref _FrozenFunds, value);
                }
            }
        }
        private Style _ButtonStyle;

        /// <summary>
        /// Button style from the application resources, swapped by the mode setters.
        /// </summary>
        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set
            {
                if (_ButtonStyle != value)
                {
                    SetProperty(ref _ButtonStyle, value);
                }
            }
        }
        #endregion

        #region 内部变量
        /// <summary>
        /// Saved personal settings: read in the constructor to set mode, combination, basket, price
        /// type, deviation, hedge flag and operator, and written back by SaveSetConfig.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Key used for every ConfigCenter lookup and for loading and saving the settings template.
        /// </summary>
        ConfigType configtype = ConfigType.FuturesSpotCommand;
        /// <summary>
        /// True until the first combination reply has restored the saved operator, so later reloads
        /// keep the user's current choice.
        /// </summary>
        bool isLoad = true;

        /// <summary>
        /// 现货股票列表
        /// </summary>
        List<SpotBasketModel> tmpList = new List<SpotBasketModel>();
        /// <summary>
        /// 非法情况限制说明
        /// </summary>
        string ErrorMsg = "";
        /// <summary>
        /// 当双击列表记录时则该属性为true
        /// </summary>
        bool isDoubleClick = false;
        /// <summary>
        /// One-shot flag: when true, the next quote push for the chosen contract sets the default
        /// futures price and clears it.
        /// </summary>
        bool autoPrice = false;
        /// <summary>
        /// Last prices of the three subscribed codes in slots 0, 1 and 2 ("000300", "000016",
        /// "000905"), used by GetBaseDiffInfo as the reference for contracts containing IF, IH and
        /// IC. They stay 0 until the first push.
        /// </summary>
        List<double> prices = new List<double>() { 0.00, 0.00, 0.00 };
        #endregion

        #region 构造函数

        /// <summary>
        /// Order matters: the settings template is loaded first because the mode, list loaders and
        /// deviation read it; the price types are loaded before SpotPriceDeviation is set because
        /// that setter reads SpotPriceType. The event handlers added here are removed in UnInit.
        /// </summary>
        public FutuSpotHedgingCommandViewModel()
        {
           
            //加载个人设置信息
            st = SetupTemplateHelper.LoadFromServer(configtype);
            // Both lines run. With st.Dir 1 the second only stores false; with st.Dir 2 the first
            // collapses the spot panel and the second switches to close mode; with another value
            // neither mode is on.
            IsOpenPosition = st.Dir == 1;
            IsEveningUp = st.Dir == 2;

            ClearSelectionCommand = new DelegateCommand<object>(this.OnClearSelectionCommandExecuted);
            CrossButtonVisibility = Visibility.Hidden;

            //加载账户信息
            GetAccountList();
            //加载组合信息
            GetHedgingCombinationList();
            //加载现货篮子信息
            GetSpotBasketList();
            //加载推荐价格选项信息
            GetSpotPriceTypeList();
            SpotPriceDeviation = st.SpotPriceDeviation;
            //加载对冲标志信息
            GetHedgeTypeFlagList();

          
            // PB mode lets the user pick the end time as well as the date.
            if (ConfigDataCenter.IsPBSystem)
			{
				TimeInputMode = InputMode.DateTimePicker;
			}
			else
			{
				TimeInputMode = InputMode.DatePicker;
			}
			// InitDate is read as text of the form yyyyMMdd: characters 1 to 4 give the year, 5 to
			// 6 the month and 7 to 8 the day.
			var initDate = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
			commandEndDate = new DateTime(int.Parse(initDate.Substring(0, 4)), int.Parse(initDate.Substring(4, 2)), int.Parse(initDate.Substring(6, 2)), 15, 0, 0);


            // These eight data-center handlers and the two aggregator subscriptions below are
            // removed one for one in UnInit; a handler added here without its removal there would
            // keep this instance alive and updating.
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountForQueryUpdated += InAccountDataCenter_OnAccountForQueryUpdated;

            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountUpdated += InAccountDataCenter_OnAccountUpdated;

            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated += InStockAccountDataCenter_OnAccountForQueryUpdated;

            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated += InStockAccountDataCenter_OnAccountUpdated;

            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated += InFutuTradingDataCenter_OnPositionUpdated;

            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied += InFutuTradingDataCenter_OnPositionRecevied;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnPositionUpdated += InStockTradingDataCenter_OnPositionUpdated;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnPositionRecevied += InStockTradingDataCenter_OnPositionRecevied;
            PositionHelper.FutuPositionHelper.PositionProfitUpdate += FutuPositionHelper_PositionProfitUpdate;
            EventAggregator.GetEvent<PubSubEvent<DoubleClickCommandProjectMonitorEventArg>>().Subscribe(DoubleClickProjectMonitor);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);

            //订阅指数行情
            QuotationDataCenter.Instance.SubQuotation(DataToNoMap.Instance.GetStockCodeByStr(1, "000300") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000300").StockCodeNo, 1, "000300", this);
            QuotationDataCenter.Instance.SubQuotation(DataToNoMap.Instance.GetStockCodeByStr(1, "000905") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000905").StockCodeNo, 1, "000905", this);
            QuotationDataCenter.Instance.SubQuotation(DataToNoMap.Instance.GetStockCodeByStr(1, "000016") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000016").StockCodeNo, 1, "000016", this);
        }
        /// <summary>
        /// Fills the form from a monitor row. The contract is cleared first so that setting it
        /// again reruns its full setter; the mode is set before the combination so the accounts'
        /// figures use the new direction; the deviation is set just before the contract under
        /// isDoubleClick so it is kept; SpotNum is set before the basket, so GetSpotBasket sizes
        /// the new lines from the new copies. With the isauto setting on, DoOKDouble runs at the
        /// end, whether or not arg was null.
        /// </summary>
        private void DoubleClickProjectMonitor(DoubleClickCommandProjectMonitorEventArg arg)
        {
            if (arg != null)
            {
                SelectedContractCode = null;
                // DeskType.Open selects open mode, DeskType.So close mode, any other type open
                // mode.
                if (arg.MonitorType == (int)DeskType.Open)
                    IsOpenPosition = true;
                else if (arg.MonitorType == (int)DeskType.So)
                    IsEveningUp = true;
                else
                    IsOpenPosition = true;

                SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == arg.HedgingCombination);
                FutuPriceDeviation = arg.FutuPriceDeviation;
                // isDoubleClick is true only around this assignment, so the contract setter keeps
                // the deviation set just above.
                isDoubleClick = true;
                SelectedContractCode = DataToNoMap.Instance.GetContractCodeInfo(arg.FuturesContract);
                isDoubleClick = false;
                FuturesNum = arg.ContractNum;
                SpotNum = arg.BasketNum;
                SpotBasket = SpotBasketList.FirstOrDefault(o => o.BasketId == arg.SpotBasket);
                // Double-click forces the market-depth price type, so lines are repriced from the
                // book, and locks the choice.
                SpotPriceType = SpotPriceTypeList.FirstOrDefault(o => o.PriceTypeNo == (int)SpotPriceTypeSimple.VMarket);
                SpotPriceDeviation = arg.SpotPriceDeviation;
                IsLockSpotPriceType = true;
            }
            if (ConfigCenter.Instance.GetConfigBool(configtype, "isauto", false))
            {
                DoOKDouble();
            }
        }


        //订购现货篮子时执行
        private void GetSpotBasket()
        {
            // Builds one basket line per constituent of SpotBasket: codes, lot size from MinUnit,
            // direction from the mode, ParNumber from compos_qty, MaxNumber (uncapped in open
            // mode, spot position quantity in close mode), the sized OrderNumber and the halt
            // state. Handlers for each line's price and quantity changes are attached. The list
            // then replaces ChooseSpotBaskets on the UI thread and is published. A basket whose
            // Stocks is still null yields an empty list.
            tmpList = new List<SpotBasketModel>();
            if (SpotBasket.Stocks != null)
            {

                // The same product check as in SpotNum decides whether sell lines are capped;
                // without a spot account product number 0 is looked up.
                var pd = DataToNoMap.Instance.GetProductInfoByNo(SelectedSpotAccount != null ? SelectedSpotAccount.Product_No : 0);
                var isValid = false;
                if (pd != null)
                {
                    var op = OperatorManager.Instance.GetOperatorInfo();
                    isValid = pd.CheckValidCommandPosi(op.Busi_config_str);

                }
                foreach (ComposStockModel item in SpotBasket.Stocks)
                {
                    SpotBasketModel spotbasket = new SpotBasketModel();

                    spotbasket.IsSelected = false;
                    spotbasket.IsStop = false;
                    spotbasket.IsUp = false;
                    spotbasket.IsDown = false;
                    spotbasket.StockCodeNo = item.StockModel.StockCodeNo;
                    spotbasket.StockCode = item.StockModel.StockCode;
                    spotbasket.StockName = item.StockModel.StockName;
                    spotbasket.ExchangeNo = item.StockModel.Exchange_no;
                    spotbasket.UnitQty = item.StockModel.MinUnit;
                    // Direction uses the PositionDirection values here, while the mode setters
                    // write 1 and 2 into existing lines.
                    spotbasket.Direction = IsOpenPosition ? (int)PositionDirection.Long : (int)PositionDirection.Short;
                    spotbasket.ParNumber = (double)item.compos_qty;
                    spotbasket.MaxNumber = IsOpenPosition ? double.MaxValue : (GetStockPositionInfo(item.StockModel.StockCodeNo) == null ? 0 : GetStockPositionInfo(item.StockModel.StockCodeNo).Command_available_qty);


                    // Sizing and capping follow the SpotNum setter: 300 per copy with 4 copies
                    // gives 1200, trimmed for a sell line to MaxNumber or 0 by enable_false_type
                    // when the product check passes.
                    var orderNum = spotbasket.ParNumber* SpotNum;

                    if (spotbasket.Direction == (int)PositionDirection.Short && isValid && orderNum > spotbasket.MaxNumber)
                    {
                        // 0 按错误规则限制数量 1 直接为max
                        if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                        {
                            orderNum = spotbasket.MaxNumber;
                        }
                        else
                        {
                            orderNum = 0;
                        }
                    }
                    spotbasket.OrderNumber = orderNum;

                   
                    // A StopStatus equal to the Normal flag's number as text marks the line
                    // normal; anything else marks it halted and sets IsStop.
                    spotbasket.StockState = DataToNoMap.Instance.GetStockCodeByNo(item.StockModel.StockCodeNo).StopStatus == ((int)StockTradingStatusFlag.Normal).ToString() ? "正常" : "停牌";
                    if (spotbasket.StockState == "停牌")
                    {
                        spotbasket.IsStop = true;
                    }

                    // New line objects get new handlers, so repricing and FrozenFunds follow edits
                    // on the freshly built lines.
                    spotbasket.PriceNumChangeEvent += SpotBasketStock_PriceNumChangeEvent;
                    spotbasket.NumChangeEvent += SpotBasketStock_NumChangeEvent;
                    
                    tmpList.Add(spotbasket);

                }
            }

            // Dispatcher.Invoke waits for the UI thread, so the collection is replaced and
            // published before GetSpotBasket returns, whichever thread called it.
            Dispatcher.Invoke(() =>
            {
                SelectedSpotBasket.ChooseSpotBaskets = new ObservableCollection<SpotBasketModel>(tmpList);
                EventAggregator.GetEvent<PubSubEvent<SelectedCommandSpotBasketEventArg>>().Publish(SelectedSpotBasket);

            });
        }

        /// <summary>
        /// Price change on a line: FrozenFunds is recomputed from the selected lines only.
        /// </summary>
        void SpotBasketStock_PriceNumChangeEvent(object sender, SpotBasketModelEventArg e)
        {
            if (SelectedSpotBasket.ChooseSpotBaskets != null)
                FrozenFunds = SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.IsSelected).Sum(p => p.OrderPrice * p.OrderNumber);
        }

        /// <summary>
        /// Quantity change on a line: FrozenFunds is recomputed, then, under the market-depth price
        /// type and for a line with AutoPrice that is not inside a confirmation dialog (IsPopup),
        /// the line is repriced from the book. The first level whose quantity covers what the
        /// earlier levels leave gives the price, level 5 otherwise: ask levels for buy lines, bid
        /// levels for others. Example: 1500 wanted, SellCount1 1000, SellCount2 800 covers the
        /// remaining 500, so SellPrice2 is used.
        /// </summary>
        void SpotBasketStock_NumChangeEvent(object sender, SpotBasketModelEventArg e)
        {
            if (SelectedSpotBasket.ChooseSpotBaskets != null)
                FrozenFunds = SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.IsSelected).Sum(p => p.OrderPrice * p.OrderNumber);
            if (sender != null)
            {
                if (SpotPriceType.PriceTypeNo == (int)SpotPriceTypeSimple.VMarket && ((SpotBasketModel)sender).AutoPrice && !((SpotBasketModel)sender).IsPopup)
                {
                    QuotationData quota = QuotationDataCenter.Instance.GetLastQuotation(((SpotBasketModel)sender).StockCodeNo, ((SpotBasketModel)sender).ExchangeNo, ((SpotBasketModel)sender).StockCode);
                    // Without a stock quote the line keeps its price.
                    if (quota == null || quota.stockData == null)
                        return;
                    double qoutationPrice = 0;
                    if (((SpotBasketModel)sender).Direction == (int)PositionDirection.Long)
                    {
                        if (quota.stockData.SellCount1 >= ((SpotBasketModel)sender).OrderNumber)
                        {
                            qoutationPrice = quota.stockData.SellPrice1;
                        }
                        else if (quota.stockData.SellCount2 >= ((SpotBasketModel)sender).OrderNumber - quota.stockData.SellCount1)
                        {
                            qoutationPrice = quota.stockData.SellPrice2;
                        }
                        else if (quota.stockData.SellCount3 >= ((SpotBasketModel)sender).OrderNumber - quota.stockData.SellCount1 - quota.stockData.SellCount2)
                        {
                            qoutationPrice = quota.stockData.SellPrice3;
                        }
                        else if (quota.stockData.SellCount4 >= ((SpotBasketModel)sender).OrderNumber - quota.stockData.SellCount1 - quota.stockData.SellCount2 - quota.stockData.SellCount3)
                        {
                            qoutationPrice = quota.stockData.SellPrice4;
                        }
                        else
                        {
                            qoutationPrice = quota.stockData.SellPrice5;
                        }

                    }
                    else
                    {
                        if (quota.stockData.BuyCount1 >= ((SpotBasketModel)sender).OrderNumber)
                        {
                            qoutationPrice = quota.stockData.BuyPrice1;
                        }
                        else if (quota.stockData.BuyCount2 >= ((SpotBasketModel)sender).OrderNumber - quota.stockData.BuyCount1)
                        {
                            qoutationPrice = quota.stockData.BuyPrice2;
                        }
                        else if (quota.stockData.BuyCount3 >= ((SpotBasketModel)sender).OrderNumber - quota.stockData.BuyCount1 - quota.stockData.BuyCount2)
                        {
                            qoutationPrice = quota.stockData.BuyPrice3;
                        }
                        else if (quota.stockData.BuyCount4 >= ((SpotBasketModel)sender).OrderNumber - quota.stockData.BuyCount1 - quota.stockData.BuyCount2 - quota.stockData.BuyCount3)
                        {
                            qoutationPrice = quota.stockData.BuyPrice4;
                        }
                        else
                        {
                            qoutationPrice = quota.stockData.BuyPrice5;
                        }
                    }
                    // Deviation is a percent, then the price is clamped to the stock's up and down
                    // limits, all in raw quote units.
                    qoutationPrice = qoutationPrice * (100 + SpotPriceDeviation) / 100;
                    if (qoutationPrice > quota.stockData.UpPrice)//上限价
                        qoutationPrice = quota.stockData.UpPrice;
                    if (qoutationPrice < quota.stockData.DownPrice)//下限价
                        qoutationPrice = quota.stockData.DownPrice;
                    ((SpotBasketModel)sender).QoutPrice = true;
                    ((SpotBasketModel)sender).OrderPrice = (double)qoutationPrice / (quota.stockData.PriceUnit == 0 ? 1000 : quota.stockData.PriceUnit);
                    ((SpotBasketModel)sender).QoutPrice = false;
                }
            }
        }
        /// <summary>
        /// Saves the settings, drops every quote subscription of this instance and removes each
        /// handler and subscription the constructor added, before the base teardown.
        /// </summary>
        public override void UnInit()
        {
            SaveSetConfig();
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountForQueryUpdated -= InAccountDataCenter_OnAccountForQueryUpdated;

            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountUpdated -= InAccountDataCenter_OnAccountUpdated;

            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated -= InStockAccountDataCenter_OnAccountForQueryUpdated;

            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated -= InStockAccountDataCenter_OnAccountUpdated;

            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated -= InFutuTradingDataCenter_OnPositionUpdated;

            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied -= InFutuTradingDataCenter_OnPositionRecevied;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnPositionUpdated -= InStockTradingDataCenter_OnPositionUpdated;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnPositionRecevied -= InStockTradingDataCenter_OnPositionRecevied;
            PositionHelper.FutuPositionHelper.PositionProfitUpdate -= FutuPositionHelper_PositionProfitUpdate;

            EventAggregator.GetEvent<PubSubEvent<DoubleClickCommandProjectMonitorEventArg>>().Unsubscribe(DoubleClickProjectMonitor);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            base.UnInit();
        }


        //获取账户信息
        private void GetAccountList()
        {
            //获取期货资产账户列表
            if (AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts() != null)
            {
                // Only accounts whose product passes filterCommandAccountByPdNo become selectable;
                // the same filter applies to the spot accounts below.
                foreach (var item in AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts())
                {
                    if (FilterAccountHelper.filterCommandAccountByPdNo(item.Product_No))
                        FuturesAccountList.Add(item);
                }
            }
            //获取股票现货账户列表
            if (AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts() != null)
            {
                foreach (var item in AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts())
                {
                    if (FilterAccountHelper.filterCommandAccountByPdNo(item.Product_No))
                        SpotAccountList.Add(item);
                }
            }

        }

        //获取组合
        private void GetHedgingCombinationList()
        {
            // Asks for the operator's hedging combinations with comm_trd_type 0; the reply fills
            // HedgingCombinationList in req_OnHedgingCombinationReceviedCallBack.
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_304DTO dto = new ReqFuncpubL_19_304DTO(item.CommonDTO);
            // OperatorAccount is parsed as an integer, so a non-numeric account text throws here.
            dto.query_opor_no = int.Parse(item.OperatorAccount);
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
            //CONST.COMM_TRD_T.FUTU_SPOT_COMM
            dto.comm_trd_type = 0;
            string errorMsg;
            item.TradeLogic.AsyncSend(dto, out errorMsg, req_OnHedgingCombinationReceviedCallBack);

        }

        /// <summary>
        /// Maps each returned row to a combination with its futures and spot product, account and
        /// exchange group numbers, then on the UI thread replaces the list and restores a
        /// selection.
        /// </summary>
        private void req_OnHedgingCombinationReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnHedgingCombinationReceviedCallBack;
            if (req.IsSuccess)
            {
                var HedgingCombinationInfos = UserClient.GetFuncpubL_19_304Models(req, unpacker);
                Operator opModel = OperatorManager.Instance.GetOperatorInfo();
                List<HedgingCombinationModel> Infos = new List<HedgingCombinationModel>();
                foreach (FuncpubL_19_304Model item in HedgingCombinationInfos)
                {
                    HedgingCombinationModel HedgingCombinationInfo = new HedgingCombinationModel
                    {
                        HedgingCombinationNo = item.row_id,
                        HedgingCombinationName = item.hedg_name,

                        //对应期货
                        FutuProduct = item.futu_order_pd_no,
                        FutuAccount = item.futu_asset_acco_no,
                        FutuExchangeGroup = item.futu_exch_group_no,
                        //对应现货
                        SpotProduct = item.secu_order_pd_no,
                        SpotAccount = item.secu_asset_acco_no,
                        SpotExchangeGroup = item.secu_exch_group_no
                    };
                    Infos.Add(HedgingCombinationInfo);
                }


                // Selection order: the previously selected number if it is still listed, otherwise
                // the first entry; with no previous selection, the saved st.HedgingCombination if
                // listed, otherwise the first. An empty list selects null.
                Dispatcher.BeginInvoke(() =>
                {
                    // Read before the list is replaced, since replacing the list does not change
                    // the selected object but the lookup needs its number.
                    ulong OldHedgingCombination = SelectedHedgingCombination == null ? 0 : SelectedHedgingCombination.HedgingCombinationNo;
                    HedgingCombinationList = new ObservableCollection<HedgingCombinationModel>(Infos);
                    if (OldHedgingCombination != 0)
                    {
                        if (HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == OldHedgingCombination) != null)
                            SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == OldHedgingCombination);
                        else
                            SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault();
                    }
                    else if (st.HedgingCombination != 0)
                    {
                        if (HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == (ulong)st.HedgingCombination) != null)
                            SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == (ulong)st.HedgingCombination);
                        else
                            SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault();
                    }
                    else
                        SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault();
                    // Runs after the combination setter has filled OperatorInfos through the
                    // account setters, so the saved operator can be found in the list.
                    if (isLoad)
                    {
                        OperatorInfo = OperatorInfos.FirstOrDefault(o => o.OperatorNo == st.OperatorNo);
                        isLoad = false;
                    }

                });
            }
        }

        //获取现货篮子信息
        private void GetSpotBasketList()
        {
            // Basket list loading is the same request as the refresh command.
            DoSpotBasketRefresh();
        }

        //获取现货价格类型
        private void GetSpotPriceTypeList()
        {
            // Book levels from ask 5 down to bid 5, then the market-depth type; the saved type is
            // restored, else the first entry (ask 5) is chosen.
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = (int)SpotPriceType5.VSale5, PriceTypeName = "卖五价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = (int)SpotPriceType5.VSale4, PriceTypeName = "卖四价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = (int)SpotPriceType5.VSale3, PriceTypeName = "卖三价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = (int)SpotPriceType5.VSale2, PriceTypeName = "卖二价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = (int)SpotPriceType5.VSale, PriceTypeName = "卖一价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = (int)SpotPriceType5.VLast, PriceTypeName = "最新价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = (int)SpotPriceType5.VPurchase, PriceTypeName = "买一价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = (int)SpotPriceType5.VPurchase2, PriceTypeName = "买二价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = (int)SpotPriceType5.VPurchase3, PriceTypeName = "买三价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = (int)SpotPriceType5.VPurchase4, PriceTypeName = "买四价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = (int)SpotPriceType5.VPurchase5, PriceTypeName = "买五价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = (int)SpotPriceTypeSimple.VMarket, PriceTypeName = "盘口价" });

            SpotPriceType = SpotPriceTypeList.FirstOrDefault(o => o.PriceTypeNo == st.SpotPriceType) ?? SpotPriceTypeList.FirstOrDefault();
        }
        /// <summary>
        /// Adds the operators of the exchange group matching the account's group, skipping numbers
        /// already in the list; a null account adds nothing.
        /// </summary>
        private void OperatorInfosAdd(AccountModel item)
        {
            if (item == null)
            {
                return;
            }
            foreach (var exchGroup in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas)
            {
                if (exchGroup.exch_group_no == item.Exch_group_No)
                {
                    foreach (var itemOp in exchGroup.OperatorInfoDatas)
                    {
                        if (OperatorInfos.FirstOrDefault(p => p.OperatorNo == itemOp.OperatorNo) == null)
                            OperatorInfos.Add(new OperatorInfoModel { OperatorNo = itemOp.OperatorNo, Operator_name = itemOp.Operator_name });
                    }
                }
            }
        }
        /// <summary>
        /// Adds operators from the product's command workflow. A PBCommand product uses the flow
        /// keyed by product number, a hyphen and the OpenCommand number; an AutoCommand product
        /// clears the list; any other type uses the CloseCommand flow. Operators that
        /// CanSeeOperatorByOperatorNo rejects are left out. A product with no workflow adds
        /// nothing.
        /// </summary>
        private void OperatorInfosPBAdd(AccountModel item)
        {
            ProductWorkFlowModel pdModel = DataToNoMap.Instance.GetProductWorkFlowByNo(item.Product_No);
            if (pdModel != null)
            {
                if (pdModel.workflow_type == (int)ProductWorkFlowType.PBCommand)
                {
                    string flowStr = string.Format("{0}-{1}", item.Product_No, (int)ProductWorkFlowType.OpenCommand);
                    pdModel = DataToNoMap.Instance.GetProductWorkFlowByStr(flowStr);
                    foreach (int opNo in pdModel.opor_noList)
                    {
                        if ( DataToNoMap.Instance.CanSeeOperatorByOperatorNo(opNo))
                        {
                            OperatorInfos.Add(new OperatorInfoModel { OperatorNo = opNo, Operator_name =DataToNoMap.Instance.GetOperatorNameByOperatorNo(opNo) });
                        }
                    }
                }
                else if (pdModel.workflow_type == (int)ProductWorkFlowType.AutoCommand)
                {
                    OperatorInfos.Clear();
                }
                else
                {
                    string flowStr = string.Format("{0}-{1}", item.Product_No, (int)ProductWorkFlowType.CloseCommand);
                    pdModel = DataToNoMap.Instance.GetProductWorkFlowByStr(flowStr);
                    foreach (int opNo in pdModel.opor_noList)
                    {
                        if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(opNo))
                        {
                            OperatorInfos.Add(new OperatorInfoModel { OperatorNo = opNo, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(opNo) });
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Narrows the list to operators that the other account's product workflow also names,
        /// using the same workflow choice as OperatorInfosPBAdd, so the result is the set common to
        /// both legs; an AutoCommand product empties it.
        /// </summary>
        private void OperatorInfosPBFilter(AccountModel item)
        {
            ProductWorkFlowModel pdModel = DataToNoMap.Instance.GetProductWorkFlowByNo(item.Product_No);
            if (pdModel != null)
            {
                if (pdModel.workflow_type == (int)ProductWorkFlowType.PBCommand)
                {
                    string flowStr = string.Format("{0}-{1}", item.Product_No, (int)ProductWorkFlowType.OpenCommand);
                    pdModel = DataToNoMap.Instance.GetProductWorkFlowByStr(flowStr);
                    // Walking backwards lets Remove run inside the loop without shifting the
                    // entries still to be checked.
                    for (int i = OperatorInfos.Count - 1; i >= 0; i--)
                    {
                        if (!pdModel.opor_noList.Contains(OperatorInfos[i].OperatorNo))
                        {
                            OperatorInfos.Remove(OperatorInfos[i]);
                        }
                    }
                }
                else if (pdModel.workflow_type == (int)ProductWorkFlowType.AutoCommand)
                {
                    OperatorInfos.Clear();
                }
                else
                {
                    string flowStr = string.Format("{0}-{1}", item.Product_No, (int)ProductWorkFlowType.CloseCommand);
                    pdModel = DataToNoMap.Instance.GetProductWorkFlowByStr(flowStr);
                    for (int i = OperatorInfos.Count - 1; i >= 0; i--)
                    {
                        if (!pdModel.opor_noList.Contains(OperatorInfos[i].OperatorNo))
                        {
                            OperatorInfos.Remove(OperatorInfos[i]);
                        }
                    }
                }

            }
        }
        //获取套保标志
        private void GetHedgeTypeFlagList()
        {
            // Three hedge flags; the saved flag is restored, else the first (speculation) is
            // chosen, and the setter then requests the margin ratio.
            HedgeTypeFlagList.Add(new ContractPriceType { PriceTypeNo = (int)HedgeFlagType.Speculation, PriceTypeName = "投机" });
            HedgeTypeFlagList.Add(new ContractPriceType { PriceTypeNo = (int)HedgeFlagType.Hedging, PriceTypeName = "套保" });
            HedgeTypeFlagList.Add(new ContractPriceType { PriceTypeNo = (int)HedgeFlagType.Arbitrage, PriceTypeName = "套利" });
            SelectedHedgeTypeFlag = HedgeTypeFlagList.FirstOrDefault(o => o.PriceTypeNo == st.HedgeTypeFlag) ?? HedgeTypeFlagList.FirstOrDefault();
        }
        /// <summary>
        /// Writes the current choices into st and saves it; a null selection leaves the earlier
        /// saved value in place. Dir becomes CommandType.Open in open mode and CommandType.Close
        /// otherwise.
        /// </summary>
        public void SaveSetConfig()
        {
            if (SelectedHedgingCombination != null)
                st.HedgingCombination = (int)SelectedHedgingCombination.HedgingCombinationNo;
            if (SelectedHedgeTypeFlag != null)
                st.HedgeTypeFlag = SelectedHedgeTypeFlag.PriceTypeNo;
            if (SpotBasket != null)
                st.SpotBasket = (int)SpotBasket.BasketId;
            if (SpotPriceType != null)
                st.SpotPriceType = SpotPriceType.PriceTypeNo;
            st.SpotPriceDeviation = SpotPriceDeviation;
            if (OperatorInfo!=null)
            st.OperatorNo = OperatorInfo.OperatorNo;
            if (IsOpenPosition)
                st.Dir = (int)CommandType.Open;
            else
                st.Dir = (int)CommandType.Close;
            SetupTemplateHelper.SaveToServer(st, configtype);
        }
        /// <summary>
        /// Stop-work event from the aggregator: settings are saved even though the window is not
        /// closed.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }


        #endregion

        #region updateUI
        /// <summary>
        /// Query reply for a futures account: on the open side, when it matches the selected
        /// account by group, account and product number, FreeMargin is refreshed from the selected
        /// account's AvailableCommand. A failed query is logged.
        /// </summary>
        void InAccountDataCenter_OnAccountForQueryUpdated(ClientType clientType, AccountModel accountModel, bool issuccess, string errorInfo)
        {
            if (issuccess)
            {
                if (IsSelectBuy && accountModel != null &&
                SelectedFuturesAccount != null && accountModel.Exch_group_No == SelectedFuturesAccount.Exch_group_No && accountModel.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo && accountModel.Product_No == SelectedFuturesAccount.Product_No)
                {
                    FreeMargin = SelectedFuturesAccount.AvailableCommand;
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(errorInfo, 0, 0);
            }
        }

        /// <summary>
        /// Same refresh on account pushes, also limited to the open side, where FreeMargin shows
        /// money.
        /// </summary>
        void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            if (IsSelectBuy && obj != null &&
                SelectedFuturesAccount != null && obj.Exch_group_No == SelectedFuturesAccount.Exch_group_No && obj.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo && obj.Product_No == SelectedFuturesAccount.Product_No)
            {
                FreeMargin = SelectedFuturesAccount.AvailableCommand;
            }
        }

        /// <summary>
        /// Spot account query reply: refreshes AvailableAmount when it matches the selected spot
        /// account; failures are logged.
        /// </summary>
        void InStockAccountDataCenter_OnAccountForQueryUpdated(ClientType clientType, AccountModel accountModel, bool issuccess, string errorInfo)
        {
            if (issuccess)
            {
                if (accountModel != null &&
                SelectedSpotAccount != null && accountModel.Exch_group_No == SelectedSpotAccount.Exch_group_No && accountModel.AssetAccoNo == SelectedSpotAccount.AssetAccoNo && accountModel.Product_No == SelectedSpotAccount.Product_No)
                {
                    AvailableAmount = SelectedSpotAccount.AvailableCommand;
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(errorInfo, 0, 0);
            }
        }

        void InStockAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            if (obj != null &&
                SelectedSpotAccount != null && obj.Exch_group_No == SelectedSpotAccount.Exch_group_No && obj.AssetAccoNo == SelectedSpotAccount.AssetAccoNo && obj.Product_No == SelectedSpotAccount.Product_No)
            {
                AvailableAmount = SelectedSpotAccount.AvailableCommand;
            }
        }

        /// <summary>
        /// Single futures position: on the close side, when the account, contract, exchange,
        /// long/short type for the mode and hedge flag match, FreeMargin becomes its closable lots.
        /// </summary>
        void InFutuTradingDataCenter_OnPositionRecevied(PositionInfoModel obj)
        {
            
                if (IsSelectSell && obj != null &&
                    SelectedFuturesAccount != null && SelectedContractCode != null && obj.Exch_group_No == SelectedFuturesAccount.Exch_group_No && obj.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo
                        && obj.Product_No == SelectedFuturesAccount.Product_No && obj.Contract_code == SelectedContractCode.Contract_code && obj.Exchange_no == SelectedContractCode.Exchange_no)
                {
                    if (obj.Longshort_type == (IsOpenPosition ? (int)PositionDirection.Long : (int)PositionDirection.Short) && obj.HedgeFlag == (SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo))
                    {
                        FreeMargin = new PositionInfo(obj).CommandCanCloseVolume;
                    }
                }
           
        }

        /// <summary>
        /// Batch of futures positions: matching entries set FreeMargin as in the single case, the
        /// last match winning, then the account totals are recalculated.
        /// </summary>
        void InFutuTradingDataCenter_OnPositionUpdated(string arg1, List<PositionInfoModel> arg2)
        {
            
                if (IsSelectSell && arg2 != null && SelectedFuturesAccount != null && SelectedContractCode != null)
                {
                    foreach (PositionInfoModel model in arg2)
                    {
                        if (model.Exch_group_No == SelectedFuturesAccount.Exch_group_No && model.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo
                            && model.Product_No == SelectedFuturesAccount.Product_No && model.Contract_code == SelectedContractCode.Contract_code && model.Exchange_no == SelectedContractCode.Exchange_no)
                        {
                            if (model.Longshort_type == (IsOpenPosition ? (int)PositionDirection.Long : (int)PositionDirection.Short)
                                && model.HedgeFlag == (SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo))
                            {
                                FreeMargin = new PositionInfo(model).CommandCanCloseVolume;
                            }
                        }
                    }
                    SelectedFuturesAccount.CalcFutuAmt();
                }
        }

        /// <summary>
        /// Single stock position in close mode: lines with the same code and exchange get its
        /// Command_available_qty as MaxNumber, and an OrderNumber above the new cap becomes the cap
        /// or 0 by enable_false_type.
        /// </summary>
        void InStockTradingDataCenter_OnPositionRecevied(PositionInfoModel obj)
        {
            
                if (IsEveningUp && obj != null &&
                    SelectedSpotAccount != null && SelectedSpotBasket.ChooseSpotBaskets.Count > 0 && obj.Exch_group_No == SelectedSpotAccount.Exch_group_No && obj.AssetAccoNo == SelectedSpotAccount.AssetAccoNo && obj.Product_No == SelectedSpotAccount.Product_No)
                {
                    foreach (SpotBasketModel item in SelectedSpotBasket.ChooseSpotBaskets)
                    {
                        if (item.StockCode == obj.StockCode && item.ExchangeNo == obj.Exchange_no)
                        {
                            item.MaxNumber = obj.Command_available_qty;
							if (item.OrderNumber > item.MaxNumber)
							{
								// 0 按错误规则限制数量 1 直接为max
								if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
								{
									item.OrderNumber = item.MaxNumber;
								}
								else
								{
									item.OrderNumber = 0;
								}
							}
                        }
                    }
                }

        }

        /// <summary>
        /// Batch version of the close-mode cap update; it also requires a futures account and a
        /// contract to be selected before acting.
        /// </summary>
        void InStockTradingDataCenter_OnPositionUpdated(string arg1, List<PositionInfoModel> arg2)
        {
           
                if (IsEveningUp && arg2 != null && SelectedFuturesAccount != null && SelectedContractCode != null && SelectedSpotAccount != null)
                    foreach (PositionInfoModel model in arg2)
                    {
                        if (model.Exch_group_No == SelectedSpotAccount.Exch_group_No && model.AssetAccoNo == SelectedSpotAccount.AssetAccoNo && model.Product_No == SelectedSpotAccount.Product_No)
                        {
                            foreach (SpotBasketModel item in SelectedSpotBasket.ChooseSpotBaskets)
                            {
                                if (item.StockCode == model.StockCode && item.ExchangeNo == model.Exchange_no)
                                {
                                    item.MaxNumber = model.Command_available_qty;
									if (item.OrderNumber > item.MaxNumber)
									{
										// 0 按错误规则限制数量 1 直接为max
										if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
										{
											item.OrderNumber = item.MaxNumber;
										}
										else
										{
											item.OrderNumber = 0;
										}
									}
                                }
                            }
                        }
                    }
            
        }

        /// <summary>
        /// Position profit of the selected futures account is copied in and the account totals
        /// recalculated, so the open-side FreeMargin follows the profit.
        /// </summary>
        void FutuPositionHelper_PositionProfitUpdate(List<PositionAmtHelper> obj)
        {
          
                if (SelectedFuturesAccount != null)
                    foreach (PositionAmtHelper item in obj)
                    {
                        if (item.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo && item.Exch_group_No == SelectedFuturesAccount.Exch_group_No && item.Product_No == SelectedFuturesAccount.Product_No)
                        {
                            SelectedFuturesAccount.PositionProfit = item.PositionProfit;

                            SelectedFuturesAccount.CalcFutuAmt();
                            if (IsSelectBuy)
                            {
                                FreeMargin = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.AvailableCommand;
                            }
                        }
                    }
           
        }
        #endregion

        #region >>组合维护
        private ICommand _HedgingCombinationMaintainCommand;

        public ICommand HedgingCombinationMaintainCommand
        {
            get
            {
                // Commands are created on first read and reused afterwards.
                if (_HedgingCombinationMaintainCommand == null)
                {
                    _HedgingCombinationMaintainCommand = new DelegateCommand(DoHedgingCombinationMaintain);
                }
                return _HedgingCombinationMaintainCommand;
            }
        }
        /// <summary>
        /// Combinations can change in the dialog, so the list is requested again after ShowDialog
        /// returns.
        /// </summary>
        private void DoHedgingCombinationMaintain()
        {
            HedgingCombinationManageDlgViewModel viewModel = new HedgingCombinationManageDlgViewModel(true);
            ShowDialog<HedgingCombinationManageDlgView>(viewModel);
            GetHedgingCombinationList();
        }
        #endregion

        #region >>刷新篮子列表
        private ICommand _SpotBasketRefreshCommand;

        public ICommand SpotBasketRefreshCommand
        {
            get
            {
                if (_SpotBasketRefreshCommand == null)
                {
                    _SpotBasketRefreshCommand = new DelegateCommand(DoSpotBasketRefresh);
                }
                return _SpotBasketRefreshCommand;
            }
        }
        /// <summary>
        /// Requests the basket list; req_OnSpotBasketReceviedCallBack keeps the usable ones and
        /// asks for their constituents.
        /// </summary>
        private void DoSpotBasketRefresh()
        {
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_1_14DTO dto = new ReqFunctdsecuL_1_14DTO(item.CommonDTO);
            dto.row_count = -1;
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
            string errorMsg;
            item.TradeLogic.AsyncSend(dto, out errorMsg, req_OnSpotBasketReceviedCallBack);
        }

        /// <summary>
        /// Keeps baskets that are not deleted, not of the HaveCash weight type and either not
        /// private or owned by the current operator. On the UI thread it replaces the list,
        /// restores the selection (previous basket if listed, else first; with none before, the
        /// saved basket if listed, else first) and requests each basket's constituents.
        /// </summary>
        private void req_OnSpotBasketReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotBasketReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FunctdsecuL_1_14Model> spotBasketModels = TrdSecuPublic.GetFunctdsecuL_1_14Models(req, unpacker);
                Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                List<BasketModel> BasketActivateInfos = new List<BasketModel>();
                foreach (FunctdsecuL_1_14Model item in spotBasketModels)
                {
                    if (item.basket_status != ((char)BasketStatus.Delete).ToString() && item.weight_type != (int)BasketWeightType.HaveCash)
                    {
                        if (item.is_public != (int)BasketPublicFlag.Private || item.opor_no == operatorInfo.CommonDTO.operator_no)
                        {
                            BasketModel spotBasketInfo = new BasketModel();
                            spotBasketInfo.BasketName = item.basket_name;
                            spotBasketInfo.BasketId = item.basket_id;
                            spotBasketInfo.BasketStatus = item.basket_status;
                            spotBasketInfo.CompoCount = item.compos_count;
                            spotBasketInfo.Ispublic = item.is_public;
                            spotBasketInfo.OporNo = item.opor_no;
                            spotBasketInfo.WeightType = item.weight_type;
                            spotBasketInfo.ReplenishmentCash = item.cash_replace_amt;
                            BasketActivateInfos.Add(spotBasketInfo);
                        }
                    }

                }


                Dispatcher.BeginInvoke(() =>
                {
                    ulong OldSpotBasket = SpotBasket == null ? 0 : SpotBasket.BasketId;
                    SpotBasketList = new ObservableCollection<BasketModel>(BasketActivateInfos);

                    // The basket is selected before its constituents arrive, so GetSpotBasket
                    // builds an empty list first; req_OnGetComposStockReceviedCallBack rebuilds it
                    // when the selected basket's reply comes in.
                    if (OldSpotBasket != 0)
                    {
                        if (SpotBasketList.FirstOrDefault(o => o.BasketId == OldSpotBasket) != null)
                            SpotBasket = SpotBasketList.FirstOrDefault(o => o.BasketId == OldSpotBasket);
                        else
                            SpotBasket = SpotBasketList.FirstOrDefault();
                    }
                    else if (SpotBasketList.FirstOrDefault(o => o.BasketId == (ulong)st.SpotBasket) != null)
                        SpotBasket = SpotBasketList.FirstOrDefault(o => o.BasketId == (ulong)st.SpotBasket);
                    else
                        SpotBasket = SpotBasketList.FirstOrDefault();

                    //查询各篮子的成份股
                    foreach (BasketModel item in SpotBasketList)
                    {
                        ReqFunctdsecuL_1_24DTO dto = new ReqFunctdsecuL_1_24DTO(operatorInfo.CommonDTO);
                        dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
                        dto.basket_id = item.BasketId;
                        dto.row_count = -1;
                        string errorMsg;
                        operatorInfo.TradeLogic.AsyncSend(dto, out errorMsg, req_OnGetComposStockReceviedCallBack);
                    }
                });
            }
                      
        }


        /// <summary>
        /// Keeps constituents on the two exchanges whose stock type is Stock, GEM or
        /// StockThreeOrBelowTwo and attaches them to the basket named by the first kept row. A
        /// reply where none is kept updates no basket.
        /// </summary>
        private void req_OnGetComposStockReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnGetComposStockReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FunctdsecuL_1_24Model> spotComposModels = TrdSecuPublic.GetFunctdsecuL_1_24Models(req, unpacker);
                List<ComposStockModel> MarketStockList = new List<ComposStockModel>();
                foreach (FunctdsecuL_1_24Model item in spotComposModels)
                {
                    if (item.exch_no == (int)ExchangeNoType.SHMarket || item.exch_no == (int)ExchangeNoType.SZMarket)
                    {
                        StockCodeInfo stockInfo = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                        if (stockInfo != null)
                        {
                            if (stockInfo.StockType == (int)StockType.Stock || stockInfo.StockType == (int)StockType.GEM || stockInfo.StockType == (int)StockType.StockThreeOrBelowTwo)
                            {
                                MarketStockList.Add(new ComposStockModel
                                {
                                    StockModel = stockInfo,
                                    Exch_No = item.exch_no,
                                    basket_id = item.basket_id,
                                    compos_qty = item.compos_qty,
                                    compos_ratio = item.compos_ratio
                                });
                            }
                        }
                    }
                }

                foreach (BasketModel item in SpotBasketList)
                {
                    if (MarketStockList.Count > 0 && item.BasketId == MarketStockList[0].basket_id)
                    {
                        item.Stocks = MarketStockList;
                    }
                }
                // The selected basket's lines are rebuilt when the first raw row of the reply
                // belongs to it, judged before filtering.
                if (spotComposModels != null && spotComposModels.Count > 0 && SpotBasket != null && spotComposModels[0].basket_id == SpotBasket.BasketId)
                {
                    GetSpotBasket();
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage("获取篮子成份股失败", 0, 0);
            }
        }
        #endregion

        #region >>现货篮子维护
        private ICommand _SpotBasketMaintainCommand;

        public ICommand SpotBasketMaintainCommand
        {
            get
            {
                if (_SpotBasketMaintainCommand == null)
                {
                    _SpotBasketMaintainCommand = new DelegateCommand(DoSpotBasketMaintain);
                }
                return _SpotBasketMaintainCommand;
            }
        }
        private void DoSpotBasketMaintain()
        {
            // Asks the shell, through the aggregator, to open the basket maintenance menu by its
            // id.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<OpenMenuArg>>().Publish(new OpenMenuArg { MenuId = 12001000 });
        }

        #endregion

        #region >>设置参数
        private ICommand _SetParamCommand;

        public ICommand SetParamCommand
        {
            get
            {
                if (_SetParamCommand == null)
                {
                    _SetParamCommand = new DelegateCommand(DoSetParam);
                }
                return _SetParamCommand;
            }
        }

        private void DoSetParam()
        {
            // Opens the command parameter dialog; the settings it edits are read elsewhere through
            // ConfigCenter with configtype.
            SetParamDlg.FutuSpotCommandParamDlgViewModel viewModel = new SetParamDlg.FutuSpotCommandParamDlgViewModel();
            ShowDialog<SetParamDlg.FutuSpotCommandParamDlgView>(viewModel);
        }
        #endregion

        #region >>指令双下确认
        private ICommand _OKDoubleCommand;

        public ICommand OKDoubleCommand
        {
            get
            {
                if (_OKDoubleCommand == null)
                {
                    _OKDoubleCommand = new DelegateCommand(DoOKDouble);
                }
                return _OKDoubleCommand;
            }
        }
        /// <summary>
        /// Reply counters for one direct send: TotalCount is the number of command replies
        /// expected, SucessCount and FailCount grow in the callbacks and on failed sends, and once
        /// they add up to TotalCount with any failure, ErrorMsg is shown. The basket save reply is
        /// not counted.
        /// </summary>
        private int TotalCount = 0;//总共几个指令
        private int SucessCount = 0;//成功的指令
        private int FailCount = 0;//失败的指令
        /// <summary>
        /// Spread and base differences set by GetBaseDiffInfo and passed to the confirmation dialog
        /// and the basket save request.
        /// </summary>
        private double PanKou = 0;//盘口价差

        private double BasketBaseDiff = 0;//篮子价差
        private double NameBaseDiff = 0;//名义价差
        private double TrackBaseDiff = 0;//跟踪价差
        /// <summary>
        /// Last price of the chosen contract from quote pushes, the futures price in the base
        /// differences.
        /// </summary>
        private double FutuLastPrice;
        /// <summary>
        /// Sends the futures command and the basket commands together. The checks run in order and
        /// stop at the first failure: combination, futures account, contract, lots, spot account,
        /// basket, one usable line, executor, and on the close side enough closable lots plus a
        /// close-today confirmation. The base differences and margin are refreshed, then the
        /// commands go through the confirmation dialog or are sent directly under one batch number.
        /// </summary>
        private void DoOKDouble()
        {
            #region >>检查

            if (SelectedHedgingCombination == null)
            {
                Alert("请选择对冲组合");
                return;
            }

            if (SelectedFuturesAccount == null)
            {
                Alert("请选择期货账户");
                return;
            }

            if (SelectedContractCode == null)
            {
                Alert("请填写合约代码");
                return;
            }
            if (FuturesNum == 0)
            {
                Alert("请填写合约手数");
                return;
            }

            if (SelectedSpotAccount == null)
            {
                Alert("请选择现货账户");
                return;
            }
            if (SpotBasket == null)
            {
                Alert("请选择现货篮子");
                return;
            }

            // Needs one selected line with a positive price whose size is usable: a buy line needs
            // at least one full lot; a sell line needs a full lot, or a positive odd quantity
            // whose remainder equals MaxNumber's remainder. Lot size is UnitQty, or 100 when 0.
            // Example with lot 100: selling 50 with MaxNumber 1250 passes (50 and 50), buying 50
            // fails.
            if (SelectedSpotBasket.ChooseSpotBaskets.FirstOrDefault(o => o.IsSelected && o.OrderPrice > 0 && ((o.Direction == (int)PositionDirection.Long && (long)o.OrderNumber / (o.UnitQty == 0 ? 100 : o.UnitQty) > 0) || (o.Direction == (int)PositionDirection.Short && ((long)o.OrderNumber / (o.UnitQty == 0 ? 100 : o.UnitQty) > 0 || (o.OrderNumber > 0 && o.OrderNumber % (o.UnitQty == 0 ? 100 : o.UnitQty) == o.MaxNumber % (o.UnitQty == 0 ? 100 : o.UnitQty)))))) == null)
            {
                Alert("所选现货数量与价格不能全部为零");
                return;
            }

            if (IsOperatorVisiable == Visibility.Visible && OperatorInfo == null)
            {
                Alert("请选择交易员");
                return;
            }
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            if (IsSelectSell)
            {
                // FreeMargin holds closable lots on the close side, so 3 closable and 5 requested
                // stops here.
                if (FreeMargin < FuturesNum)
                {
                    Alert("期货指令数量不能大于可平数量");
                    return;
                }
                else
                {
                    PositionInfoModel model = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo, SelectedFuturesAccount.Exch_group_No,
                               SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? (int)PositionDirection.Long : (int)PositionDirection.Short, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);
                    // Positive remainder after the six capture fields is the quantity the message
                    // calls a possible close-today, which costs more; the user must confirm to go
                    // on.
                    if ((model.Execution_release_qty - model.Cur_execution_capture_qty - model.Cur_order_capture_qty - model.Cur_command_capture_qty - model.Pre_execution_capture_qty - model.Pre_order_capture_qty - model.Pre_command_capture_qty) > 0)
                    {
                        if (Confirm("该合约与方向存在平今仓可能，平仓将产生较高的费用，是否继续下达？") == false)
                        {
                            return;
                        }
                    }
                }
            }

            #endregion

            // Computed before the confirmation so the dialog and the save request show the spreads
            // at send time.
            GetBaseDiffInfo();

            // Margin is recomputed from a fresh quote, as in the MarginLevel setter, so the
            // confirmation shows the current estimate.
            if (FuturesPrice < 0.00001)
            {
                //刷新一次报价
                QuotationData quota = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
                if (quota != null)
                {
                    double futuPrice = quota.futuData.LastPrice;
                    if (SelectedFuturesAccount != null)
                    {
                        futuPrice *= 1 + SelectedFuturesAccount.Comm_No_Limit_Price_Ratio *
                       (IsOpenPosition ? -1 : 1);
                        if (futuPrice > quota.futuData.UpperLimitPrice) //涨停按涨停价
                            futuPrice = quota.futuData.UpperLimitPrice;
                        if (futuPrice < quota.futuData.LowerLimitPrice) //跌停按跌停价
                            futuPrice = quota.futuData.LowerLimitPrice;
                    }

                    MarginDeposit = futuPrice * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                }
                else
                {
                    MarginDeposit = 0;
                }
            }
            else
                MarginDeposit = (double)FuturesPrice * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;

            // With befor_confirm on (the default) the commands are built into confirmation rows
            // for the dialog; otherwise they are sent at once.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                #region >>指令确认
                FutuSpotCommandConfirmModel FutuCComfirmItem = new FutuSpotCommandConfirmModel
                {

                    Product_No = SelectedFuturesAccount.Product_No,
                    AssetAccoNo = SelectedFuturesAccount.AssetAccoNo,
                    Exch_group_No = SelectedFuturesAccount.Exch_group_No,
                    PriceTypeNo = SelectedHedgeTypeFlag.PriceTypeNo,
                    StockCode = SelectedContractCode.Contract_code,
                    StockName = SelectedContractCode.Contract_name,
                    Exchange_no = SelectedContractCode.Exchange_no,
                    OpenClose = IsSelectBuy ? (int)PositionOpenClose.Open : (int)PositionOpenClose.Close,
                    Command_dir = IsOpenPosition ? (int)PositionDirection.Short : (int)PositionDirection.Long,
                    Command_qty = FuturesNum,
                    Limit_price = (double)FuturesPrice,
                    MarginFee = IsSelectSell ? 0 : MarginDeposit,
                    OperatorNo = IsOperatorVisiable == Visibility.Visible ? OperatorInfo.OperatorNo : 0,
                    CommandDate = ConfigDataCenter.IsPBSystem ? item.InitDate : int.Parse(CommandEndDate.ToString("yyyyMMdd")),
                    CommandTime = int.Parse(CommandEndDate.ToString("HHmmss")),
                    OrderMsg = "待确认指令"
                };

                int i = 0;
                List<FutuSpotCommandConfirmModel> SpotCComfirmItem = new List<FutuSpotCommandConfirmModel>();
                // Lines with a positive size and price are marked IsPopup, selected or not, so
                // quantity edits during the dialog do not reprice them; only selected lines become
                // rows.
                foreach (var item2 in SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.OrderNumber > 0 && o.OrderPrice > 0))
                {
                    item2.IsPopup = true;
                    if (item2.IsSelected)
                    {
                        double commQty = item2.OrderNumber;
                        int UnitQty = item2.UnitQty == 0 ? 100 : item2.UnitQty;
                        // Size is cut to whole lots, except a sell line whose remainder equals
                        // MaxNumber's remainder, which keeps its odd lot. Example with lot 100:
                        // buying 1550 gives 1500; selling 1550 with MaxNumber 2050 keeps 1550;
                        // with MaxNumber 2000 it gives 1500. A line cut to 0 is skipped.
                        if (commQty % UnitQty > 0)
                        {
                            if (item2.Direction == (int)PositionDirection.Long)
                            {
                                commQty = ((long)commQty / UnitQty) * UnitQty;
                            }
                            else
                            {
                                if ((commQty % UnitQty) != (item2.MaxNumber % UnitQty))
                                {
                                    commQty = ((long)commQty / UnitQty) * UnitQty;
                                }
                            }
                        }
                        if (commQty != 0)
                        {
                            SpotCComfirmItem.Add(new FutuSpotCommandConfirmModel
                            {
                                Product_No = SelectedSpotAccount.Product_No,
                                AssetAccoNo = SelectedSpotAccount.AssetAccoNo,
                                Exch_group_No = SelectedSpotAccount.Exch_group_No,
                                StockCode = item2.StockCode,
                                StockName = item2.StockName,
                                Exchange_no = item2.ExchangeNo,
                                Command_dir = IsOpenPosition ? (int)PositionDirection.Long : (int)PositionDirection.Short,
                                Command_qty = commQty,
                                Limit_price = item2.OrderPrice,
                                OperatorNo = IsOperatorVisiable == Visibility.Visible ? OperatorInfo.OperatorNo : 0,
                                CommandDate = ConfigDataCenter.IsPBSystem ? item.InitDate : int.Parse(CommandEndDate.ToString("yyyyMMdd")),
                                CommandTime = int.Parse(CommandEndDate.ToString("HHmmss")),
                                SendId = i++.ToString(),
                                OrderMsg = "待确认指令"
                            });
                        }
                    }
                }

                FutuSpotCommandConfirmDlgViewModel viewmodel = new FutuSpotCommandConfirmDlgViewModel(FutuCComfirmItem, SpotCComfirmItem,
                    SelectedFuturesAccount.Product_Name, SelectedFuturesAccount.AssetAccoName, SelectedFuturesAccount.ExchGroupName,
                    SelectedSpotAccount.Product_Name, SelectedSpotAccount.AssetAccoName, SelectedSpotAccount.ExchGroupName,
                    SpotBasket.BasketId, SpotBasket.BasketName, SpotNum, (double)ReplaceCash, PanKou,
                    BasketBaseDiff, NameBaseDiff, TrackBaseDiff, IsOperatorVisiable == Visibility.Visible ? OperatorInfo.Operator_name : "", CommandEndDate.ToShortDateString() + " " + CommandEndDate.ToShortTimeString());
                ShowDialog<FutuSpotCommandConfirmDlgView>(viewmodel);
                #region >>是否清除合约代码
                // After the dialog IsPopup is cleared on every line, and on confirmation AutoPrice
                // is set again so later quantity changes reprice the lines.
                foreach (var item3 in SelectedSpotBasket.ChooseSpotBaskets)
                {
                    if (viewmodel.HaveConfirm)
                    {
                        item3.AutoPrice = true;
                    }
                    item3.IsPopup = false;
                }
                // Clearing after a confirmed send follows settings: contract and price are kept by
                // default, lots and copies are cleared by default.
                if (viewmodel.HaveConfirm)
                {
                    if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
                    {
                        SelectedContractCode = null;
                    }
                    if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_price", false))
                    {
                        FuturesPrice = 0;
                    }
                    if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
                    {
                        FuturesNum = 0;
                    }
                    if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_spot_qty", true))
                    {
                        SpotNum = 0;
                    }

                }
                #endregion

                #endregion
            }
            else
            {
                int BatchNo = 0;
                if (item != null)
                {
                    // A batch number of 0 stops the send. Without operator info the number stays 0
                    // and the commands still go out.
                    BatchNo = item.GetMaxCommandBatchNo();
                    if (BatchNo == 0)
                    {
                        Alert("获取指令批号失败");
                        return;
                    }
                }
                // One reply per selected line with positive size and price, the same filter
                // DoSpotCommand sends, plus one for the futures command.
                TotalCount = SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.OrderNumber > 0 && o.OrderPrice > 0 && o.IsSelected).Count() + 1;
                SucessCount = 0;
                FailCount = 0;
                ErrorMsg = "";

                // The basket save, the futures command and the spot commands share BatchNo; the
                // counters are reset before these sends because the callbacks update them.
                DoSaveBasketHedg(BatchNo);
                DoFutuCommand(BatchNo);
                DoSpotCommand(BatchNo);

                foreach (var item2 in SelectedSpotBasket.ChooseSpotBaskets)
                {
                    item2.AutoPrice = true;
                }

                #region >>是否清除合约代码
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
                {
                    SelectedContractCode = null;
                }
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_price", false))
                {
                    FuturesPrice = 0;
                }
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
                {
                    FuturesNum = 0;
                }
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_spot_qty", true))
                {
                    SpotNum = 0;
                }
                #endregion

            }
        }

        /// <summary>
        /// Works out the spreads shown and saved with a command. The reference price is picked by
        /// the contract code: IF uses prices[0], IH prices[1], IC prices[2], otherwise 0.
        /// BasketBaseDiff = FutuLastPrice × lots − (Σ LastPrice × ParNumber + ReplaceCash) × copies
        /// / Contract_unit; NameBaseDiff = FutuLastPrice − reference; TrackBaseDiff = NameBaseDiff
        /// − BasketBaseDiff. Example: 4000 × 2 − (1180000 + 20000) × 1 / 300 = 8000 − 4000 = 4000.
        /// </summary>
        private void GetBaseDiffInfo()
        {
            double indexPrice = 0d;
            if (SelectedContractCode.Contract_code.Contains("IF") || SelectedContractCode.Contract_code.Contains("if"))
                indexPrice = prices[0];
            else if (SelectedContractCode.Contract_code.Contains("IH") || SelectedContractCode.Contract_code.Contains("ih"))
                indexPrice = prices[1];
            else if (SelectedContractCode.Contract_code.Contains("IC") || SelectedContractCode.Contract_code.Contains("ic"))
                indexPrice = prices[2];
            BasketBaseDiff = (FutuLastPrice * FuturesNum -
                (SelectedSpotBasket.ChooseSpotBaskets.Sum(o => o.LastPrice * o.ParNumber) + (double)ReplaceCash) * SpotNum / selectedContractCode.Contract_unit);
            NameBaseDiff = FutuLastPrice - indexPrice;
            TrackBaseDiff = NameBaseDiff - BasketBaseDiff;
            double bidPx = 0;
            double askPx = 0;
            double lastPx = 0;
            double spotPx = 0;
            double p = 0;
            QuotationData quota = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
            if (quota != null)
            {
                lastPx = quota.futuData.LastPrice;
                bidPx = quota.futuData.BidPrice1;
                askPx = quota.futuData.AskPrice1;
            }
            // Spot cost for PanKou: each line's OrderNumber is filled through the book level by
            // level. Each level contributes its count times its price, and the last level used
            // takes the remainder at its own price, falling back to earlier levels, then NewPrice,
            // then PrevClose, when that price is 0. Example: 1500 wanted, SellCount1 1000 at 10500
            // and SellCount2 800 at 10510 gives 1000 × 10500 + 500 × 10510 = 15755000 raw, 15755
            // after dividing by PriceUnit 1000.
            foreach (var item2 in SelectedSpotBasket.ChooseSpotBaskets)
            {
                #region >>获得现货盘口价

                p = 0;
                QuotationData stockQuota = QuotationDataCenter.Instance.GetLastQuotation(item2.StockCodeNo, item2.ExchangeNo, item2.StockCode);
                if (stockQuota != null)
                {
                    // The stop, up and down flags are cleared first, so at most one is set per
                    // quote.
                    item2.IsStop = false;
                    item2.IsUp = false;
                    item2.IsDown = false;
                    if (stockQuota.stockData.StopFlag == 1)
                        item2.IsStop = true;
                    else if (stockQuota.stockData.NewPrice == stockQuota.stockData.UpPrice)
                        item2.IsUp = true;
                    else if (stockQuota.stockData.NewPrice == stockQuota.stockData.DownPrice)
                        item2.IsDown = true;
                    // Direction 1 lines walk the ask side and all other lines the bid side.
                    if (item2.Direction == 1)
                    {
                        if (stockQuota.stockData.SellCount1 >= item2.OrderNumber)
                        {
                            p += item2.OrderNumber * (stockQuota.stockData.SellPrice1 != 0 ? stockQuota.stockData.SellPrice1 : (stockQuota.stockData.NewPrice != 0 ? stockQuota.stockData.NewPrice : stockQuota.stockData.PrevClose));
                        }
                        else if (stockQuota.stockData.SellCount2 >= item2.OrderNumber - stockQuota.stockData.SellCount1)
                        {
                            p += stockQuota.stockData.SellCount1 * stockQuota.stockData.SellPrice1 + (item2.OrderNumber - stockQuota.stockData.SellCount1) *
                                    (stockQuota.stockData.SellPrice2 != 0 ? stockQuota.stockData.SellPrice2 : (stockQuota.stockData.SellPrice1 != 0 ? stockQuota.stockData.SellPrice1 : (stockQuota.stockData.NewPrice != 0 ? stockQuota.stockData.NewPrice : stockQuota.stockData.PrevClose)));
                        }
                        else if (stockQuota.stockData.SellCount3 >= item2.OrderNumber - stockQuota.stockData.SellCount1 - stockQuota.stockData.SellCount2)
                        {
                            p += stockQuota.stockData.SellCount1 * stockQuota.stockData.SellPrice1 + stockQuota.stockData.SellCount2 * stockQuota.stockData.SellPrice2 +
                                (item2.OrderNumber - stockQuota.stockData.SellCount1 - stockQuota.stockData.SellCount2) * (stockQuota.stockData.SellPrice3 != 0 ? stockQuota.stockData.SellPrice3 :
                                (stockQuota.stockData.SellPrice2 != 0 ? stockQuota.stockData.SellPrice2 : (stockQuota.stockData.SellPrice1 != 0 ? stockQuota.stockData.SellPrice1 : (stockQuota.stockData.NewPrice != 0 ? stockQuota.stockData.NewPrice : stockQuota.stockData.PrevClose))));

                        }
                        else if (stockQuota.stockData.SellCount4 >= item2.OrderNumber - stockQuota.stockData.SellCount1 - stockQuota.stockData.SellCount2 - stockQuota.stockData.SellCount3)
                        {
                            p += stockQuota.stockData.SellCount1 * stockQuota.stockData.SellPrice1 + stockQuota.stockData.SellCount2 * stockQuota.stockData.SellPrice2 +
                                 stockQuota.stockData.SellCount3 * stockQuota.stockData.SellPrice3 + (item2.OrderNumber - stockQuota.stockData.SellCount1 - stockQuota.stockData.SellCount2 - stockQuota.stockData.SellCount3) *
                                 (stockQuota.stockData.SellPrice4 != 0 ? stockQuota.stockData.SellPrice4 : (stockQuota.stockData.SellPrice3 != 0 ? stockQuota.stockData.SellPrice3 : (stockQuota.stockData.SellPrice2 != 0 ? stockQuota.stockData.SellPrice2 :
                                (stockQuota.stockData.SellPrice1 != 0 ? stockQuota.stockData.SellPrice1 : (stockQuota.stockData.NewPrice != 0 ? stockQuota.stockData.NewPrice : stockQuota.stockData.PrevClose)))));

                        }
                        else
                        {
                            p += stockQuota.stockData.SellCount1 * stockQuota.stockData.SellPrice1 + stockQuota.stockData.SellCount2 * stockQuota.stockData.SellPrice2 +
                                stockQuota.stockData.SellCount3 * stockQuota.stockData.SellPrice3 + stockQuota.stockData.SellCount4 * stockQuota.stockData.SellPrice4 + (item2.OrderNumber - stockQuota.stockData.SellCount1 - stockQuota.stockData.SellCount2 - stockQuota.stockData.SellCount3 - stockQuota.stockData.SellCount4) *
                                (stockQuota.stockData.SellPrice5 != 0 ? stockQuota.stockData.SellPrice5 :
                                (stockQuota.stockData.SellPrice4 != 0 ? stockQuota.stockData.SellPrice4 : (stockQuota.stockData.SellPrice3 != 0 ? stockQuota.stockData.SellPrice3 : (stockQuota.stockData.SellPrice2 != 0 ? stockQuota.stockData.SellPrice2 :
                                (stockQuota.stockData.SellPrice1 != 0 ? stockQuota.stockData.SellPrice1 : (stockQuota.stockData.NewPrice != 0 ? stockQuota.stockData.NewPrice : stockQuota.stockData.PrevClose))))));

                        }

                    }
                    else
                    {
                        if (stockQuota.stockData.BuyCount1 >= item2.OrderNumber)
                        {
                            p += item2.OrderNumber * (stockQuota.stockData.BuyPrice1 != 0 ? stockQuota.stockData.BuyPrice1 : (stockQuota.stockData.NewPrice != 0 ? stockQuota.stockData.NewPrice : stockQuota.stockData.PrevClose));
                        }
                        else if (stockQuota.stockData.BuyCount2 >= item2.OrderNumber - stockQuota.stockData.BuyCount1)
                        {
                            p += stockQuota.stockData.BuyCount1 * stockQuota.stockData.BuyPrice1 + (item2.OrderNumber - stockQuota.stockData.BuyCount1) *
                                (stockQuota.stockData.BuyPrice2 != 0 ? stockQuota.stockData.BuyPrice2 : (stockQuota.stockData.BuyPrice1 != 0 ? stockQuota.stockData.BuyPrice1 : (stockQuota.stockData.NewPrice != 0 ? stockQuota.stockData.NewPrice : stockQuota.stockData.PrevClose)));

                        }
                        else if (stockQuota.stockData.BuyCount3 >= item2.OrderNumber - stockQuota.stockData.BuyCount1 - stockQuota.stockData.BuyCount2)
                        {
                            p += stockQuota.stockData.BuyCount1 * stockQuota.stockData.BuyPrice1 + stockQuota.stockData.BuyCount2 * stockQuota.stockData.BuyPrice2 +
                                   (item2.OrderNumber - stockQuota.stockData.BuyCount1 - stockQuota.stockData.BuyCount2) * (stockQuota.stockData.BuyPrice3 != 0 ? stockQuota.stockData.BuyPrice3 :
                                   (stockQuota.stockData.BuyPrice2 != 0 ? stockQuota.stockData.BuyPrice2 : (stockQuota.stockData.BuyPrice1 != 0 ? stockQuota.stockData.BuyPrice1 : (stockQuota.stockData.NewPrice != 0 ? stockQuota.stockData.NewPrice : stockQuota.stockData.PrevClose))));

                        }
                        else if (stockQuota.stockData.BuyCount4 >= item2.OrderNumber - stockQuota.stockData.BuyCount1 - stockQuota.stockData.BuyCount2 - stockQuota.stockData.BuyCount3)
                        {
                            p += stockQuota.stockData.BuyCount1 * stockQuota.stockData.BuyPrice1 + stockQuota.stockData.BuyCount2 * stockQuota.stockData.BuyPrice2 +
                                stockQuota.stockData.BuyCount3 * stockQuota.stockData.BuyPrice3 + (item2.OrderNumber - stockQuota.stockData.BuyCount1 - stockQuota.stockData.BuyCount2 - stockQuota.stockData.BuyCount3) * (stockQuota.stockData.BuyPrice4 != 0 ? stockQuota.stockData.BuyPrice4 :
                                (stockQuota.stockData.BuyPrice3 != 0 ? stockQuota.stockData.BuyPrice3 : (stockQuota.stockData.BuyPrice2 != 0 ? stockQuota.stockData.BuyPrice2 : (stockQuota.stockData.BuyPrice1 != 0 ? stockQuota.stockData.BuyPrice1 : (stockQuota.stockData.NewPrice != 0 ? stockQuota.stockData.NewPrice : stockQuota.stockData.PrevClose)))));

                        }
                        else
                        {
                            p += stockQuota.stockData.BuyCount1 * stockQuota.stockData.BuyPrice1 + stockQuota.stockData.BuyCount2 * stockQuota.stockData.BuyPrice2 +
                                stockQuota.stockData.BuyCount3 * stockQuota.stockData.BuyPrice3 + stockQuota.stockData.BuyCount4 * stockQuota.stockData.BuyPrice4 + (item2.OrderNumber - stockQuota.stockData.BuyCount1 - stockQuota.stockData.BuyCount2 - stockQuota.stockData.BuyCount3 - stockQuota.stockData.BuyCount4) *
                                (stockQuota.stockData.BuyPrice5 != 0 ? stockQuota.stockData.BuyPrice5 : (stockQuota.stockData.BuyPrice4 != 0 ? stockQuota.stockData.BuyPrice4 : (stockQuota.stockData.BuyPrice3 != 0 ? stockQuota.stockData.BuyPrice3 : (stockQuota.stockData.BuyPrice2 != 0 ? stockQuota.stockData.BuyPrice2 : (stockQuota.stockData.BuyPrice1 != 0 ? stockQuota.stockData.BuyPrice1 : (stockQuota.stockData.NewPrice != 0 ? stockQuota.stockData.NewPrice : stockQuota.stockData.PrevClose))))));

                        }
                    }
                    // Raw book prices are divided by PriceUnit, or 1000 when it is 0; a line
                    // without a stock quote adds nothing.
                    spotPx += p / (stockQuota.stockData.PriceUnit == 0 ? 1000 : stockQuota.stockData.PriceUnit);
                    #endregion
                }
            }
            // Futures value at bid1 in open mode and ask1 in close mode (the last price when that
            // is 0), minus spot cost and replacement cash per contract unit. Example: 1 lot, bid1
            // 4000, spot 1180000, cash 20000, unit 300 gives 4000 − 4000 = 0.
            PanKou = FuturesNum * (IsOpenPosition ? (bidPx == 0 ? lastPx : bidPx) : (askPx == 0 ? lastPx : askPx)) -
                (spotPx + (double)ReplaceCash) / SelectedContractCode.Contract_unit;

        }
        /// <summary>
        /// 保存篮子对冲信息
        /// </summary>
        /// <param name="BatchNo"></param>
        /// <param name="isFutu">是否只下期货指令</param>
        /// <param name="isSpot">是否只下股票指令</param>
        private void DoSaveBasketHedg(int BatchNo, bool isFutu = false, bool isSpot = false)
        {
            // isFutu zeroes the basket, cash, spot quantity, copies, spread, basket and tracking
            // differences; isSpot zeroes only the spread, and DoOKSpot clears the three
            // differences before calling. futu_qty and name_base_diff are sent in every case.
            // spot_qty sums the selected lines' OrderNumber before lot rounding.
            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_17_125DTO dto = new ReqFuncpubL_17_125DTO(operatorInfo.CommonDTO);
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.function_code);
            dto.co_no = operatorInfo.CommonDTO.opor_co_no;
            dto.basket_id = isFutu ? 0 : SpotBasket.BasketId;
            dto.basket_name = isFutu ? "" : SpotBasket.BasketName;
            dto.cash_replace_amt = isFutu ? 0 : (double)ReplaceCash;
            dto.futu_qty = FuturesNum;
            dto.spot_qty = isFutu ? 0 : SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.OrderNumber > 0 && o.OrderPrice > 0 && o.IsSelected).Sum(p => p.OrderNumber);
            dto.basket_copies = isFutu ? 0 : SpotNum;
            dto.hedging_pankou = (isFutu || isSpot) ? 0 : PanKou;
            dto.basket_base_diff = isFutu ? 0 : BasketBaseDiff;
            dto.name_base_diff = NameBaseDiff;
            dto.track_base_diff = isFutu ? 0 : TrackBaseDiff;

            dto.comm_trd_type = (int)CommandTradeType.BasketHedgingCommand;
            dto.record_batch_no = BatchNo;
            string errorMsg;
            // A failed save adds to ErrorMsg but not to FailCount, so by itself it does not bring
            // up the failure alert.
            if (!operatorInfo.TradeLogic.AsyncSend(dto, out errorMsg, req_OnSaveBasketReceviedCallBack))
            {
                ErrorMsg += "对冲篮子信息保存失败" + errorMsg + Environment.NewLine;
                LogHelper.Logger.Info("期现对冲指令对冲篮子信息保存失败" + errorMsg);
            };
        }

        /// <summary>
        /// Detaches itself, then records a failed save in ErrorMsg and the log.
        /// </summary>
        private void req_OnSaveBasketReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSaveBasketReceviedCallBack;
            if (!req.IsSuccess)
            {
                ErrorMsg += "对冲篮子信息保存失败" + req.ErrorInfo + Environment.NewLine;
                LogHelper.Logger.Info("期现对冲指令对冲篮子信息保存失败" + req.ErrorInfo);
            }
        }
        #endregion

        #region >>期货指令
        private ICommand _OKFutuCommand;

        public ICommand OKFutuCommand
        {
            get
            {
                if (_OKFutuCommand == null)
                {
                    _OKFutuCommand = new DelegateCommand(DoOKFutu);
                }
                return _OKFutuCommand;
            }
        }
        /// <summary>
        /// Sends only the futures command. The checks are DoOKDouble's without the spot ones; the
        /// confirmation dialog gets an empty spot list, zeros for the basket fields and
        /// NameBaseDiff only, and a direct send expects one reply.
        /// </summary>
        private void DoOKFutu()
        {
            #region >>检查
            if (SelectedHedgingCombination == null)
            {
                Alert("请选择对冲组合");
                return;
            }

            if (SelectedFuturesAccount == null)
            {
                Alert("请选择期货账户");
                return;
            }

            if (SelectedContractCode == null)
            {
                Alert("请填写合约代码");
                return;
            }
            if (FuturesNum == 0)
            {
                Alert("请填写合约手数");
                return;
            }

            if (IsOperatorVisiable == Visibility.Visible && OperatorInfo == null)
            {
                Alert("请选择交易员");
                return;
            }
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            if (IsSelectSell)
            {
                if (FreeMargin < FuturesNum)
                {
                    Alert("期货指令数量不能大于可平数量");
                    return;
                }
                else
                {
                    PositionInfoModel model = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo, SelectedFuturesAccount.Exch_group_No,
                               SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? (int)PositionDirection.Long : (int)PositionDirection.Short, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);
                    if ((model.Execution_release_qty - model.Cur_execution_capture_qty - model.Cur_order_capture_qty - model.Cur_command_capture_qty - model.Pre_execution_capture_qty - model.Pre_order_capture_qty - model.Pre_command_capture_qty) > 0)
                    {
                        if (Confirm("该合约与方向存在平今仓可能，平仓将产生较高的费用，是否继续下达？") == false)
                        {
                            return;
                        }
                    }
                }
            }
            #endregion

            GetBaseDiffInfo();

            if (FuturesPrice < 0.00001)
            {
                //刷新一次报价
                QuotationData quota = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
                if (quota != null)
                {
                    double futuPrice = quota.futuData.LastPrice;
                    if (SelectedFuturesAccount != null)
                    {
                        futuPrice *= 1 + SelectedFuturesAccount.Comm_No_Limit_Price_Ratio *
                       (IsOpenPosition ? -1 : 1);
                        if (futuPrice > quota.futuData.UpperLimitPrice) //涨停按涨停价
                            futuPrice = quota.futuData.UpperLimitPrice;
                        if (futuPrice < quota.futuData.LowerLimitPrice) //跌停按跌停价
                            futuPrice = quota.futuData.LowerLimitPrice;
                    }

                    MarginDeposit = futuPrice * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                }
                else
                {
                    MarginDeposit = 0;
                }
            }
            else
                MarginDeposit = (double)FuturesPrice * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;

            if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                #region >>指令确认

                FutuSpotCommandConfirmModel FutuCComfirmItem = new FutuSpotCommandConfirmModel
                {
                    Product_No = SelectedFuturesAccount.Product_No,
                    AssetAccoNo = SelectedFuturesAccount.AssetAccoNo,
                    Exch_group_No = SelectedFuturesAccount.Exch_group_No,
                    PriceTypeNo = SelectedHedgeTypeFlag.PriceTypeNo,
                    StockCode = SelectedContractCode.Contract_code,
                    StockName = SelectedContractCode.Contract_name,
                    Exchange_no = SelectedContractCode.Exchange_no,
                    OpenClose = IsSelectBuy ? (int)PositionOpenClose.Open : (int)PositionOpenClose.Close,
                    Command_dir = IsOpenPosition ? (int)PositionDirection.Short : (int)PositionDirection.Long,
                    Command_qty = FuturesNum,
                    Limit_price = (double)FuturesPrice,
                    MarginFee = IsSelectSell ? 0 : MarginDeposit,
                    OperatorNo = IsOperatorVisiable == Visibility.Visible ? OperatorInfo.OperatorNo : 0,
                    CommandDate = ConfigDataCenter.IsPBSystem ? item.InitDate : int.Parse(CommandEndDate.ToString("yyyyMMdd")),
                    CommandTime = int.Parse(CommandEndDate.ToString("HHmmss")),
                    OrderMsg = "待确认指令"
                };
                List<FutuSpotCommandConfirmModel> FutuCComfirmItems = new List<FutuSpotCommandConfirmModel>();
                // ulong.MinValue is 0 as the basket id, with empty account names and 0 copies,
                // since no basket is part of this command.
                FutuSpotCommandConfirmDlgViewModel viewmodel = new FutuSpotCommandConfirmDlgViewModel(FutuCComfirmItem, FutuCComfirmItems,
                      SelectedFuturesAccount.Product_Name, SelectedFuturesAccount.AssetAccoName, SelectedFuturesAccount.ExchGroupName,
                    "", "", "", ulong.MinValue, "", 0, (double)ReplaceCash, 0, 0, NameBaseDiff, 0, IsOperatorVisiable == Visibility.Visible ? OperatorInfo.Operator_name : "", CommandEndDate.ToShortDateString() + " " + CommandEndDate.ToShortTimeString());
                ShowDialog<FutuSpotCommandConfirmDlgView>(viewmodel);
                #region >>是否清除合约代码
                if (viewmodel.HaveConfirm)
                {
                    if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
                    {
                        SelectedContractCode = null;
                    }
                    if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_price", false))
                    {
                        FuturesPrice = 0;
                    }
                    if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
                    {
                        FuturesNum = 0;
                    }
                }
                #endregion
                #endregion
            }
            else
            {
                int BatchNo = 0;
                if (item != null)
                {
                    BatchNo = item.GetMaxCommandBatchNo();
                    if (BatchNo == 0)
                    {
                        Alert("获取指令批号失败");
                        return;
                    }
                }
                TotalCount = 1;
                SucessCount = 0;
                FailCount = 0;
                ErrorMsg = "";
                // isFutu true blanks the basket fields of the saved record.
                DoSaveBasketHedg(BatchNo, true);
                DoFutuCommand(BatchNo);
                #region >>是否清除合约代码
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
                {
                    SelectedContractCode = null;
                }
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_price", false))
                {
                    FuturesPrice = 0;
                }
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
                {
                    FuturesNum = 0;
                }


                #endregion
            }
        }

        /// <summary>
        /// Builds and sends one futures command: open or close side from IsSelectBuy, short in open
        /// mode and long in close mode, FuturesNum lots at FuturesPrice under the batch number,
        /// executor 0 when the picker is hidden, and the end date and time as in the confirmation
        /// rows. The request is logged before sending.
        /// </summary>
        private void DoFutuCommand(int BatchNo)
        {
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdfutuL_3_1DTO dto = new ReqFunctdfutuL_3_1DTO(item.CommonDTO);
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.function_code);
            //CONST.OperwayType.FLOW_DOWN
            dto.comm_oper_way = ((int)PositionOperwayType.FlowDown).ToString("00");
            dto.co_no = dto.CommonDTO.opor_co_no;
            dto.pd_no = SelectedFuturesAccount.Product_No;
            dto.hedge_type = SelectedHedgeTypeFlag.PriceTypeNo;
            dto.exch_group_no = SelectedFuturesAccount.Exch_group_No;
            dto.asset_acco_no = SelectedFuturesAccount.AssetAccoNo;
            dto.exch_no = SelectedContractCode.Exchange_no;
            dto.contrc_code = SelectedContractCode.Contract_code;
            dto.contrc_name = SelectedContractCode.Contract_name;
            dto.contrc_dir = IsSelectBuy ? (int)PositionOpenClose.Open : (int)PositionOpenClose.Close;
            dto.comm_dir = IsOpenPosition ? (int)PositionDirection.Short : (int)PositionDirection.Long;
            dto.comm_qty = FuturesNum;
            dto.comm_limit_price = (double)FuturesPrice;
            dto.comm_batch_no = BatchNo;
            dto.comm_executor = IsOperatorVisiable == Visibility.Visible ? OperatorInfo.OperatorNo : 0;
            string endDateStr = CommandEndDate.ToString("yyyyMMdd");
            string endTimeStr = CommandEndDate.ToString("HHmmss");
            dto.comm_end_date = ConfigDataCenter.IsPBSystem ? item.InitDate : int.Parse(endDateStr);
            dto.comm_end_time = int.Parse(endTimeStr);

            LogHelper.Logger.Info("期现对冲期货指令记录，指令批号：" + dto.comm_batch_no
              + "，合约代码：" + dto.contrc_code
              + "交易市场：" + dto.exch_no + "，指令方向：" + dto.comm_dir + "开平方向" + dto.contrc_dir
              + "，指令价格：" + dto.comm_limit_price
              + "，指令数量：" + dto.comm_qty + "，资产账户：" + dto.asset_acco_no + "，交易组：" + dto.exch_group_no
              + "，套保标志：" + dto.hedge_type);

            string errorMsg;
            // A send that fails at once counts as a failure here because no callback will come for
            // it.
            if (!item.TradeLogic.AsyncSend(dto, out errorMsg, req_OnFutuOrderReceviedCallBack))
            {
                FailCount++;
                ErrorMsg += "期货指令下达失败" + errorMsg + Environment.NewLine;
                LogHelper.Logger.Info("期现对冲期货指令下达失败" + errorMsg);
            };

        }
        /// <summary>
        /// Counts the futures reply; when every expected reply is in and one failed, the collected
        /// ErrorMsg is shown on the UI thread. Successful batches show nothing.
        /// </summary>
        private void req_OnFutuOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnFutuOrderReceviedCallBack;
            if (req.IsSuccess)
            {
                SucessCount++;

            }
            else
            {
                FailCount++;
                ErrorMsg += "期货指令下达失败" + req.ErrorInfo + Environment.NewLine;
                LogHelper.Logger.Info("期现对冲期货指令下达失败" + req.ErrorInfo);
            }
            if (FailCount > 0 && TotalCount == SucessCount + FailCount)
            {
                Dispatcher.BeginInvoke(() => { Alert(ErrorMsg); });
            }
        }
        #endregion

        #region >>现货指令
        private ICommand _OKSpotCommand;

        public ICommand OKSpotCommand
        {
            get
            {
                if (_OKSpotCommand == null)
                {
                    _OKSpotCommand = new DelegateCommand(DoOKSpot);
                }
                return _OKSpotCommand;
            }
        }
        /// <summary>
        /// Sends only the basket lines. Checks are the combination, spot account, basket, one
        /// usable line and the executor. The confirmation dialog gets no futures row and zero
        /// spreads; a direct send clears the three differences, expects one reply per selected
        /// sendable line and saves the record with isSpot true.
        /// </summary>
        private void DoOKSpot()
        {
            #region >>检查
            if (SelectedHedgingCombination == null)
            {
                Alert("请选择对冲组合");
                return;
            }

            if (SelectedSpotAccount == null)
            {
                Alert("请选择现货账户");
                return;
            }
            if (SpotBasket == null)
            {
                Alert("请选择现货篮子");
                return;
            }

            if (SelectedSpotBasket.ChooseSpotBaskets.FirstOrDefault(o => o.IsSelected && o.OrderPrice > 0 && ((o.Direction == (int)PositionDirection.Long && (long)o.OrderNumber / (o.UnitQty == 0 ? 100 : o.UnitQty) > 0) || (o.Direction == (int)PositionDirection.Short && ((long)o.OrderNumber / (o.UnitQty == 0 ? 100 : o.UnitQty) > 0 || (o.OrderNumber > 0 && o.OrderNumber % (o.UnitQty == 0 ? 100 : o.UnitQty) == o.MaxNumber % (o.UnitQty == 0 ? 100 : o.UnitQty)))))) == null)
            {
                Alert("所选现货数量与价格不能全部为零");
                return;
            }
            if (IsOperatorVisiable == Visibility.Visible && OperatorInfo == null)
            {
                Alert("请选择交易员");
                return;
            }
            #endregion
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                #region >>指令确认
                int i = 0;
                List<FutuSpotCommandConfirmModel> SpotCComfirmItem = new List<FutuSpotCommandConfirmModel>();
                foreach (var item2 in SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.OrderNumber > 0 && o.OrderPrice > 0))
                {
                    item2.IsPopup = true;
                    if (item2.IsSelected)
                    {
                        double commQty = item2.OrderNumber;
                        int UnitQty = item2.UnitQty == 0 ? 100 : item2.UnitQty;
                        if (commQty % UnitQty > 0)
                        {
                            if (item2.Direction == (int)PositionDirection.Long)
                            {
                                commQty = ((long)commQty / UnitQty) * UnitQty;
                            }
                            else
                            {
                                if ((commQty % UnitQty) != (item2.MaxNumber % UnitQty))
                                {
                                    commQty = ((long)commQty / UnitQty) * UnitQty;
                                }
                            }
                        }
                        if (commQty != 0)
                        {
                            SpotCComfirmItem.Add(new FutuSpotCommandConfirmModel
                            {
                                Product_No = SelectedSpotAccount.Product_No,
                                AssetAccoNo = SelectedSpotAccount.AssetAccoNo,
                                Exch_group_No = SelectedSpotAccount.Exch_group_No,
                                StockCode = item2.StockCode,
                                StockName = item2.StockName,
                                Exchange_no = item2.ExchangeNo,
                                Command_dir = IsOpenPosition ? (int)PositionDirection.Long : (int)PositionDirection.Short,
                                Command_qty = commQty,
                                Limit_price = item2.OrderPrice,
                                OperatorNo = IsOperatorVisiable == Visibility.Visible ? OperatorInfo.OperatorNo : 0,
                                CommandDate = ConfigDataCenter.IsPBSystem ? item.InitDate : int.Parse(CommandEndDate.ToString("yyyyMMdd")),
                                CommandTime = int.Parse(CommandEndDate.ToString("HHmmss")),
                                SendId = i++.ToString(),
                                OrderMsg = "待确认指令"
                            });
                        }
                    }
                }

                FutuSpotCommandConfirmDlgViewModel viewmodel = new FutuSpotCommandConfirmDlgViewModel(null, SpotCComfirmItem,
                    "", "", "", SelectedSpotAccount.Product_Name, SelectedSpotAccount.AssetAccoName, SelectedSpotAccount.ExchGroupName,
                    SpotBasket.BasketId, SpotBasket.BasketName, SpotNum, (double)ReplaceCash, 0, 0, 0, 0, IsOperatorVisiable == Visibility.Visible ? OperatorInfo.Operator_name : "", CommandEndDate.ToShortDateString() + " " + CommandEndDate.ToShortTimeString());

                ShowDialog<FutuSpotCommandConfirmDlgView>(viewmodel);
                #region >>是否清除合约代码
                foreach (var item3 in SelectedSpotBasket.ChooseSpotBaskets)
                {
                    if (viewmodel.HaveConfirm)
                    {
                        item3.AutoPrice = true;
                    }
                    item3.IsPopup = false;
                }
                if (viewmodel.HaveConfirm && ConfigCenter.Instance.GetConfigBool(configtype, "clean_spot_qty", true))
                {
                    SpotNum = 0;
                }
                #endregion
                #endregion
            }
            else
            {
                int BatchNo = 0;
                if (item != null)
                {
                    BatchNo = item.GetMaxCommandBatchNo();
                    if (BatchNo == 0)
                    {
                        Alert("获取指令批号失败");
                        return;
                    }
                }
                BasketBaseDiff = 0;
                NameBaseDiff = 0;
                TrackBaseDiff = 0;
                TotalCount = SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.OrderNumber > 0 && o.OrderPrice > 0 && o.IsSelected).Count();
                SucessCount = 0;
                FailCount = 0;
                ErrorMsg = "";

                DoSaveBasketHedg(BatchNo, false, true);
                DoSpotCommand(BatchNo);


                foreach (var item2 in SelectedSpotBasket.ChooseSpotBaskets)
                {
                    item2.AutoPrice = true;
                }

                #region >>是否清除合约代码
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_spot_qty", true))
                {
                    SpotNum = 0;
                }
                #endregion

            }
        }

        /// <summary>
        /// Sends one spot command per selected line with positive size and price, with the same lot
        /// rounding as the confirmation rows (a sell line keeps an odd remainder equal to
        /// MaxNumber's), the line's own direction, its OrderPrice, the batch number and the end
        /// date and time. Unlike the dialog path, a line rounded to 0 is still sent.
        /// </summary>
        private void DoSpotCommand(int BatchNo)
        {
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            foreach (var item2 in SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.OrderNumber > 0 && o.OrderPrice > 0 && o.IsSelected))
            {
                double commQty = item2.OrderNumber;
                int UnitQty = item2.UnitQty == 0 ? 100 : item2.UnitQty;
                if (commQty % UnitQty > 0)
                {
                    if (item2.Direction == (int)PositionDirection.Long)
                    {
                        commQty = ((long)commQty / UnitQty) * UnitQty;
                    }
                    else
                    {
                        if ((commQty % UnitQty) != (item2.MaxNumber % UnitQty))
                        {
                            commQty = ((long)commQty / UnitQty) * UnitQty;
                        }
                    }
                }
                ReqFunctdsecuL_3_1DTO dto = new ReqFunctdsecuL_3_1DTO(item.CommonDTO);
                dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.function_code);
                dto.comm_oper_way = ((int)PositionOperwayType.FlowDown).ToString("00");
                dto.co_no = dto.CommonDTO.opor_co_no;
                dto.pd_no = SelectedSpotAccount.Product_No;
                dto.exch_group_no = SelectedSpotAccount.Exch_group_No;
                dto.asset_acco_no = SelectedSpotAccount.AssetAccoNo;
                dto.exch_no = item2.ExchangeNo;
                dto.stock_code = item2.StockCode;
                dto.comm_dir = item2.Direction;
                dto.comm_qty = commQty;
                dto.comm_limit_price = item2.OrderPrice;
                dto.comm_batch_no = BatchNo;
                dto.comm_executor = IsOperatorVisiable == Visibility.Visible ? OperatorInfo.OperatorNo : 0;
                string endDateStr = CommandEndDate.ToString("yyyyMMdd");
                string endTimeStr = CommandEndDate.ToString("HHmmss");
                dto.comm_end_date = ConfigDataCenter.IsPBSystem ? item.InitDate : int.Parse(endDateStr);
                dto.comm_end_time = int.Parse(endTimeStr);

                LogHelper.Logger.Info("期现对冲现货指令记录，指令批号：" + dto.comm_batch_no
               + "，证券代码：" + dto.stock_code
               + "交易市场：" + dto.exch_no + "，指令方向：" + dto.comm_dir
               + "，指令价格：" + dto.comm_limit_price
               + "，指令数量：" + dto.comm_qty + "，资产账户：" + dto.asset_acco_no + "，交易组：" + dto.exch_group_no);

                string errorMsg;
                if (!item.TradeLogic.AsyncSend(dto, out errorMsg, req_OnSpotOrderReceviedCallBack))
                {
                    FailCount++;
                    ErrorMsg += "现货指令下达失败" + errorMsg + Environment.NewLine;
                    LogHelper.Logger.Info("期现对冲现货指令下达失败" + errorMsg);
                };
            }
            // After the loop the totals are checked again, because sends that failed at once get
            // no callback and might otherwise never reach TotalCount.
            if (FailCount > 0 && TotalCount == SucessCount + FailCount)
            {
                Dispatcher.BeginInvoke(() => { Alert(ErrorMsg); });
            }
        }
        /// <summary>
        /// Counts a spot reply and shows the collected errors once all expected replies are in and
        /// one failed.
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
            if (req.IsSuccess)
            {
                SucessCount++;

            }
            else
            {
                FailCount++;
                ErrorMsg += "现货指令下达失败" + req.ErrorInfo + Environment.NewLine;
                LogHelper.Logger.Info("期现对冲现货指令下达失败" + req.ErrorInfo);
            }
            if (FailCount > 0 && TotalCount == SucessCount + FailCount)
            {
                Dispatcher.BeginInvoke(() => { Alert(ErrorMsg); });
            }
        }
        #endregion

        #region >>获得报价回报
        /// <summary>
        /// Quote push. For the chosen contract it stores FutuLastPrice and, when autoPrice is
        /// armed, sets the default price once. The setting sell_price_type in open mode or
        /// buy_price_type otherwise chooses: empty keeps the last price whichever way the book test
        /// goes; "1" takes bid1 and "2" ask1 when above 1e-06. Deviation, tick rounding and the
        /// limit clamp follow as in the mode setters. Other pushes recalculate the account totals
        /// and update the reference prices.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (SelectedContractCode != null && obj != null && obj.Code == SelectedContractCode.Contract_code && obj.ExchangeNo == SelectedContractCode.Exchange_no)
            {
                FutuLastPrice = obj.futuData.LastPrice;
                //自动报价
                if (autoPrice)
                {
                    double futuPrice = obj.futuData.LastPrice;
                    string configStr = ConfigCenter.Instance.GetConfigStr(configtype, IsOpenPosition ? "sell_price_type" : "buy_price_type");
                    if (string.IsNullOrWhiteSpace(configStr))
                        futuPrice = IsOpenPosition ? (obj.futuData.BidPrice1 < 0.00001 ? obj.futuData.LastPrice : futuPrice) : (obj.futuData.AskPrice1 < 0.00001 ? obj.futuData.LastPrice : futuPrice);
                    else if (configStr == "1" && obj.futuData.BidPrice1 > 1e-06)
                        futuPrice = obj.futuData.BidPrice1;
                    else if (configStr == "2" && obj.futuData.AskPrice1 > 1e-06)
                        futuPrice = obj.futuData.AskPrice1;
                    futuPrice = futuPrice * (100 + FutuPriceDeviation) / 100;
                    futuPrice = Math.Round(futuPrice / SelectedContractCode.Step_price, 0) * SelectedContractCode.Step_price;
                    //有偏离值按最小价位次序截取
                    if (futuPrice > obj.futuData.UpperLimitPrice) //涨停按涨停价
                        futuPrice = obj.futuData.UpperLimitPrice;
                    if (futuPrice < obj.futuData.LowerLimitPrice) //跌停按跌停价
                        futuPrice = obj.futuData.LowerLimitPrice;
                    FuturesPrice = futuPrice;
                    // Disarmed after one use, so later pushes leave a price the user has typed
                    // alone.
                    autoPrice = false;
                }
            }
            else
            {
                if (SelectedFuturesAccount != null)
                {
                    SelectedFuturesAccount.CalcFutuAmt();
                }
                // Only pushes from the SHMarket exchange update the slots. Example: NewPrice
                // 3850120 with PriceUnit 1000 gives 3850.12; a PriceUnit of 0 divides by 1000.
                if (obj.Code == "000300" && obj.ExchangeNo == (int)ExchangeNoType.SHMarket)//更新是作为计算基差的依据
                    prices[0] = ((double)(obj.stockData.NewPrice) / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit));
                if (obj.Code == "000016" && obj.ExchangeNo == (int)ExchangeNoType.SHMarket)//更新是作为计算基差的依据
                    prices[1] = ((double)(obj.stockData.NewPrice) / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit));
                if (obj.Code == "000905" && obj.ExchangeNo == (int)ExchangeNoType.SHMarket)//更新是作为计算基差的依据
                    prices[2] = ((double)(obj.stockData.NewPrice) / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit));
            }
        }
        #endregion


    }
}
