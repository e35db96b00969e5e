/*
 * Drives a WPF order panel that pairs one futures order with a basket of spot stock orders for a
 * chosen hedging combination, and can also send either leg alone. Mode flags (IsOpenPosition or
 * IsEveningUp, then IsSelectBuy or IsSelectSell) and the selected contract, accounts and basket
 * feed each other through property setters. Those setters reprice the contract from the latest
 * quote, reload closable volume and the margin ratio, and rebuild the spot rows. Account,
 * position, profit and quotation events keep funds, closable lots and per-stock sell limits
 * current, and UnInit must undo every subscription the constructor makes. The order commands
 * validate the form and compute base differences, then either open a confirmation dialog or send
 * asynchronous requests counted in shared fields, so the hedging record is saved and errors shown
 * once every request has answered.
 */
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Utilities;
using WELVAVEX.Client.MessageManager;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using Telerik.Windows.Controls;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using WELVAVEX.Client.Commom.Enums;
using Telerik.Windows.Data;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// Implements IQuotaCallBack through OnQuotationRecevied, which receives quotes for the
    /// contract subscribed in the SelectedContractCode setter and for the three fixed SH codes
    /// subscribed in the constructor. Settings live in two places: ConfigCenter values read on
    /// demand under configtype, and the setup template st, which is loaded in the constructor and
    /// saved by SaveSetConfig.
    /// </summary>
    public class FutuSpotHedgingOrderViewModel : LDWindowViewModel, IQuotaCallBack
    {
        #region 属性
        /// <summary>
        /// Border style for the panel. The two direction setters swap it between
        /// LDStyle.BuyBorderStock and LDStyle.SellBorderStock.
        /// </summary>
        private Style backgroundBrush;
        public Style BackgroundBrush
        {
            get
            {
                return this.backgroundBrush;
            }
            set
            {
                this.SetProperty(ref this.backgroundBrush, value, "BackgroundBrush");
            }
        }

        /// <summary>
        /// Open mode. The futures order goes out with order_dir 2 and every spot row is a buy
        /// (direction 1). This flag and isEveningUp are kept mutually exclusive by their setters,
        /// and SaveSetConfig stores this one as Dir 1.
        /// </summary>
        private bool isOpenPosition;
        public bool IsOpenPosition
        {
            get
            {
                return this.isOpenPosition;
            }
            set
            {
                // Assigning the value it already holds does nothing, so the restyling, repricing
                // and row reset below run only on a real switch.
                if (this.isOpenPosition != value)
                {
                    this.SetProperty(ref this.isOpenPosition, value, "IsOpenPosition");
                    if (value)
                    {
                        // Clearing the other mode only stores false there, because that setter
                        // acts only on true. After that, this branch restyles the panel for the
                        // sell-futures side.
                        IsEveningUp = false;
                        BackgroundBrush = LDStyle.BuyBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                        BtnBuyText = "卖出开仓";
                        BtnSellText = "卖出平仓";
                        FutuDirBtnTag = "sell";
                        // Selects the open choice for the futures leg. The IsSelectBuy setter then
                        // shows the account's available margin and requests the margin ratio.
                        IsSelectBuy = true;
                        if (SelectedContractCode != null)
                        {
                            // The margin ratio is requested again because the request's order_dir
                            // is derived from IsOpenPosition, which has just changed.
                            GetMarginLevel();
                            // The starting price comes from the last cached quote. When no quote
                            // is cached yet, autoPrice is set instead, so the next quote for this
                            // contract fills the price.
                            QuotationData md = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
                            if (md != null)
                            {
                                double initPrice = md.futuData.LastPrice;
                                // sell_price_type picks the book side. Empty or "1" takes bid 1,
                                // "2" takes ask 1, and any other value keeps the last price. A
                                // side at or below 0.00001 counts as missing, and the last price
                                // is kept.
                                string priceType = ConfigCenter.Instance.GetConfigStr(configtype, "sell_price_type");
                                if (string.IsNullOrWhiteSpace(priceType))
                                {
                                    if (md.futuData.BidPrice1 > 0.00001)
                                    {
                                        initPrice = md.futuData.BidPrice1;
                                    }
                                }
                                else if (priceType == "1")
                                {
                                    if (md.futuData.BidPrice1 > 0.00001)
                                    {
                                        initPrice = md.futuData.BidPrice1;
                                    }
                                }
                                else if (priceType == "2")
                                {
                                    if (md.futuData.AskPrice1 > 0.00001)
                                    {
                                        initPrice = md.futuData.AskPrice1;
                                    }
                                }

                                // Example: bid 4000.0 with deviation 0.5 gives 4000 × 100.5 / 100
                                // = 4020. With step 0.2, Math.Round(4020 / 0.2) = 20100, and 20100
                                // × 0.2 is 4020 again. Math.Round defaults to banker's rounding,
                                // so a value exactly half a step off goes to the even step count.
                                // The result is then clamped into the limit band.
                                initPrice = initPrice * (100 + FutuPriceDeviation) / 100;
                                initPrice = Math.Round(initPrice / SelectedContractCode.Step_price, 0) * SelectedContractCode.Step_price;

                                if (initPrice > md.futuData.UpperLimitPrice)
                                {
                                    initPrice = md.futuData.UpperLimitPrice;
                                }

                                if (initPrice < md.futuData.LowerLimitPrice)
                                {
                                    initPrice = md.futuData.LowerLimitPrice;
                                }

                                // Assigning FuturesPrice rounds the value to FutuPriceDecimal and
                                // recomputes MarginDeposit.
                                FuturesPrice = initPrice;
                            }
                            else
                            {
                                autoPrice = true;
                            }
                        }

                        // Every existing spot row becomes a buy with no sell limit. MaxNumber caps
                        // only rows whose direction is 2.
                        foreach (var item in this.SelectedSpotBasket.ChooseSpotBaskets)
                        {
                            item.Direction = 1;
                            item.MaxNumber = double.MaxValue;
                        }
                        // Only this mode shows the element bound to IsSpotOpen; it is collapsed
                        // whenever open mode is left.
                        IsSpotOpen = Visibility.Visible;
                    }
                    else 
                    {
                        IsSpotOpen = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Close mode. The futures order goes out with order_dir 1 and the spot rows become sells
        /// (direction 2). Each sell is limited to the stock quantity available in the selected spot
        /// account. SaveSetConfig stores this mode as Dir 2.
        /// </summary>
        private bool isEveningUp;
        public bool IsEveningUp
        {
            get
            {
                return this.isEveningUp;
            }
            set
            {
                if (this.isEveningUp != value)
                {
                    this.SetProperty(ref this.isEveningUp, value, "IsEveningUp");
                    if (value)
                    {
                        IsOpenPosition = false;
                        BackgroundBrush = LDStyle.SellBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                        BtnBuyText = "买入开仓";
                        BtnSellText = "买入平仓";
                        FutuDirBtnTag = "buy";
                        // The close choice is tried first. It is kept only if a closable position
                        // exists; otherwise the panel switches to the open choice.
                        IsSelectSell = true;
                        if (SelectedFuturesAccount != null && SelectedContractCode != null)
                        {
                            // IsOpenPosition was cleared just above, so the long/short argument
                            // here is always 2. A missing hedge flag is sent as 1, which is the
                            // first entry of HedgeTypeFlagList.
                            PositionInfoModel pos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo,
                                                  SelectedFuturesAccount.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? 1 : 2, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);

                            if (pos == null)
                            {
                                IsSelectBuy = true;
                            }
                            else
                            {
                                PositionInfo post = new PositionInfo(pos);
                                // A closable volume at or below 0.00001 counts as none, and the
                                // panel falls back to opening.
                                if (post.CanCloseVolume <= 0.00001 || post.CanCloseVolume == 0)
                                {
                                    IsSelectBuy = true;
                                }
                                else
                                {
                                    IsSelectSell = true;
                                }
                            }
                        }

                        if (SelectedContractCode != null)
                        {
                            GetMarginLevel();
                            QuotationData md = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
                            if (md != null)
                            {
                                double initPrice = md.futuData.LastPrice;
                                // buy_price_type differs from the open-mode rule only when it is
                                // empty: then it takes ask 1 instead of bid 1. "1" and "2" still
                                // mean bid 1 and ask 1.
                                string priceType = ConfigCenter.Instance.GetConfigStr(configtype, "buy_price_type");
                                if (string.IsNullOrWhiteSpace(priceType))
                                {
                                    if (md.futuData.AskPrice1 > 0.00001)
                                    {
                                        initPrice = md.futuData.AskPrice1;
                                    }
                                }
                                else if (priceType == "1")
                                {
                                    if (md.futuData.BidPrice1 > 0.00001)
                                    {
                                        initPrice = md.futuData.BidPrice1;
                                    }
                                }
                                else if (priceType == "2")
                                {
                                    if (md.futuData.AskPrice1 > 0.00001)
                                    {
                                        initPrice = md.futuData.AskPrice1;
                                    }
                                }

                                initPrice = initPrice * (100 + FutuPriceDeviation) / 100;
                                initPrice = Math.Round(initPrice / SelectedContractCode.Step_price, 0) * SelectedContractCode.Step_price;

                                if (initPrice > md.futuData.UpperLimitPrice)
                                {
                                    initPrice = md.futuData.UpperLimitPrice;
                                }

                                if (initPrice < md.futuData.LowerLimitPrice)
                                {
                                    initPrice = md.futuData.LowerLimitPrice;
                                }

                                FuturesPrice = initPrice;
                            }
                            else
                            {
                                autoPrice = true;
                            }
                        }

                        // Each row becomes a sell capped at the Order_available_qty of the
                        // matching stock position. The cap is 0 when there is no such position or
                        // no spot account is selected.
                        foreach (var item in this.SelectedSpotBasket.ChooseSpotBaskets)
                        {
                            item.Direction = 2;
                            item.MaxNumber = GetStockPositionInfo(item.StockCodeNo) == null ? 0 : GetStockPositionInfo(item.StockCodeNo).Order_available_qty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the cached stock position for one stock code number in the selected spot
        /// account, matching on exchange group and asset account. Returns null when no spot account
        /// is selected or nothing matches. Callers read Order_available_qty from the result as a
        /// sell limit.
        /// </summary>
        private StockPositionInfoModel GetStockPositionInfo(int StockCodeNo)
        {
            if (SelectedSpotAccount == null)
            {
                return null;
            }

            return TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(p => p.StockCodeNo == StockCodeNo && p.Exch_group_No == SelectedSpotAccount.Exch_group_No && p.AssetAccoNo == SelectedSpotAccount.AssetAccoNo);
        }

        /// <summary>
        /// Replaced as a whole by req_OnHedgingCombinationReceviedCallBack each time the
        /// combination query answers.
        /// </summary>
        private ObservableCollection<HedgingCombinationModel> _HedgingCombinationList = new ObservableCollection<HedgingCombinationModel>();
        public ObservableCollection<HedgingCombinationModel> HedgingCombinationList
        {
            get
            {
                return _HedgingCombinationList;
            }
            set
            {
                this.SetProperty(ref this._HedgingCombinationList, value, "HedgingCombinationList");
            }
        }

        /// <summary>
        /// A combination names a futures account and a spot account by account, exchange group and
        /// product number. Selecting one resolves both accounts from the loaded lists and refreshes
        /// the figures shown for each. Assigning null only stores null.
        /// </summary>
        private HedgingCombinationModel _SelectedHedgingCombination;
        public HedgingCombinationModel SelectedHedgingCombination
        {
            get
            {
                return _SelectedHedgingCombination;
            }
            set
            {
                this.SetProperty(ref this._SelectedHedgingCombination, value, "SelectedHedgingCombination");

                if (value != null)
                {
                    // A combination whose account is not in FuturesAccountList leaves the
                    // selection null. Assigning SelectedFuturesAccount publishes the account
                    // change and requests the margin ratio.
                    SelectedFuturesAccount = FuturesAccountList.FirstOrDefault(o => o.AssetAccoNo == value.FutuAccount && o.Exch_group_No == value.FutuExchangeGroup && o.Product_No == value.FutuProduct);

                    // CalcFutuAmt runs on the resolved account before its Available value is read
                    // below.
                    SelectedFuturesAccount?.CalcFutuAmt();

                    // With the open choice, FreeMargin is the account's available funds. With the
                    // close choice, it is the closable volume of the matching position, or 0 when
                    // there is no account, contract or position.
                    if (IsSelectBuy)
                    {
                        FreeMargin = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.Available;
                    }
                    else
                    {
                        FreeMargin = 0;
                        if (SelectedFuturesAccount != null && SelectedContractCode != null)
                        {
                            PositionInfoModel pos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo,
                                                 SelectedFuturesAccount.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? 1 : 2, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);
                            FreeMargin = pos == null ? 0 : new PositionInfo(pos).CanCloseVolume;
                        }
                    }

                    // AvailableAmount follows the spot account picked here. It is 0 when the
                    // combination's spot account is not in SpotAccountList.
                    SelectedSpotAccount = SpotAccountList.FirstOrDefault(o => o.AssetAccoNo == value.SpotAccount && o.Exch_group_No == value.SpotExchangeGroup && o.Product_No == value.SpotProduct);

                    AvailableAmount = SelectedSpotAccount == null ? 0 : SelectedSpotAccount.Available;

                    // Sell limits depend on the spot account, so every row's MaxNumber is
                    // recomputed after it changes. In open mode it is unlimited; otherwise it is
                    // the position's Order_available_qty, or 0.
                    foreach (var item in this.SelectedSpotBasket.ChooseSpotBaskets)
                    {
                        item.MaxNumber = IsOpenPosition ? double.MaxValue : GetStockPositionInfo(item.StockCodeNo) == null ? 0 : GetStockPositionInfo(item.StockCodeNo).Order_available_qty;
                    }
                }
            }
        }

        /// <summary>
        /// Filled once in the constructor by GetAccountList, with only the accounts whose product
        /// passes the order-account filter.
        /// </summary>
        private ObservableCollection<AccountModel> _FuturesAccountList = new ObservableCollection<AccountModel>();
        public ObservableCollection<AccountModel> FuturesAccountList
        {
            get
            {
                return _FuturesAccountList;
            }
            set
            {
                if (_FuturesAccountList != value)
                {
                    this.SetProperty(ref this._FuturesAccountList, value, "FuturesAccountList");
                }
            }
        }

        /// <summary>
        /// The futures and the spot account picked here, for the position manager screen (an
        /// account not picked yet is not linked: its side shows every position).
        /// </summary>
        private void PublishChangedAccount()
        {
            // Called from both account setters. An unselected side is sent as 0 for all three ids,
            // with its not-linked flag set to true.
            EventAggregator.GetEvent<PubSubEvent<ChangedOrderAccountEventArg>>().Publish(new ChangedOrderAccountEventArg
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

        /// <summary>
        /// Changes only through this setter. It publishes the account pair, requests a new margin
        /// ratio, and in close mode can switch the panel back to the open choice.
        /// </summary>
        private AccountModel _SelectedFuturesAccount;
        public AccountModel SelectedFuturesAccount
        {
            get
            {
                return _SelectedFuturesAccount;
            }
            set
            {
                if (_SelectedFuturesAccount != value)
                {
                    this.SetProperty(ref this._SelectedFuturesAccount, value, "SelectedFuturesAccount");
                    PublishChangedAccount();
                    GetMarginLevel();
                    // In close mode, a newly chosen account may hold nothing closable for the
                    // contract, in which case IsSelectBuy takes over. When a closable position
                    // exists, the close choice stays.
                    if (IsSelectSell)
                    {
                        if (SelectedFuturesAccount != null && SelectedContractCode != null)
                        {
                            PositionInfoModel pos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo,
                                               SelectedFuturesAccount.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? 1 : 2, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);

                            if (pos == null)
                            {
                                IsSelectBuy = true;
                            }
                            else
                            {
                                PositionInfo post = new PositionInfo(pos);
                                if (post.CanCloseVolume <= 0.00001 || post.CanCloseVolume == 0)
                                {
                                    IsSelectBuy = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filled by GetHedgeTypeFlagList with numbers 1 to 3. These numbers are sent as hedge_type
        /// and used as the hedge flag in every position lookup.
        /// </summary>
        private ObservableCollection<ContractPriceType> _HedgeTypeFlagList = new ObservableCollection<ContractPriceType>();
        public ObservableCollection<ContractPriceType> HedgeTypeFlagList
        {
            get
            {
                return _HedgeTypeFlagList;
            }
            set
            {
                if (_HedgeTypeFlagList != value)
                {
                    this.SetProperty(ref this._HedgeTypeFlagList, value, "HedgeTypeFlagList");
                }
            }
        }

        /// <summary>
        /// The hedge flag is part of the position key. In close mode the closable volume is
        /// therefore reloaded. The margin ratio is requested again in either mode because
        /// hedge_type is part of that request.
        /// </summary>
        private ContractPriceType _SelectedHedgeTypeFlag;
        public ContractPriceType SelectedHedgeTypeFlag
        {
            get
            {
                return _SelectedHedgeTypeFlag;
            }
            set
            {
                if (_SelectedHedgeTypeFlag != value)
                {
                    this.SetProperty(ref this._SelectedHedgeTypeFlag, value, "SelectedHedgeTypeFlag");

                    if (IsSelectSell)
                    {
                        if (SelectedFuturesAccount != null && SelectedContractCode != null)
                        {
                            PositionInfoModel pos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo,
                                                 SelectedFuturesAccount.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? 1 : 2, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);
                            FreeMargin = pos == null ? 0 : new PositionInfo(pos).CanCloseVolume;
                        }
                    }
                    GetMarginLevel();
                }
            }
        }

        private string _FutuAccountName;
        public string FutuAccountName
        {
            get
            {
                return _FutuAccountName;
            }
            set
            {
                if (_FutuAccountName != value)
                {
                    this.SetProperty(ref this._FutuAccountName, value, "FutuAccountName");
                }
            }
        }

        /// <summary>
        /// Label for FreeMargin. IsSelectBuy sets it to the available-margin text and IsSelectSell
        /// to the closable-quantity text.
        /// </summary>
        private string _AvailText;
        public string AvailText
        {
            get
            {
                return _AvailText;
            }
            set
            {
                if (_AvailText != value)
                {
                    this.SetProperty(ref this._AvailText, value, "AvailText");
                }
            }
        }

        /// <summary>
        /// Holds either money or a lot count, depending on the futures choice. With the open choice
        /// it is funds in 元 with 2 decimals. With the close choice it is lots in 手 with 0 decimals.
        /// DoOKDouble and DoOKFutu compare it with FuturesNum only in the close case.
        /// </summary>
        private double _FreeMargin;
        public double FreeMargin
        {
            get
            {
                return _FreeMargin;
            }
            set
            {
                if (_FreeMargin != value)
                {
                    this.SetProperty(ref this._FreeMargin, value, "FreeMargin");
                }
            }
        }

        /// <summary>
        /// Unit text next to FreeMargin: 元 with the open choice and 手 with the close choice.
        /// </summary>
        private string _FreeMarginUnit;
        public string FreeMarginUnit
        {
            get
            {
                return _FreeMarginUnit;
            }
            set
            {
                if (_FreeMarginUnit != value)
                {
                    this.SetProperty(ref this._FreeMarginUnit, value, "FreeMarginUnit");
                }
            }
        }

        /// <summary>
        /// Decimal places used to show FreeMargin: 2 with the open choice and 0 with the close
        /// choice, as the IsSelect setters assign.
        /// </summary>
        private int _FreeMarginNDD;
        public int FreeMarginNDD
        {
            get
            {
                return _FreeMarginNDD;
            }
            set
            {
                if (_FreeMarginNDD != value)
                {
                    this.SetProperty(ref this._FreeMarginNDD, value, "FreeMarginNDD");
                }
            }
        }

        /// <summary>
        /// Visible while IsSelectBuy is true and collapsed when it is cleared, so the element bound
        /// to it appears only with the open choice.
        /// </summary>
        private Visibility _IsFutuOpen = Visibility.Visible;
        public Visibility IsFutuOpen
        {
            get
            {
                return _IsFutuOpen;
            }
            set
            {
                this.SetProperty(ref this._IsFutuOpen, value, "IsFutuOpen"); 
            }
        }

        /// <summary>
        /// Starts visible. The IsOpenPosition setter shows it in open mode and collapses it when
        /// that mode is left.
        /// </summary>
        private Visibility _IsSpotOpen = Visibility.Visible;
        public Visibility IsSpotOpen
        {
            get
            {
                return _IsSpotOpen;
            }
            set
            {
                this.SetProperty(ref this._IsSpotOpen, value, "IsSpotOpen");
            }
        }

        /// <summary>
        /// Filled once in the constructor by GetAccountList, from the stock account data center,
        /// using the same product filter as the futures list.
        /// </summary>
        private ObservableCollection<AccountModel> _SpotAccountList = new ObservableCollection<AccountModel>();
        public ObservableCollection<AccountModel> SpotAccountList
        {
            get
            {
                return _SpotAccountList;
            }
            set
            {
                if (_SpotAccountList != value)
                {
                    this.SetProperty(ref this._SpotAccountList, value, "SpotAccountList");
                }
            }
        }

        /// <summary>
        /// This setter only publishes the change. AvailableAmount and the row sell limits are
        /// refreshed by the SelectedHedgingCombination setter, which is where the account is
        /// normally assigned.
        /// </summary>
        private AccountModel _SelectedSpotAccount;
        public AccountModel SelectedSpotAccount
        {
            get
            {
                return _SelectedSpotAccount;
            }
            set
            {
                if (_SelectedSpotAccount != value)
                {
                    this.SetProperty(ref this._SelectedSpotAccount, value, "SelectedSpotAccount");
                    PublishChangedAccount();
                }
            }
        }

        private string _SpotAccountName;
        public string SpotAccountName
        {
            get
            {
                return _SpotAccountName;
            }
            set
            {
                if (_SpotAccountName != value)
                {
                    this.SetProperty(ref this._SpotAccountName, value, "SpotAccountName");
                }
            }
        }

        /// <summary>
        /// Available funds of the selected spot account. It is refreshed by the combination setter
        /// and by the stock account events whose account matches.
        /// </summary>
        private double _AvailableAmount;
        public double AvailableAmount
        {
            get
            {
                return this._AvailableAmount;
            }
            set
            {
                if (_AvailableAmount != value)
                {
                    this.SetProperty(ref this._AvailableAmount, value, "AvailableAmount");
                }
            }
        }

        /// <summary>
        /// Set when a contract is chosen, or when a mode switch finds no cached quote. The next
        /// quote for the selected contract then computes FuturesPrice once and clears this flag.
        /// Later quotes leave the price alone.
        /// </summary>
        private bool autoPrice = false;

        /// <summary>
        /// The selected futures contract. Its Step_price and Precision drive price rounding,
        /// Contract_unit enters every margin and base-difference formula, and choosing it
        /// subscribes this object to the contract's quotes.
        /// </summary>
        private ContractCodeInfo selectedContractCode;
        public ContractCodeInfo SelectedContractCode
        {
            get
            {
                return this.selectedContractCode;
            }
            set
            {
                // There is no equality check, so assigning the same contract again repeats the
                // reset, the resubscription and the margin request.
                this.SetProperty(ref this.selectedContractCode, value, "SelectedContractCode");

                if (SelectedContractCode != null)
                {
                    // A fresh selection clears the price deviation. DoubleClickProjectMonitor
                    // raises isDoubleClick around its own assignment so that the deviation it has
                    // just set is kept.
                    if (!isDoubleClick)
                    {
                        FutuPriceDeviation = 0;
                    }
                    // A zero price makes the margin formulas use the quote's last price until
                    // autoPrice fills a real price from the next quote.
                    FuturesPrice = 0;
                    CrossButtonVisibility = Visibility.Visible;
                    // The price step and decimal places shown by the editor follow the contract.
                    // FuturesPrice is rounded to FutuPriceDecimal on every assignment.
                    FutuPriceStepValue = SelectedContractCode.Step_price;
                    FutuPriceDecimal = SelectedContractCode.Precision;
                    autoPrice = true;
                    // In close mode, a contract with no closable volume in the selected account
                    // switches the panel to the open choice, as the account setter does.
                    if (IsSelectSell)
                    {
                        if (SelectedFuturesAccount != null)
                        {
                            PositionInfoModel pos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo,
                                                 SelectedFuturesAccount.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? 1 : 2, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);

                            if (pos == null)
                            {
                                IsSelectBuy = true;
                            }
                            else
                            {
                                PositionInfo post = new PositionInfo(pos);
                                if (post.CanCloseVolume <= 0.00001 || post.CanCloseVolume == 0)
                                {
                                    IsSelectBuy = true;
                                }
                            }
                        }
                    }
                    // The position is looked up in either mode but applied only with the close
                    // choice, where FreeMargin means closable lots.
                    if (SelectedFuturesAccount != null)
                    {
                        PositionInfoModel pos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo,
                                                SelectedFuturesAccount.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? 1 : 2, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);

                        if (IsSelectSell)
                        {
                            FreeMargin = pos == null ? 0 : new PositionInfo(pos).CanCloseVolume;
                        }                        
                    }
                    // Subscribes this object to the contract's quotes, which OnQuotationRecevied
                    // handles. UnInit removes all of this object's quote subscriptions in one
                    // call.
                    QuotationDataCenter.Instance.SubQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code, this);

                    GetMarginLevel();
                }
                else
                {
                    // Clearing the contract blanks the margin text and hides the clear button.
                    // MarginDeposit is not changed in this branch.
                    MarginLevelStr = "";
                    CrossButtonVisibility = Visibility.Hidden;
                }

                // Published on every assignment, null included. The event carries the current lot
                // count and basket copy count along with the contract.
                this.EventAggregator.GetEvent<PubSubEvent<FutuSpotOrderChangeContractCodeEventArg>>().Publish(new FutuSpotOrderChangeContractCodeEventArg() { CodeInfo = this.SelectedContractCode, CodeNum = this.FuturesNum ,SpotNum = this.SpotNum});
            }
        }


        /// <summary>
        /// Bound to the clear button shown next to the contract box. It clears both the contract
        /// and the typed code text.
        /// </summary>
        public DelegateCommand<object> ClearSelectionCommand { get; private set; }
        private void OnClearSelectionCommandExecuted(object obj)
        {
            this.SelectedContractCode = null;
            this.CodeText = "";
        }

        private Visibility crossButtonVisibility;
        public Visibility CrossButtonVisibility
        {
            get
            {
                return this.crossButtonVisibility;
            }
            set
            {
                this.SetProperty(ref this.crossButtonVisibility, value, "CrossButtonVisibility");
            }
        }

        /// <summary>
        /// Asks the server for the margin ratio of the selected contract, and returns at once when
        /// no contract is selected. An unselected account is sent as 0 and a missing hedge flag as
        /// 1. The answer arrives in req_OnGetMarginLevelReceviedCallBack, which assigns
        /// MarginLevel; that assignment recomputes MarginDeposit.
        /// </summary>
        private void GetMarginLevel()
        {
            if (SelectedContractCode == null)
            {
                return;
            }

            var curoperator = OperatorManager.Instance.GetOperatorInfo();

            ReqFuncpubL_18_303DTO req_FuncpubL_18_303DTO = new ReqFuncpubL_18_303DTO(curoperator.CommonDTO);
            req_FuncpubL_18_303DTO.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req_FuncpubL_18_303DTO.CommonDTO.function_code);
            req_FuncpubL_18_303DTO.asset_acco_no = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.AssetAccoNo;
            req_FuncpubL_18_303DTO.contrc_code_no = SelectedContractCode.Contrc_code_no;
            req_FuncpubL_18_303DTO.contrc_type = SelectedContractCode.Contrc_type;
            req_FuncpubL_18_303DTO.exch_no = SelectedContractCode.Exchange_no;
            req_FuncpubL_18_303DTO.hedge_type = SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo;
            req_FuncpubL_18_303DTO.contrc_dir = 1;
            // With the open choice, the request uses the futures order's own direction: 2 in open
            // mode and 1 otherwise, matching DoFutuOrder. With the close choice the direction is
            // flipped, so open mode with IsSelectSell sends 1.
            req_FuncpubL_18_303DTO.order_dir = IsSelectBuy ? (IsOpenPosition ? 2 : 1) : IsOpenPosition ? 1 : 2;
           

            string Error = null;

            // When AsyncSend returns false, its error text goes to the message log and no answer
            // is expected. The last argument is the 5 * 1000 timeout.
            if (!curoperator.TradeLogic.AsyncSend(req_FuncpubL_18_303DTO, out Error, req_OnGetMarginLevelReceviedCallBack, 5 * 1000))
            {
                MessageLogCenter.Instance.AddErrorMessage(Error);
            }
        }

        /// <summary>
        /// Detaches itself from the request before reading the answer. Only the first returned
        /// row's margin_ratio is used, so an empty answer leaves MarginLevel unchanged. A failed
        /// request logs its error info.
        /// </summary>
        private void req_OnGetMarginLevelReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnGetMarginLevelReceviedCallBack;

            if (req.IsSuccess)
            {
                var models = FeeFutuClient.GetFuncpubL_18_303Models(req, unpacker);

                if (models.Count > 0)
                {
                    MarginLevel = models[0].margin_ratio;
                }

            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage("获取保证金比例失败" + req.ErrorInfo);
            }
        }

        /// <summary>
        /// Text typed into the contract box. It is cleared together with the contract by
        /// ClearSelectionCommand.
        /// </summary>
        private string codeText;
        public string CodeText
        {
            get
            {
                return this.codeText;
            }
            set
            {
                this.SetProperty(ref this.codeText, value, "CodeText");
            }
        }

        private string _BtnBuyText;
        public string BtnBuyText
        {
            get
            {
                return _BtnBuyText;
            }
            set
            {
                this.SetProperty(ref this._BtnBuyText, value, "BtnBuyText");
            }
        }

        /// <summary>
        /// "sell" in open mode and "buy" in close mode. These are the values the two direction
        /// setters assign.
        /// </summary>
        private string _FutuDirBtnTag;
        public string FutuDirBtnTag
        {
            get
            {
                return _FutuDirBtnTag;
            }
            set
            {
                this.SetProperty(ref this._FutuDirBtnTag, value, "FutuDirBtnTag");
            }
        } 

        /// <summary>
        /// True for the open choice of the futures leg. This setter and the IsSelectSell setter
        /// clear each other, and FreeMargin, AvailText and the units follow whichever is true.
        /// </summary>
        private bool _IsSelectBuy;
        public bool IsSelectBuy
        {
            get
            {
                return this._IsSelectBuy;
            }
            set
            {
                // There is no equality guard. Every assignment of true reruns the branch, reloads
                // FreeMargin from the account and, with a contract selected, requests the margin
                // ratio again.
                this.SetProperty(ref this._IsSelectBuy, value, "IsSelectBuy");
                if (value)
                {
                    // Setting IsSelectSell to false only stores the value, because that setter
                    // acts only on true, so the two setters do not call each other back.
                    IsSelectSell = false;
                    IsFutuOpen = Visibility.Visible;
                    AvailText = "可用保证金";
                    FreeMarginUnit = "元";
                    FreeMarginNDD = 2;
                    FreeMargin = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.Available;

                    if (SelectedContractCode != null)
                    {
                        GetMarginLevel();
                    }
                }
                else
                {
                    // Clearing the open choice collapses the element bound to IsFutuOpen.
                    IsFutuOpen = Visibility.Collapsed;
                }
            }
        }

        private string _BtnSellText;
        public string BtnSellText
        {
            get
            {
                return _BtnSellText;
            }
            set
            {
                this.SetProperty(ref this._BtnSellText, value, "BtnSellText");
            }
        }

        /// <summary>
        /// True for the close choice of the futures leg, where FreeMargin shows the closable lots
        /// of the matching position.
        /// </summary>
        private bool _IsSelectSell;
        public bool IsSelectSell
        {
            get
            {
                return this._IsSelectSell;
            }
            set
            {
                this.SetProperty(ref this._IsSelectSell, value, "IsSelectSell");
                if (value)
                {
                    // Clearing IsSelectBuy also collapses IsFutuOpen.
                    IsSelectBuy = false;
                    AvailText = "可平数量";
                    // FreeMargin is zeroed first. It therefore reads 0 whenever there is no
                    // account, no contract or no matching position.
                    FreeMargin = 0;
                    FreeMarginUnit = "手";
                    FreeMarginNDD = 0;

                    if (SelectedFuturesAccount != null && SelectedContractCode != null)
                    {
                        PositionInfoModel pos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo,
                                                  SelectedFuturesAccount.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? 1 : 2, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);
                        FreeMargin = pos == null ? 0 : new PositionInfo(pos).CanCloseVolume;
                    }
                    if (SelectedContractCode != null)
                    {
                        GetMarginLevel();
                    }
                }
            }
        }

        /// <summary>
        /// The ratio from the last margin request, stored as a fraction. Assigning it recomputes
        /// the text and MarginDeposit for the selected contract, or clears both when no contract is
        /// selected.
        /// </summary>
        private double _MarginLevel;
        public double MarginLevel
        {
            get
            {
                return _MarginLevel;
            }
            set
            {
                this.SetProperty(ref this._MarginLevel, value, "MarginLevel");
                if (SelectedContractCode != null)
                {
                    // The "p0" format shows a whole percentage: 0.12 is shown as 12 %, with
                    // spacing set by the current culture.
                    MarginLevelStr = "保证金比例：" + MarginLevel.ToString("p0");
                    // A price under 0.00001 means no price has been entered. The deposit is then
                    // estimated from the quote's last price and scaled by the account's
                    // Comm_No_Limit_Price_Ratio, subtracted in open mode and added otherwise.
                    // Example: last 4000, 2 lots, unit 300 and ratio 0.12 give 288000. With an
                    // account ratio of 0.01 in open mode this becomes 288000 × 0.99 = 285120.
                    if (FuturesPrice != null && FuturesPrice < 0.00001)
                    {
                        QuotationData md = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
                        if (md != null)
                        {
                            MarginDeposit = md.futuData.LastPrice * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                            if (SelectedFuturesAccount != null)
                            {
                                MarginDeposit = MarginDeposit * (1 + SelectedFuturesAccount.Comm_No_Limit_Price_Ratio * (IsOpenPosition ? -1 : 1));
                            }
                        }
                        else
                        {
                            MarginDeposit = 0;
                        }
                    }
                    else
                    {
                        // Example with an entered price: 3990 × 1 lot × 300 × 0.12 = 143640. No
                        // account ratio is applied in this branch.
                        MarginDeposit = FuturesPrice.Value * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                    }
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
            get
            {
                return _MarginLevelStr;
            }
            set
            {
                this.SetProperty(ref this._MarginLevelStr, value, "MarginLevelStr");
            }
        }

        /// <summary>
        /// Percent added to the book price whenever a futures price is derived. 0.5 means +0.5 %
        /// and -1 means -1 %. A contract selection resets it to 0 unless it comes from the
        /// double-click path.
        /// </summary>
        private double _FutuPriceDeviation;
        public double FutuPriceDeviation
        {
            get
            {
                return _FutuPriceDeviation;
            }
            set
            {
                if (_FutuPriceDeviation != value)
                {
                    this.SetProperty(ref this._FutuPriceDeviation, value, "FutuPriceDeviation");
                }
            }
        }

        /// <summary>
        /// Nullable and starting at 0. The order commands treat null and 0 alike as "no price" and
        /// stop with an alert.
        /// </summary>
        private double? _FuturesPrice = 0;
        public double? FuturesPrice
        {
            get
            {
                return this._FuturesPrice;
            }
            set
            {
                // The value is rounded before it is compared. With 1 decimal place, 4000.04 rounds
                // to 4000.0, so assigning it over 4000.0 raises nothing. The default of 3 places
                // applies until a contract supplies its Precision.
                value = Math.Round(value.Value, FutuPriceDecimal);

                if (this._FuturesPrice != value)
                {
                    this.SetProperty(ref this._FuturesPrice, value, "FuturesPrice");
                    if (this.SelectedContractCode != null)
                    {
                        // Uses the same deposit rule as the MarginLevel setter. FuturesPrice,
                        // FuturesNum and MarginLevel, the three inputs of that rule, each repeat
                        // it in their setters.
                        if (FuturesPrice != null && FuturesPrice < 0.00001)
                        {
                            QuotationData md = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
                            if (md != null)
                            {
                                MarginDeposit = md.futuData.LastPrice * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                                if (SelectedFuturesAccount != null)
                                {
                                    MarginDeposit = MarginDeposit * (1 + SelectedFuturesAccount.Comm_No_Limit_Price_Ratio * (IsOpenPosition ? -1 : 1));
                                }
                            }
                            else
                            {
                                MarginDeposit = 0;
                            }
                        }
                        else
                        {
                            MarginDeposit = FuturesPrice.Value * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                        }
                    }
                    else
                    {
                        MarginDeposit = 0;
                    }
               }
            }
        }

        /// <summary>
        /// Increment for the price editor. It is 0.01 until a contract supplies its Step_price.
        /// </summary>
        private double _FutuPriceStepValue = 0.01;
        public double FutuPriceStepValue
        {
            get
            {
                return this._FutuPriceStepValue;
            }
            set
            {
                this.SetProperty(ref this._FutuPriceStepValue, value, "FutuPriceStepValue");
            }
        }

        /// <summary>
        /// Decimal places for FuturesPrice. It is 3 until a contract supplies its Precision.
        /// </summary>
        private int _FutuPriceDecimal = 3;
        public int FutuPriceDecimal
        {
            get
            {
                return this._FutuPriceDecimal;
            }
            set
            {
                this.SetProperty(ref this._FutuPriceDecimal, value, "FutuPriceDecimal");
            }
        }

        /// <summary>
        /// Number of futures lots. It is zeroed after an order when clean_qty is on, which is the
        /// default.
        /// </summary>
        private double _FuturesNum;
        public double FuturesNum
        {
            get
            {
                return this._FuturesNum;
            }
            set
            {
                if (this._FuturesNum != value)
                {
                    this.SetProperty(ref this._FuturesNum, value, "FuturesNum");
                    // Same deposit rule as the price setter: the last quote and the account ratio
                    // when no price is entered, otherwise the entered price.
                    if (this.SelectedContractCode != null)
                    {
                        if (FuturesPrice != null && FuturesPrice < 0.00001)
                        {
                            QuotationData md = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
                            if (md != null)
                            {
                                MarginDeposit = md.futuData.LastPrice * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                                if (SelectedFuturesAccount != null)
                                {
                                    MarginDeposit = MarginDeposit * (1 + SelectedFuturesAccount.Comm_No_Limit_Price_Ratio * (IsOpenPosition ? -1 : 1));
                                }
                            }
                            else
                            {
                                MarginDeposit = 0;
                            }
                        }
                        else
                        {
                            MarginDeposit = FuturesPrice.Value * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                        }
                    }
                    else
                    {
                        MarginDeposit = 0;
                    }

                    // Publishes the same change event as the contract setter, so listeners see the
                    // new lot count.
                    this.EventAggregator.GetEvent<PubSubEvent<FutuSpotOrderChangeContractCodeEventArg>>().Publish(new FutuSpotOrderChangeContractCodeEventArg() { CodeInfo = this.SelectedContractCode, CodeNum = this.FuturesNum, SpotNum = this.SpotNum });
                }
            }
        }

        /// <summary>
        /// Replaced as a whole by req_OnSpotBasketReceviedCallBack. Each basket's Stocks list is
        /// filled later by the constituent callback.
        /// </summary>
        private ObservableCollection<BasketModel> _SpotBasketList = new ObservableCollection<BasketModel>();
        public ObservableCollection<BasketModel> SpotBasketList
        {
            get
            {
                return _SpotBasketList;
            }
            set
            {
                this.SetProperty(ref this._SpotBasketList, value, "SpotBasketList");
            }
        }

        /// <summary>
        /// Selecting a basket copies its ReplenishmentCash into ReplaceCash, which publishes it,
        /// and rebuilds the spot rows from its stocks. Assigning null only stores the value.
        /// </summary>
        private BasketModel _SpotBasket;
        public BasketModel SpotBasket
        {
            get
            {
                return this._SpotBasket;
            }
            set
            {
                this.SetProperty(ref this._SpotBasket, value, "SpotBasket");

                if (value != null)
                {
                    ReplaceCash = SpotBasket.ReplenishmentCash;

                    GetSpotBasket();
                }
            }
        }

        /// <summary>
        /// Filled once by GetSpotPriceTypeList. PriceTypeNo 12 is the value that turns on
        /// order-book pricing in the row number handler.
        /// </summary>
        private ObservableCollection<ContractPriceType> _SpotPriceTypeList = new ObservableCollection<ContractPriceType>();
        public ObservableCollection<ContractPriceType> SpotPriceTypeList
        {
            get
            {
                return _SpotPriceTypeList;
            }
            set
            {
                this.SetProperty(ref this._SpotPriceTypeList, value, "SpotPriceTypeList");
            }
        }

        /// <summary>
        /// The spot price type. Every assignment publishes it together with the current deviation.
        /// </summary>
        private ContractPriceType _SpotPriceType;
        public ContractPriceType SpotPriceType
        {
            get
            {
                return _SpotPriceType;
            }
            set
            {
                this.SetProperty(ref this._SpotPriceType, value, "SpotPriceType");

                EventAggregator.GetEvent<PubSubEvent<SelectedOrderSpotPriceTypeEventArg>>().Publish(new SelectedOrderSpotPriceTypeEventArg() 
                { SpotPriceType = SpotPriceType.PriceTypeNo, SpotPriceDeviation = SpotPriceDeviation });
            }
        }

        /// <summary>
        /// Percent applied to spot prices taken from the order book. Publishing reads
        /// SpotPriceType, which is why the constructor fills the price type list before assigning
        /// the saved deviation.
        /// </summary>
        private double _SpotPriceDeviation;
        public double SpotPriceDeviation
        {
            get
            {
                return _SpotPriceDeviation;
            }
            set
            {
                if (_SpotPriceDeviation != value)
                {
                    this.SetProperty(ref this._SpotPriceDeviation, value, "SpotPriceDeviation");

                    EventAggregator.GetEvent<PubSubEvent<SelectedOrderSpotPriceTypeEventArg>>().Publish(new SelectedOrderSpotPriceTypeEventArg()
                    { SpotPriceType = SpotPriceType.PriceTypeNo, SpotPriceDeviation = SpotPriceDeviation });
                }
            }
        }

        /// <summary>
        /// Set to true only by DoubleClickProjectMonitor in this class, once it has chosen price
        /// type 12.
        /// </summary>
        private bool _IsLockSpotPriceType;
        public bool IsLockSpotPriceType
        {
            get
            {
                return _IsLockSpotPriceType;
            }
            set
            {
                this.SetProperty(ref this._IsLockSpotPriceType, value, "IsLockSpotPriceType");
            }
        }

        /// <summary>
        /// Number of basket copies. Each row's OrderNumber is its per-copy quantity ParNumber
        /// multiplied by this value.
        /// </summary>
        private double _SpotNum;
        public double SpotNum
        {
            get
            {
                return this._SpotNum;
            }
            set
            {
                if (this._SpotNum != value)
                {
                    this.SetProperty(ref this._SpotNum, value, "SpotNum");

                    foreach (var item in SelectedSpotBasket.ChooseSpotBaskets)
                    {
                        // Example: ParNumber 300 with SpotNum 2 gives 600. A buy row keeps 600. A
                        // sell row with MaxNumber 450 is limited by the rule below.
                        double TmpOrderNumber = item.ParNumber * SpotNum;

                        if (item.Direction == 2)
                        {
                            if (TmpOrderNumber > item.MaxNumber)
                            {
                                // enable_false_type, default 1, decides what an oversized sell
                                // becomes. With 1 it is capped at MaxNumber, so 600 becomes 450;
                                // with any other value it becomes 0. Buy rows are never capped
                                // here.
                                if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                                {
                                    TmpOrderNumber = item.MaxNumber;
                                }
                                else
                                {
                                    TmpOrderNumber = 0;
                                }
                            }
                        }

                        item.OrderNumber = TmpOrderNumber;
                    }

                    // Publishes the shared change event so listeners see the new basket copy
                    // count.
                    this.EventAggregator.GetEvent<PubSubEvent<FutuSpotOrderChangeContractCodeEventArg>>().Publish(new FutuSpotOrderChangeContractCodeEventArg() { CodeInfo = this.SelectedContractCode, CodeNum = this.FuturesNum, SpotNum = this.SpotNum });

                }
            }
        }

        /// <summary>
        /// Cash amount added to the basket value in the base-difference and pankou formulas. It is
        /// also sent with the hedging record.
        /// </summary>
        private double? _ReplaceCash = 0;
        public double? ReplaceCash
        {
            get
            {
                return this._ReplaceCash;
            }
            set
            {
                // Null is stored as 0, so reads of ReplaceCash.Value elsewhere always get a
                // number.
                if (value == null)
                {
                    value = 0;
                }

                this.SetProperty(ref this._ReplaceCash, value, "ReplaceCash");

                this.EventAggregator.GetEvent<PubSubEvent<ChangeOrderReplaceCashEventArg>>().Publish(new ChangeOrderReplaceCashEventArg { ReplaceCash = this.ReplaceCash.Value });
            }
        }

        /// <summary>
        /// Shared event object whose ChooseSpotBaskets holds the spot rows that are shown, sized
        /// and sent. GetSpotBasket replaces the collection and republishes this same instance, so
        /// subscribers always receive this one object.
        /// </summary>
        public SelectedOrderSpotBasketEventArg SelectedSpotBasket = new SelectedOrderSpotBasketEventArg();

        /// <summary>
        /// Estimated margin for the futures leg. It is shown in the confirmation dialog only with
        /// the open choice.
        /// </summary>
        private double _MarginDeposit;
        public double MarginDeposit
        {
            get
            {
                return _MarginDeposit;
            }
            set
            {
                // Rounded to 2 decimals before the comparison, so a change smaller than half a
                // cent raises nothing.
                value = Math.Round(value, 2);
                if (_MarginDeposit != value)
                {
                    this.SetProperty(ref this._MarginDeposit, value, "MarginDeposit");
                }
            }
        }

        /// <summary>
        /// Sum of price × quantity over the selected rows. It is recomputed by both row change
        /// handlers.
        /// </summary>
        private double _FrozenFunds;
        public double FrozenFunds
        {
            get
            {
                return this._FrozenFunds;
            }
            set
            {
                if (this._FrozenFunds != value)
                {
                    this.SetProperty(ref this._FrozenFunds, value, "FrozenFunds");
                }
            }
        }

        /// <summary>
        /// BuyButtonStyle in open mode and SellButtonStyle in close mode, looked up from
        /// application resources.
        /// </summary>
        private Style _ButtonStyle;
        public Style ButtonStyle
        {
            get
            {
                return _ButtonStyle;
            }
            set
            {
                if (_ButtonStyle != value)
                {
                    this.SetProperty(ref this._ButtonStyle, value, "ButtonStyle");
                }
            }
        }

        /// <summary>
        /// Key for both the ConfigCenter values read throughout this class and the server setup
        /// template.
        /// </summary>
        ConfigType configtype = ConfigType.FutuSpotHedging;

        /// <summary>
        /// Setup template. The constructor replaces this instance with the server copy, and
        /// SaveSetConfig writes it back.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        #endregion

        #region 构造函数
        public FutuSpotHedgingOrderViewModel()
            :base()
        {
            // The template must be loaded first, because the direction flags, the combination and
            // basket choices, the price type, the deviation and the hedge flag all read from it.
            st = SetupTemplateHelper.LoadFromServer(configtype);

            // Dir 1 selects open mode and Dir 2 close mode. With any other value neither setter
            // changes the false defaults, and no mode is active.
            IsOpenPosition = st.Dir == 1;
            IsEveningUp = st.Dir == 2;

            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);
            CrossButtonVisibility = Visibility.Hidden;

            // Accounts are loaded synchronously, before the combination query, because that
            // query's answer looks its accounts up in these lists.
            GetAccountList();
            GetHedgingCombinationList();
            GetSpotBasketList();
            GetSpotPriceTypeList();

            // Assigned after GetSpotPriceTypeList has set SpotPriceType, because this setter
            // publishes SpotPriceType.PriceTypeNo.
            SpotPriceDeviation = st.SpotPriceDeviation;

            // No contract is selected yet, so the margin request triggered by the hedge-flag
            // setter returns at once.
            GetHedgeTypeFlagList();

            // Each handler attached from here on is detached in UnInit.
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountForQueryUpdated += InAccountDataCenter_OnAccountForQueryUpdated;
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountUpdated += InAccountDataCenter_OnAccountUpdated;

            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated += InStockAccountDataCenter_OnAccountForQueryUpdated;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated += InStockAccountDataCenter_OnAccountUpdated;

            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated += InFutuTradingDataCenter_OnPositionUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied += InFutuTradingDataCenter_OnPositionRecevied;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnPositionUpdated += InStockTradingDataCenter_OnPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnPositionRecevied += InStockTradingDataCenter_OnPositionRecevied;

            PositionHelper.FutuPositionHelper.PositionProfitUpdate += FutuPositionHelper_PositionProfitUpdate;

            EventAggregator.GetEvent<PubSubEvent<DoubleClickOrderProjectMonitorEventArg>>().Subscribe(DoubleClickProjectMonitor);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);

            // Subscribes three fixed SH codes. OnQuotationRecevied stores their quotes in prices
            // for GetBaseDiffInfo. A code that DataToNoMap does not know is subscribed with code
            // number 0.
            QuotationDataCenter.Instance.SubQuotation(DataToNoMap.Instance.GetStockCodeByStr((int)StockTypeFlag.Stock, "000300") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr((int)StockTypeFlag.Stock, "000300").StockCodeNo, (int)ExchangeNo.SH, "000300", this);
            QuotationDataCenter.Instance.SubQuotation(DataToNoMap.Instance.GetStockCodeByStr((int)StockTypeFlag.Stock, "000905") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr((int)StockTypeFlag.Stock, "000905").StockCodeNo, (int)ExchangeNo.SH, "000905", this);
            QuotationDataCenter.Instance.SubQuotation(DataToNoMap.Instance.GetStockCodeByStr((int)StockTypeFlag.Stock, "000016") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr((int)StockTypeFlag.Stock, "000016").StockCodeNo, (int)ExchangeNo.SH, "000016", this);
        }
        #endregion

        #region 方法

        /// <summary>
        /// Refills the whole panel from a monitor double-click event: direction, combination,
        /// contract, lots, basket, copies and spot pricing. It can then place the paired order at
        /// once.
        /// </summary>
        private void DoubleClickProjectMonitor(DoubleClickOrderProjectMonitorEventArg arg)
        {
            if (arg != null)
            {
                // Clearing the contract first makes the later assignment a fresh selection, which
                // reprices and resubscribes.
                SelectedContractCode = null;

                // MonitorType.Buy selects open mode, MonitorType.Sell selects close mode, and any
                // other value falls back to open mode.
                switch (arg.MonitorType)
                {
                    case (int)MonitorType.Buy:
                        IsOpenPosition = true;
                        break;
                    case (int)MonitorType.Sell:
                        IsEveningUp = true;
                        break;
                    default:
                        IsOpenPosition = true;
                        break;
                }
                SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == arg.HedgingCombination);

                FutuPriceDeviation = arg.FutuPriceDeviation;

                // The flag is raised only for this assignment, so the contract setter keeps the
                // deviation assigned just above instead of resetting it to 0.
                isDoubleClick = true;
                SelectedContractCode = DataToNoMap.Instance.GetContractCodeInfo(arg.FuturesContract);
                isDoubleClick = false;
                FuturesNum = arg.ContractNum;

                // SpotNum is set before SpotBasket, because the basket setter rebuilds the rows
                // and sizes them with the current SpotNum.
                SpotNum = arg.BasketNum;
                SpotBasket = SpotBasketList.FirstOrDefault(o => o.BasketId == arg.SpotBasket);
                // Picks the price type numbered 12, which is the number
                // SpotBasketStock_NumChangeEvent checks before pricing rows from the order book.
                SpotPriceType = SpotPriceTypeList.FirstOrDefault(o => o.PriceTypeNo == 12);
                SpotPriceDeviation = arg.SpotPriceDeviation;

                IsLockSpotPriceType = true;
            }            

            // The isauto check sits outside the null check. With isauto on, DoOKDouble runs for
            // every event, and its own validation stops on an incomplete form.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "isauto", false))
            {
                DoOKDouble();
            }
        }

        /// <summary>
        /// Rows built by the last GetSpotBasket call. They are copied into a new
        /// ObservableCollection when swapped in.
        /// </summary>
        private List<SpotBasketModel> tmpList = new List<SpotBasketModel>();
        /// <summary>
        /// Rebuilds the spot rows from the selected basket's Stocks. Each row gets a direction from
        /// the mode, a sell limit, an order size, a trading state and event hooks. A basket whose
        /// Stocks is null yields an empty row set.
        /// </summary>
        private void GetSpotBasket()
        {
            tmpList = new List<SpotBasketModel>();
            if (SpotBasket.Stocks != null)
            {
                foreach (var item in SpotBasket.Stocks)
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
                    // Open mode makes every row a buy and close mode a sell, matching the
                    // direction setters.
                    spotbasket.Direction = IsOpenPosition ? (int)DirectionType.Buy : (int)DirectionType.Sell;
                    spotbasket.ParNumber = item.compos_qty.Value;
                    // Buys have no limit. Sells are limited to the position's Order_available_qty
                    // in the selected spot account, or 0.
                    spotbasket.MaxNumber = IsOpenPosition ? double.MaxValue : GetStockPositionInfo(item.StockModel.StockCodeNo) == null ? 0 : GetStockPositionInfo(item.StockModel.StockCodeNo).Order_available_qty;

                    // Same sizing rule as the SpotNum setter: per-copy quantity × copies. Sells
                    // over the limit are capped or zeroed according to enable_false_type.
                    double TmpOrderNumber = item.compos_qty.Value * SpotNum;

                    if (spotbasket.Direction == 2)
                    {
                        if (TmpOrderNumber > spotbasket.MaxNumber)
                        {
                            if (ConfigCenter.Instance.GetConfigInt(configtype, "enable_false_type", 1) == 1)
                            {
                                TmpOrderNumber = spotbasket.MaxNumber;
                            }
                            else
                            {
                                TmpOrderNumber = 0;
                            }
                        }
                    }

                    spotbasket.OrderNumber = TmpOrderNumber;
                    // StopStatus "1" reads as 正常 and anything else as 停牌, and 停牌 also sets IsStop.
                    // GetBaseDiffInfo later recomputes IsStop from live quotes.
                    spotbasket.StockState = DataToNoMap.Instance.GetStockCodeByNo(item.StockModel.StockCodeNo).StopStatus == "1" ? "正常" : "停牌";

                    if (spotbasket.StockState == "停牌")
                    {
                        spotbasket.IsStop = true;
                    }

                    // Both row events recompute FrozenFunds. The number change event can also
                    // reprice the row from the order book.
                    spotbasket.PriceNumChangeEvent += SpotBasketStock_PriceNumChangeEvent;
                    spotbasket.NumChangeEvent += SpotBasketStock_NumChangeEvent;

                    tmpList.Add(spotbasket);
                }
            }

            // The rows are built first, then swapped in and published together through
            // Dispatcher.Invoke.
            Dispatcher.Invoke(() =>
            {
                SelectedSpotBasket.ChooseSpotBaskets = new ObservableCollection<SpotBasketModel>(tmpList);
                EventAggregator.GetEvent<PubSubEvent<SelectedOrderSpotBasketEventArg>>().Publish(SelectedSpotBasket);
            }, "GetSpotBasket");
        }

        /// <summary>
        /// Recomputes FrozenFunds whenever a row reports a price or number change. Example:
        /// selected rows 10.5 × 200 and 8 × 100 give 2100 + 800 = 2900. Unselected rows are not
        /// counted.
        /// </summary>
        private void SpotBasketStock_PriceNumChangeEvent(object sender, SpotBasketModelEventArg e)
        {
            if (SelectedSpotBasket.ChooseSpotBaskets != null)
            {
                FrozenFunds = SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.IsSelected == true).Sum(p => { return p.OrderPrice * p.OrderNumber; });
            }
        }

        /// <summary>
        /// Recomputes FrozenFunds. Then it reprices the sending row from the order book, but only
        /// when price type 12 is chosen, the row allows automatic pricing and no confirmation
        /// dialog has marked it IsPopup. A missing quote or missing stock data leaves the row price
        /// unchanged.
        /// </summary>
        private void SpotBasketStock_NumChangeEvent(object sender, SpotBasketModelEventArg e)
        {
            if (SelectedSpotBasket.ChooseSpotBaskets != null)
            {
                FrozenFunds = SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.IsSelected == true).Sum(p => { return p.OrderPrice * p.OrderNumber; });
            }

            if (sender != null && SpotPriceType.PriceTypeNo == 12 && ((SpotBasketModel)sender).AutoPrice && !((SpotBasketModel)sender).IsPopup)
            {
                QuotationData md = QuotationDataCenter.Instance.GetLastQuotation(((SpotBasketModel)sender).StockCodeNo, ((SpotBasketModel)sender).ExchangeNo, ((SpotBasketModel)sender).StockCode);
                if (md == null || md.stockData == null)
                {
                    return;
                }
                double marketwaterprice = 0;
                // Walks the book for the level where the cumulative depth covers the order. Buys
                // use the sell side and sells the buy side. Example buy: SellCount1 100,
                // SellCount2 300, OrderNumber 350. Level 1 is short, and 300 ≥ 350 − 100, so
                // SellPrice2 is taken. An order deeper than four levels takes level 5.
                if (((SpotBasketModel)sender).Direction == 1)
                {
                    if (md.stockData.SellCount1 >= ((SpotBasketModel)sender).OrderNumber)
                    {
                        marketwaterprice = md.stockData.SellPrice1;
                    }
                    else if (md.stockData.SellCount2 >= ((SpotBasketModel)sender).OrderNumber - md.stockData.SellCount1)
                    {
                        marketwaterprice = md.stockData.SellPrice2;
                    }
                    else if (md.stockData.SellCount3 >= ((SpotBasketModel)sender).OrderNumber - md.stockData.SellCount1 - md.stockData.SellCount2)
                    {
                        marketwaterprice = md.stockData.SellPrice3;
                    }
                    else if (md.stockData.SellCount4 >= ((SpotBasketModel)sender).OrderNumber - md.stockData.SellCount1 - md.stockData.SellCount2 - md.stockData.SellCount3)
                    {
                        marketwaterprice = md.stockData.SellPrice4;
                    }
                    else
                    {
                        marketwaterprice = md.stockData.SellPrice5;
                    }
                }
                else
                {
                    if (md.stockData.BuyCount1 >= ((SpotBasketModel)sender).OrderNumber)
                    {
                        marketwaterprice = md.stockData.BuyPrice1;
                    }
                    else if (md.stockData.BuyCount2 >= ((SpotBasketModel)sender).OrderNumber - md.stockData.BuyCount1)
                    {
                        marketwaterprice = md.stockData.BuyPrice2;
                    }
                    else if (md.stockData.BuyCount3 >= ((SpotBasketModel)sender).OrderNumber - md.stockData.BuyCount1 - md.stockData.BuyCount2)
                    {
                        marketwaterprice = md.stockData.BuyPrice3;
                    }
                    else if (md.stockData.BuyCount4 >= ((SpotBasketModel)sender).OrderNumber - md.stockData.BuyCount1 - md.stockData.BuyCount2 - md.stockData.BuyCount3)
                    {
                        marketwaterprice = md.stockData.BuyPrice4;
                    }
                    else
                    {
                        marketwaterprice = md.stockData.BuyPrice5;
                    }
                }
                // The deviation is applied as a percent and the result is clamped to UpPrice and
                // DownPrice, all still in raw quote units.
                marketwaterprice = marketwaterprice * (100 + SpotPriceDeviation) / 100;
                if (marketwaterprice > md.stockData.UpPrice)
                {
                    marketwaterprice = md.stockData.UpPrice;
                }

                // The row receives the price divided by PriceUnit, or by 1000 when PriceUnit is 0.
                // QoutPrice is raised only while that assignment runs.
                if (marketwaterprice < md.stockData.DownPrice)
                {
                    marketwaterprice = md.stockData.DownPrice;
                }

                ((SpotBasketModel)sender).QoutPrice = true;
                ((SpotBasketModel)sender).OrderPrice = marketwaterprice / (md.stockData.PriceUnit == 0 ? 1000 : md.stockData.PriceUnit);
                ((SpotBasketModel)sender).QoutPrice = false;
            }
        }

        /// <summary>
        /// Saves the settings, then detaches every handler and event subscription made in the
        /// constructor, and drops all quote subscriptions of this object, before the base teardown.
        /// A handler left on a singleton data center would keep this view model reachable and still
        /// reacting.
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

            EventAggregator.GetEvent<PubSubEvent<DoubleClickOrderProjectMonitorEventArg>>().Unsubscribe(DoubleClickProjectMonitor);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);

            base.UnInit();
        }

        /// <summary>
        /// Fills the futures and spot account lists from the two account data centers. Only
        /// accounts whose product passes FilterAccountHelper.filterOrderAccountByPdNo are kept. A
        /// data center that returns null adds nothing.
        /// </summary>
        private void GetAccountList()
        {
            if (AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts() != null)
            {
                foreach (var info in AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts())
                {
                    if (FilterAccountHelper.filterOrderAccountByPdNo(info.Product_No))
                    {
                        FuturesAccountList.Add(info);
                    }
                }
            }

            if (AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts() != null)
            {
                foreach (var info in AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts())
                {
                    if (FilterAccountHelper.filterOrderAccountByPdNo(info.Product_No))
                    {
                        SpotAccountList.Add(info);
                    }
                }
            }
        }

        /// <summary>
        /// Requests the operator's hedging combinations with comm_trd_type 0. query_opor_no is the
        /// operator account parsed by int.Parse. The answer arrives in
        /// req_OnHedgingCombinationReceviedCallBack. This method also reloads the list after the
        /// maintenance dialog.
        /// </summary>
        private void GetHedgingCombinationList()
        {
            Operator curoperator = OperatorManager.Instance.GetOperatorInfo();

            ReqFuncpubL_19_304DTO reqFunc = new ReqFuncpubL_19_304DTO(curoperator.CommonDTO);
            reqFunc.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqFunc.CommonDTO.func_code);
            reqFunc.query_opor_no = int.Parse(curoperator.OperatorAccount);
            reqFunc.comm_trd_type = 0;
            string Error = null;
            curoperator.TradeLogic.AsyncSend(reqFunc, out Error, req_OnHedgingCombinationReceviedCallBack, 5 * 1000);
        }

        /// <summary>
        /// Maps each returned row to a HedgingCombinationModel, then swaps the list in and chooses
        /// the selection inside Dispatcher.BeginInvoke. A failed request changes nothing.
        /// </summary>
        private void req_OnHedgingCombinationReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnHedgingCombinationReceviedCallBack;

            if (req.IsSuccess)
            {
                List<FuncpubL_19_304Model> models = UserClient.GetFuncpubL_19_304Models(req, unpacker);
                var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                List<HedgingCombinationModel> Infos = new List<HedgingCombinationModel>();
                foreach (var item in models)
                {
                    HedgingCombinationModel info = new HedgingCombinationModel();
                    info.HedgingCombinationNo = item.row_id;
                    info.HedgingCombinationName = item.hedg_name;
                    info.FutuProduct = item.futu_order_pd_no;
                    info.FutuAccount = item.futu_asset_acco_no;
                    info.FutuExchangeGroup = item.futu_exch_group_no;
                    info.SpotProduct = item.secu_order_pd_no;
                    info.SpotAccount = item.secu_asset_acco_no;
                    info.SpotExchangeGroup = item.secu_exch_group_no;
                    Infos.Add(info);
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Selection rule: keep the previous combination if it is still listed. Without
                    // a previous one, take the template's saved combination if it is set and
                    // listed. Otherwise take the first entry. An empty list gives null, which the
                    // setter only stores.
                    var OldHedgingCombination = SelectedHedgingCombination == null ? 0 : SelectedHedgingCombination.HedgingCombinationNo;

                    this.HedgingCombinationList = new ObservableCollection<HedgingCombinationModel>(Infos);

                    if (OldHedgingCombination != 0)
                    {
                        if (HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == OldHedgingCombination) != null)
                        {
                            SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == OldHedgingCombination);
                        }
                        else
                        {
                            SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault();
                        }
                    }
                    else
                    {
                        if (st.HedgingCombination != (int)0)
                        {
                            if (HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == (ulong)st.HedgingCombination) != null)
                            {
                                SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == (ulong)st.HedgingCombination);
                            }
                            else
                            {
                                SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault();
                            }
                        }
                        else
                        {
                            SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault();
                        }
                    }
                }), "req_OnHedgingCombinationReceviedCallBack");
            }
        }

        /// <summary>
        /// Uses the same request path as the refresh command, so the first load and a refresh
        /// behave the same way.
        /// </summary>
        private void GetSpotBasketList()
        {
            DoSpotBasketRefresh();
        }

        /// <summary>
        /// Adds twelve entries, from the fifth sell price through the last price down to the fifth
        /// buy price, plus 盘口价. The template's saved type is selected, or the first entry when the
        /// saved number is not listed.
        /// </summary>
        private void GetSpotPriceTypeList()
        {
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = (int)StockPriceType.FivePhase, PriceTypeName = "卖五价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = (int)StockPriceType.FourPhase, PriceTypeName = "卖四价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = (int)StockPriceType.ThreePhase, PriceTypeName = "卖三价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = (int)StockPriceType.SecondPhase, PriceTypeName = "卖二价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = (int)StockPriceType.FirstPhase, PriceTypeName = "卖一价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = (int)StockPriceType.NewestPrice, PriceTypeName = "最新价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = (int)StockPriceType.BP1, PriceTypeName = "买一价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = (int)StockPriceType.BP2, PriceTypeName = "买二价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = (int)StockPriceType.BP3, PriceTypeName = "买三价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = (int)StockPriceType.BP4, PriceTypeName = "买四价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = (int)StockPriceType.BP5, PriceTypeName = "买五价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = (int)StockPriceType.BestPrice, PriceTypeName = "盘口价" });

            SpotPriceType = SpotPriceTypeList.FirstOrDefault(o => o.PriceTypeNo == st.SpotPriceType) ?? SpotPriceTypeList.FirstOrDefault();
        }

        /// <summary>
        /// The numbers 1 to 3 are what hedge_type and the position lookups receive. Number 1 is
        /// also the fallback used everywhere when no flag is selected.
        /// </summary>
        private void GetHedgeTypeFlagList()
        {
            HedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "投机" });
            HedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "套保" });
            HedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 3, PriceTypeName = "套利" });

            SelectedHedgeTypeFlag = HedgeTypeFlagList.FirstOrDefault(o => o.PriceTypeNo == st.HedgeTypeFlag) ?? HedgeTypeFlagList.FirstOrDefault();
        }

        /// <summary>
        /// Copies only non-null selections into the template, so an empty field keeps its
        /// previously saved value. The spot deviation and the direction are always written. Dir
        /// becomes 2 whenever open mode is off, even when neither mode was active.
        /// </summary>
        public void SaveSetConfig()
        {
            if (SelectedHedgingCombination != null)
            {
                st.HedgingCombination = (int)SelectedHedgingCombination.HedgingCombinationNo;
            }

            if (SelectedHedgeTypeFlag != null)
            {
                st.HedgeTypeFlag = SelectedHedgeTypeFlag.PriceTypeNo;
            }

            if (SpotBasket != null)
            {
                st.SpotBasket = (int)SpotBasket.BasketId;
            }

            if (SpotPriceType != null)
            {
                st.SpotPriceType = SpotPriceType.PriceTypeNo;
            }

            st.SpotPriceDeviation = SpotPriceDeviation;

            if (IsOpenPosition)
            {
                st.Dir = 1;
            }
            else
            {
                st.Dir = 2;
            }

            SetupTemplateHelper.SaveToServer(st, configtype);
        }

        /// <summary>
        /// Saves the template when a stop-work event arrives, as UnInit does, without detaching
        /// anything.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        /// <summary>
        /// Futures account query results matter only with the open choice, where FreeMargin shows
        /// the selected account's Available. A result for another account is ignored. A failed
        /// query logs its error text.
        /// </summary>
        private void InAccountDataCenter_OnAccountForQueryUpdated(ClientType clientType, AccountModel accountModel, bool issuccess, string errorInfo)
        {
            if (issuccess)
            {
                if (IsSelectBuy)
                {
                    if (accountModel != null)
                    {
                        if (SelectedFuturesAccount != null)
                        {
                            if (accountModel.Exch_group_No == SelectedFuturesAccount.Exch_group_No
                                && accountModel.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo
                                && accountModel.Product_No == SelectedFuturesAccount.Product_No)
                            {
                                FreeMargin = SelectedFuturesAccount.Available;
                            }
                        }
                    }
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(errorInfo);
            }
        }

        /// <summary>
        /// Same refresh as the query handler, for pushed account updates. It applies only with the
        /// open choice and only when the account triple matches the selection.
        /// </summary>
        private void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            if (IsSelectBuy)
            {
                if (obj != null)
                {
                    if (SelectedFuturesAccount != null)
                    {
                        if (obj.Exch_group_No == SelectedFuturesAccount.Exch_group_No
                            && obj.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo
                                && obj.Product_No == SelectedFuturesAccount.Product_No)
                        {
                            FreeMargin = SelectedFuturesAccount.Available;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes AvailableAmount when a successful query returns the selected spot account. A
        /// failed query logs its error text, and other accounts are ignored.
        /// </summary>
        private void InStockAccountDataCenter_OnAccountForQueryUpdated(ClientType clientType, AccountModel accountModel, bool issuccess, string errorInfo)
        {
            if (issuccess)
            {
                if (accountModel != null)
                {
                    if (SelectedSpotAccount != null)
                    {
                        if (accountModel.Exch_group_No == SelectedSpotAccount.Exch_group_No
                            && accountModel.AssetAccoNo == SelectedSpotAccount.AssetAccoNo
                                && accountModel.Product_No == SelectedSpotAccount.Product_No)
                        {
                            AvailableAmount = SelectedSpotAccount.Available;
                        }
                    }
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(errorInfo);
            }
        }

        /// <summary>
        /// Pushed stock account update. It refreshes AvailableAmount only when the exchange group,
        /// asset account and product match the selected spot account.
        /// </summary>
        private void InStockAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            if (obj != null)
            {
                if (SelectedSpotAccount != null)
                {
                    if (obj.Exch_group_No == SelectedSpotAccount.Exch_group_No
                        && obj.AssetAccoNo == SelectedSpotAccount.AssetAccoNo
                            && obj.Product_No == SelectedSpotAccount.Product_No)
                    {
                        AvailableAmount = SelectedSpotAccount.Available;
                    }
                }
            }
        }

        /// <summary>
        /// Applies only with the close choice. The position must match the account triple, the
        /// contract and exchange, the long/short type of the current mode and the hedge flag, which
        /// is the same key the GetPositionInfo calls use. A match sets FreeMargin to the closable
        /// volume.
        /// </summary>
        private void InFutuTradingDataCenter_OnPositionRecevied(PositionInfoModel obj)
        {
            if (IsSelectSell)
            {
                if (obj != null)
                {
                    if (SelectedFuturesAccount != null && SelectedContractCode != null)
                    {
                        if (obj.Exch_group_No == SelectedFuturesAccount.Exch_group_No
                            && obj.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo
                            && obj.Product_No == SelectedFuturesAccount.Product_No
                            && obj.Contract_code == SelectedContractCode.Contract_code
                            && obj.Exchange_no == SelectedContractCode.Exchange_no)
                        {
                            if (obj.Longshort_type == (IsOpenPosition ? 1 : 2))
                            {
                                if (obj.HedgeFlag == (SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo))
                                {
                                    FreeMargin = obj == null ? 0 : new PositionInfo(obj).CanCloseVolume;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same key as the single-position handler, applied to each entry of the batch. When
        /// several entries match, the last one sets FreeMargin. CalcFutuAmt runs once after the
        /// loop whenever an account and a contract are selected.
        /// </summary>
        private void InFutuTradingDataCenter_OnPositionUpdated(string arg1, List<PositionInfoModel> arg2)
        {
            if (IsSelectSell)
            {
                if (arg2 != null)
                {
                    if (SelectedFuturesAccount != null && SelectedContractCode != null)
                    {
                        foreach (var obj in arg2)
                        {
                            if (obj.Exch_group_No == SelectedFuturesAccount.Exch_group_No
                           && obj.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo
                           && obj.Product_No == SelectedFuturesAccount.Product_No
                           && obj.Contract_code == SelectedContractCode.Contract_code
                           && obj.Exchange_no == SelectedContractCode.Exchange_no)
                            {
                                if (obj.Longshort_type == (IsOpenPosition ? 1 : 2))
                                {
                                    if (obj.HedgeFlag == (SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo))
                                    {
                                        FreeMargin = obj == null ? 0 : new PositionInfo(obj).CanCloseVolume;
                                    }
                                }
                            }
                        }

                        SelectedFuturesAccount.CalcFutuAmt();
                    }
                }
            }
        }

        /// <summary>
        /// Applies only in close mode, where rows are sells. A position for the selected spot
        /// account updates the matching row's MaxNumber. It then cuts a now-oversized OrderNumber
        /// to the limit or to 0, as enable_false_type decides.
        /// </summary>
        private void InStockTradingDataCenter_OnPositionRecevied(PositionInfoModel obj)
        {
            if (IsEveningUp)
            {
                if (obj != null)
                {
                    if (SelectedSpotAccount != null && SelectedSpotBasket.ChooseSpotBaskets.Count > 0)
                    {
                        if (obj.Exch_group_No == SelectedSpotAccount.Exch_group_No
                            && obj.AssetAccoNo == SelectedSpotAccount.AssetAccoNo
                            && obj.Product_No == SelectedSpotAccount.Product_No)
                        {
                            foreach (var item in SelectedSpotBasket.ChooseSpotBaskets)
                            {
                                if (item.StockCode == obj.StockCode && item.ExchangeNo == obj.Exchange_no)
                                {
                                    item.MaxNumber = obj.Order_available_qty;

                                    if (item.OrderNumber > item.MaxNumber)
                                    {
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
            }
        }

        /// <summary>
        /// Batch form of the stock position handler. Besides a spot account, it also needs a
        /// futures account and a contract to be selected before it updates any row limits.
        /// </summary>
        private void InStockTradingDataCenter_OnPositionUpdated(string arg1, List<PositionInfoModel> arg2)
        {
            if (IsEveningUp)
            {
                if (arg2 != null)
                {
                    if (SelectedFuturesAccount != null && SelectedContractCode != null && SelectedSpotAccount != null)
                    {
                        foreach (var obj in arg2)
                        {
                            if (obj.Exch_group_No == SelectedSpotAccount.Exch_group_No
                           && obj.AssetAccoNo == SelectedSpotAccount.AssetAccoNo
                           && obj.Product_No == SelectedSpotAccount.Product_No)
                            {
                                foreach (var item in SelectedSpotBasket.ChooseSpotBaskets)
                                {
                                    if (item.StockCode == obj.StockCode && item.ExchangeNo == obj.Exchange_no)
                                    {
                                        item.MaxNumber = obj.Order_available_qty;

                                        if (item.OrderNumber > item.MaxNumber)
                                        {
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
                }    
            }
        }

        /// <summary>
        /// Copies the pushed position profit into the selected futures account when the account
        /// triple matches, and reruns CalcFutuAmt. With the open choice it then refreshes
        /// FreeMargin from Available.
        /// </summary>
        private void FutuPositionHelper_PositionProfitUpdate(List<PositionAmtHelper> obj)
        {
            if (SelectedFuturesAccount != null)
            {
                foreach (var item in obj)
                {
                    if (item.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo && item.Exch_group_No == SelectedFuturesAccount.Exch_group_No && item.Product_No == SelectedFuturesAccount.Product_No)
                    {
                        SelectedFuturesAccount.PositionProfit = item.PositionProfit;
                        SelectedFuturesAccount.CalcFutuAmt();

                        if (IsSelectBuy)
                        {
                            FreeMargin = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.Available;
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Each command here is created on first read and reused afterwards.
        /// </summary>
        ICommand _HedgingCombinationMaintainCommand;
        public ICommand HedgingCombinationMaintainCommand
        {
            get
            {
                if (this._HedgingCombinationMaintainCommand == null)
                    _HedgingCombinationMaintainCommand = new DelegateCommand(DoHedgingCombinationMaintain);
                return _HedgingCombinationMaintainCommand;
            }
        }

        /// <summary>
        /// Opens the combination maintenance dialog and sends a new combination query after
        /// ShowDialog returns. The current selection is kept when it is still listed.
        /// </summary>
        private void DoHedgingCombinationMaintain()
        {
            var vm = new HedgingCombinationManageDlgViewModel(false);

            ShowDialog<HedgingCombinationManageDlgView>(vm);

            GetHedgingCombinationList();
        }

        ICommand _SpotBasketRefreshCommand;
        public ICommand SpotBasketRefreshCommand
        {
            get
            {
                if (this._SpotBasketRefreshCommand == null)
                    _SpotBasketRefreshCommand = new DelegateCommand(DoSpotBasketRefresh);
                return _SpotBasketRefreshCommand;
            }
        }

        /// <summary>
        /// Requests the basket list with row_count -1. The answer goes to
        /// req_OnSpotBasketReceviedCallBack. The send result is not checked here.
        /// </summary>
        private void DoSpotBasketRefresh()
        {
            Operator curoperator = OperatorManager.Instance.GetOperatorInfo();

            ReqFunctdsecuL_1_14DTO reqFunc = new ReqFunctdsecuL_1_14DTO(curoperator.CommonDTO);
            reqFunc.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqFunc.CommonDTO.func_code);
            reqFunc.row_count = -1;
            string Error = null;
            curoperator.TradeLogic.AsyncSend(reqFunc, out Error, req_OnSpotBasketReceviedCallBack, 5 * 1000);
        }

        /// <summary>
        /// Builds the usable basket list, swaps it in, restores a selection, then asks for each
        /// basket's constituents. A failed request leaves the current baskets untouched.
        /// </summary>
        private void req_OnSpotBasketReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotBasketReceviedCallBack;

            if (req.IsSuccess)
            {
                List<FunctdsecuL_1_14Model> models = TrdSecuPublic.GetFunctdsecuL_1_14Models(req, unpacker);
                var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                List<BasketModel> BasketActivateInfos = new List<BasketModel>();
                foreach (var model in models)
                {
                    // Keeps baskets whose status is not "2" and whose weight type is not 2. A
                    // basket must also have is_public other than 2 or belong to the current
                    // operator.
                    if (model.basket_status != "2" && model.weight_type != 2 && (model.is_public != 2 || model.opor_no == operatorInfo.CommonDTO.operator_no))
                    {
                        BasketModel basket = new BasketModel();
                        basket.BasketName = model.basket_name;
                        basket.BasketId = model.basket_id;
                        basket.BasketStatus = model.basket_status;
                        basket.CompoCount = model.compos_count;
                        basket.Ispublic = model.is_public;
                        basket.OporNo = model.opor_no;
                        basket.WeightType = model.weight_type;
                        basket.ReplenishmentCash = model.cash_replace_amt;

                        BasketActivateInfos.Add(basket);
                    }
                }

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Same selection rule as for combinations: keep the previous basket if it is
                    // still listed, else take the template's saved basket, else the first one.
                    var OldSpotBasket = SpotBasket == null ? (ulong)0 : SpotBasket.BasketId;

                    SpotBasketList = new ObservableCollection<BasketModel>(BasketActivateInfos);

                    if (OldSpotBasket != (ulong)0)
                    {
                        if (SpotBasketList.FirstOrDefault(o => o.BasketId == OldSpotBasket) != null)
                        {
                            SpotBasket = SpotBasketList.FirstOrDefault(o => o.BasketId == OldSpotBasket);
                        }
                        else
                        {
                            SpotBasket = SpotBasketList.FirstOrDefault();
                        }
                    }
                    else
                    {
                        if (SpotBasketList.FirstOrDefault(o => o.BasketId == (ulong)st.SpotBasket) != null)
                        {
                            SpotBasket = SpotBasketList.FirstOrDefault(o => o.BasketId == (ulong)st.SpotBasket);
                        }
                        else
                        {
                            SpotBasket = SpotBasketList.FirstOrDefault();
                        }
                    }

                    // Sends one constituent request per basket, each answered in
                    // req_OnGetComposStockReceviedCallBack. The SpotBasket assignment above has
                    // already run GetSpotBasket, before any of these answers arrive.
                    foreach (var item in SpotBasketList)
                    {
                        ReqFunctdsecuL_1_24DTO reqFunctdsecuL_1_24DTO = new ReqFunctdsecuL_1_24DTO(operatorInfo.CommonDTO);
                        reqFunctdsecuL_1_24DTO.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqFunctdsecuL_1_24DTO.CommonDTO.func_code);
                        reqFunctdsecuL_1_24DTO.basket_id = item.BasketId;
                        reqFunctdsecuL_1_24DTO.row_count = -1;
                        string _Error;
                        operatorInfo.TradeLogic.AsyncSend(reqFunctdsecuL_1_24DTO, out _Error, req_OnGetComposStockReceviedCallBack, 5 * 1000);
                    }
                }), "req_OnSpotBasketReceviedCallBack");
            }
        }

        /// <summary>
        /// Attaches the usable constituents to their basket, and rebuilds the rows when that basket
        /// is the selected one. A failed request only logs a fixed message.
        /// </summary>
        private void req_OnGetComposStockReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnGetComposStockReceviedCallBack;

            if (req.IsSuccess)
            {
                List<FunctdsecuL_1_24Model> models = TrdSecuPublic.GetFunctdsecuL_1_24Models(req, unpacker);
                List<ComposStockModel> models1 = new List<ComposStockModel>();

                foreach (var item in models)
                {
                    // Keeps only SH and SZ listings that DataToNoMap knows and whose type is
                    // stock, ETF or LOF. Every other row is dropped.
                    if (item.exch_no == (int)ExchangeNo.SH || item.exch_no == (int)ExchangeNo.SZ)
                    {
                        var stock = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                        if (stock != null)
                        {
                            if (stock.StockType == (int)StockType.Stock || stock.StockType == (int)StockType.ETF || stock.StockType == (int)StockType.LOF)
                            {
                                models1.Add(new ComposStockModel { StockModel = stock, Exch_No = item.exch_no, basket_id = item.basket_id, compos_qty = item.compos_qty, compos_ratio = item.compos_ratio });
                            }
                        }
                    }
                }

                // The kept list is attached to the basket whose id equals the first kept row's
                // basket_id. When nothing is kept, no basket is touched.
                foreach (var item in SpotBasketList)
                {
                    if (models1.FirstOrDefault() != null ? item.BasketId == models1[0].basket_id : false)
                    {
                        item.Stocks = models1;
                    }
                }

                // The check uses the first returned row, kept or not. When it belongs to the
                // selected basket, the rows are rebuilt now that the basket's Stocks are filled.
                if (models != null && models.Count > 0 && SpotBasket != null)
                {
                    if (models[0].basket_id == SpotBasket.BasketId)
                    {
                        GetSpotBasket();
                    }
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage("获取篮子成份股失败");
            }
        }

        ICommand _SpotBasketMaintainCommand;
        public ICommand SpotBasketMaintainCommand
        {
            get
            {
                if (this._SpotBasketMaintainCommand == null)
                    _SpotBasketMaintainCommand = new DelegateCommand(DoSpotBasketMaintain);
                return _SpotBasketMaintainCommand;
            }
        }

        /// <summary>
        /// Publishes an OpenMenuArg with a fixed MenuId, for whichever module handles menu
        /// requests.
        /// </summary>
        private void DoSpotBasketMaintain()
        {
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<OpenMenuArg>>().Publish(new OpenMenuArg { MenuId = 12001000 });
        }

        /// <summary>
        /// True only while DoubleClickProjectMonitor assigns the contract. It stops the contract
        /// setter from resetting FutuPriceDeviation.
        /// </summary>
        private bool isDoubleClick = false;

        ICommand _SetParamCommand;
        public ICommand SetParamCommand
        {
            get
            {
                if (this._SetParamCommand == null)
                    _SetParamCommand = new DelegateCommand(DoSetParam);
                return _SetParamCommand;
            }
        }

        /// <summary>
        /// Opens the order parameter dialog. This class reads those parameters from ConfigCenter
        /// whenever it needs them.
        /// </summary>
        private void DoSetParam()
        {
            var vm = new FutuSpotOrderParamDlgViewModel();
            ShowDialog<FutuSpotOrderParamDlgView>(vm);
        }

        ICommand _OKDoubleCommand;
        public ICommand OKDoubleCommand
        {
            get
            {
                if (this._OKDoubleCommand == null)
                    _OKDoubleCommand = new DelegateCommand(DoOKDouble);
                return _OKDoubleCommand;
            }
        }

        /// <summary>
        /// Written by GetBaseDiffInfo; FutuLastPrice is written by each quote for the selected
        /// contract. The confirmation dialog and DoSaveBasketHedg read these values.
        /// </summary>
        private double PanKou;
        private double BasketBaseDiff;
        private double NameBaseDiff;
        private double TrackBaseDiff;
        private double FutuLastPrice;

        /// <summary>
        /// Places the paired order: the futures leg plus the selected spot rows. It validates the
        /// form, checks closable lots in the close case, computes base differences, then opens the
        /// confirmation dialog or sends everything directly under one batch number. Afterwards it
        /// clears the fields selected by the clean_* settings.
        /// </summary>
        private void DoOKDouble()
        {
            #region 参数校验及信息收集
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

            // The nullable comparison treats a null price like 0, so both stop here.
            if (FuturesPrice == null || FuturesPrice == 0)
            {
                Alert("请填写合约价格");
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

            // At least one selected row must have a positive price and a sendable size. With the
            // unit (100 when UnitQty is 0), a buy needs one whole unit, so 250 passes and 50
            // fails. A sell also passes with an odd remainder equal to the limit's remainder: 50
            // against MaxNumber 450 passes, since 50 % 100 == 450 % 100.
            if (SelectedSpotBasket.ChooseSpotBaskets.FirstOrDefault(o => o.IsSelected == true && o.OrderPrice > 0 && ((o.Direction == 1 && (((int)o.OrderNumber / (o.UnitQty == 0 ? 100 : o.UnitQty)) > 0)) || (o.Direction == 2 && (((int)o.OrderNumber / (o.UnitQty == 0 ? 100 : o.UnitQty)) > 0 || (o.OrderNumber > 0 && o.OrderNumber % (o.UnitQty == 0 ? 100 : o.UnitQty) == o.MaxNumber % (o.UnitQty == 0 ? 100 : o.UnitQty)))))) == null)
            {
                Alert("所选现货数量与价格不能全部为零");
                return;
            }

            if (IsSelectSell)
            {
                // FreeMargin holds closable lots here, so ordering 3 lots against 2 closable stops
                // with an alert.
                if (FreeMargin < FuturesNum)
                {
                    Alert("期货委托数量不能大于可平数量");
                    return;
                }

                PositionInfoModel pos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo,
                    SelectedFuturesAccount.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? 1 : 2, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);

                // When the released quantity exceeds the four captured quantities, the user must
                // confirm the close warning before the order continues.
                if (pos.Execution_release_qty - (pos.Cur_execution_capture_qty + pos.Cur_order_capture_qty + pos.Pre_execution_capture_qty + pos.Pre_order_capture_qty) > 0)
                {
                    var result = Confirm("该合约与方向存在平今仓可能，平仓将产生较高的费用，是否继续下单？");
                    if (result == false )
                    {
                        return;
                    }
                }
            }

            // Base differences are computed once, from the current quotes, before either path, so
            // the dialog and the saved hedging record use the same figures.
            GetBaseDiffInfo();

            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            #endregion

            // befor_confirm defaults to true. In that case the user reviews the orders in
            // FutuSpotOrderConfirmDlgView instead of this method sending them.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                // OpenClose is 1 for the open choice and 2 for the close choice, and Order_dir
                // follows the mode as in DoFutuOrder. MarginFee is 0 in the close case.
                FutuSpotOrderConfirmModel fut = new FutuSpotOrderConfirmModel() {
                    Product_No = SelectedFuturesAccount.Product_No,
                    AssetAccoNo = SelectedFuturesAccount.AssetAccoNo,
                    Exch_group_No = SelectedFuturesAccount.Exch_group_No, 
                    PriceTypeNo = SelectedHedgeTypeFlag.PriceTypeNo, 
                    StockCode = SelectedContractCode.Contract_code, 
                    StockName = SelectedContractCode.Contract_name, 
                    Exchange_no = SelectedContractCode.Exchange_no,
                    OpenClose = IsSelectBuy ? 1 : 2,
                    Order_dir = IsOpenPosition ? 2 : 1, 
                    Order_qty = FuturesNum,
                    Order_price = FuturesPrice.Value, 
                    MarginFee = IsSelectSell ? 0 : MarginDeposit,
                    OrderMsg = "待确认订单"
                };

                // Numbers the spot lines from 0 as their SendId strings, counting only lines that
                // survive the lot rounding.
                int i = 0;
                List<FutuSpotOrderConfirmModel> Spots = new List<FutuSpotOrderConfirmModel>();
                // Rows with a quantity and a price are flagged IsPopup while the dialog is open,
                // selected or not, which stops NumChangeEvent from repricing them. Only selected
                // rows become dialog lines.
                foreach (var item in SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.OrderNumber > 0 && o.OrderPrice > 0))
                {
                    item.IsPopup = true;
                    if (item.IsSelected)
                    {
                        double TmpOrderNumber = item.OrderNumber;
                        var UnitQty = item.UnitQty == 0 ? 100 : item.UnitQty;

                        // Lot rounding uses the unit (100 when UnitQty is 0). With an integer unit
                        // of 100, a buy of 250 drops to 200. A sell keeps an odd remainder only
                        // when it equals the limit's remainder: 350 against MaxNumber 450 stays
                        // 350, while 320 becomes 300.
                        if (TmpOrderNumber % UnitQty > 0)
                        {
                            if (item.Direction == 1)
                            {
                                TmpOrderNumber = (int)TmpOrderNumber / UnitQty * UnitQty;
                            }
                            else
                            {
                                if (TmpOrderNumber % UnitQty != item.MaxNumber % UnitQty)
                                {
                                    TmpOrderNumber = (int)TmpOrderNumber / UnitQty * UnitQty;
                                }
                            }
                        }

                        // A row that rounds down to 0 is left out of the dialog.
                        if (TmpOrderNumber != 0)
                        {
                            Spots.Add(new FutuSpotOrderConfirmModel() { Product_No = SelectedSpotAccount.Product_No, AssetAccoNo = SelectedSpotAccount.AssetAccoNo, Exch_group_No = SelectedSpotAccount.Exch_group_No, StockCode = item.StockCode, StockName = item.StockName, Exchange_no = item.ExchangeNo, Order_dir = IsOpenPosition ? 1 : 2, Order_qty = TmpOrderNumber, Order_price = item.OrderPrice, SendId = (i++).ToString(), OrderMsg = "待确认订单" });
                        }
                    }
                }

                // The dialog receives both legs, the account names for each side, the basket, the
                // copies, the replacement cash and the four base-difference figures.
                FutuSpotOrderConfirmDlgViewModel vm = new FutuSpotOrderConfirmDlgViewModel(fut, Spots, SelectedFuturesAccount.Product_Name,
                    SelectedFuturesAccount.AssetAccoName, SelectedFuturesAccount.ExchGroupName, SelectedSpotAccount.Product_Name,
                    SelectedSpotAccount.AssetAccoName, SelectedSpotAccount.ExchGroupName, SpotBasket.BasketId, SpotBasket.BasketName, SpotNum, ReplaceCash.Value, PanKou, BasketBaseDiff, NameBaseDiff,TrackBaseDiff);

                ShowDialog<FutuSpotOrderConfirmDlgView>(vm);

                // After the dialog, automatic pricing is turned back on for every row only if the
                // user confirmed. IsPopup is cleared on every row either way.
                foreach (var item in SelectedSpotBasket.ChooseSpotBaskets)
                {
                    if (vm.HaveConfirm)
                    {
                        item.AutoPrice = true;
                    }
                    
                    item.IsPopup = false;
                }

                // The clean settings apply only after a confirmation. Defaults: clean_code false,
                // clean_price false, clean_qty true, clean_spot_qty true.
                if (vm.HaveConfirm)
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
            }
            else
            {
                // One batch number ties the futures order, the spot orders and the hedging record
                // together. A returned 0 stops with an alert. With no operator, the orders go out
                // with batch 0.
                nBatchNo = 0;
                SpotQty = 0;
                if (operatorInfo != null)
                {
                    nBatchNo = operatorInfo.GetOrderBatchNo();
                    if (nBatchNo == 0)
                    {
                        Alert("获取订单批号失败");
                        return;
                    }
                }

                // The count covers the rows that DoSpotOrder will send, plus 1 for the futures
                // order. The hedging record is saved when answers and send failures reach this
                // total.
                TotalCount = SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.OrderNumber > 0 && o.OrderPrice > 0 && o.IsSelected == true).Count() + 1;
                SucessCount = 0;
                FailCount = 0;
                ErrorMsg = "";
                // The futures request goes out before the spot requests. Both use the counters
                // reset just above.
                DoFutuOrder(nBatchNo);
                DoSpotOrder(nBatchNo);                

                foreach (var item in SelectedSpotBasket.ChooseSpotBaskets)
                {
                    item.AutoPrice = true;
                }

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
        }

        /// <summary>
        /// Computes the figures sent with the order: basket and name base differences, their gap,
        /// and PanKou. PanKou compares the futures value at the best book price with the cost of
        /// filling each spot row against the book, per contract unit. Reads the contract and rows,
        /// so a contract must be selected.
        /// </summary>
        private void GetBaseDiffInfo()
        {
            double TransPrice = 0;

            // The contract code is tested with Contains in the order IF, IH, IC, and picks the
            // matching entry of prices. A code matching none leaves TransPrice at 0, so
            // NameBaseDiff equals FutuLastPrice.
            if (SelectedContractCode.Contract_code.Contains("IF") || SelectedContractCode.Contract_code.Contains("if"))
            {
                TransPrice = prices[0];
            }
            else if (SelectedContractCode.Contract_code.Contains("IH") || SelectedContractCode.Contract_code.Contains("ih"))
            {
                TransPrice = prices[1];
            }
            else if (SelectedContractCode.Contract_code.Contains("IC") || SelectedContractCode.Contract_code.Contains("ic"))
            {
                TransPrice = prices[2];
            }

            // Example: futures last 4000 × 1 lot. Rows give Σ LastPrice × ParNumber = 1,190,000,
            // plus cash 10,000, × 1 copy ÷ unit 300 = 4000. So BasketBaseDiff is 4000 − 4000 = 0.
            BasketBaseDiff = FutuLastPrice * FuturesNum - (SelectedSpotBasket.ChooseSpotBaskets.Sum(o => o.LastPrice * o.ParNumber) + ReplaceCash.Value) * SpotNum / SelectedContractCode.Contract_unit;

            NameBaseDiff = FutuLastPrice - TransPrice;

            // The tracking gap is what separates the name difference from the basket difference.
            // With NameBaseDiff 25 and BasketBaseDiff 0 it is 25.
            TrackBaseDiff = NameBaseDiff - BasketBaseDiff;

            double BestBuyPrice = 0;
            double BestSellPrice = 0;
            double NewestPrice = 0;
            double TmpPrice = 0;
            double SumPrice = 0;

            // Without a cached futures quote, the best prices stay 0 and PanKou below uses 0 for
            // the futures side.
            QuotationData md1 = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
            if (md1 != null)
            {
                NewestPrice = md1.futuData.LastPrice;
                BestBuyPrice = md1.futuData.BidPrice1;
                BestSellPrice = md1.futuData.AskPrice1;
            }

            // Each row with a cached quote also gets its IsStop, IsUp and IsDown flags reset from
            // the quote. A row without a quote adds nothing to SumPrice.
            foreach (var item in SelectedSpotBasket.ChooseSpotBaskets)
            {
                TmpPrice = 0;
                QuotationData md = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.ExchangeNo, item.StockCode);
                if (md != null)
                {
                    item.IsStop = false;
                    item.IsUp = false;
                    item.IsDown = false;
                    if (md.stockData.StopFlag == 1)
                    {
                        item.IsStop = true;
                    }
                    else if (md.stockData.NewPrice == md.stockData.UpPrice)
                    {
                        item.IsUp = true;
                    }
                    else if (md.stockData.NewPrice == md.stockData.DownPrice)
                    {
                        item.IsDown = true;
                    }
                    if (item.Direction == 1)
                    {
                        // Cost of filling the order level by level in raw quote units. Example buy
                        // of 500: SellCount1 200 at 10000 and SellCount2 400 at 10010 give 200 ×
                        // 10000 + 300 × 10010 = 5,003,000. A zero price at the filling level falls
                        // back to the next better level, then NewPrice, then PrevClose.
                        if (md.stockData.SellCount1 >= item.OrderNumber)
                        {
                            TmpPrice = item.OrderNumber * ((md.stockData.SellPrice1 != 0) ? md.stockData.SellPrice1 : ((md.stockData.NewPrice != 0) ? md.stockData.NewPrice : md.stockData.PrevClose));
                        }
                        else if (md.stockData.SellCount2 >= item.OrderNumber - md.stockData.SellCount1)
                        {
                            TmpPrice = md.stockData.SellCount1 * md.stockData.SellPrice1 + (item.OrderNumber - md.stockData.SellCount1) * ((md.stockData.SellPrice2 != 0) ? md.stockData.SellPrice2 : ((md.stockData.SellPrice1 != 0) ? md.stockData.SellPrice1 : ((md.stockData.NewPrice != 0) ? md.stockData.NewPrice : md.stockData.PrevClose)));
                        }
                        else if (md.stockData.SellCount3 >= item.OrderNumber - md.stockData.SellCount1 - md.stockData.SellCount2)
                        {
                            TmpPrice = md.stockData.SellCount1 * md.stockData.SellPrice1 + md.stockData.SellCount2 * md.stockData.SellPrice2 + (item.OrderNumber - md.stockData.SellCount1 - md.stockData.SellCount2) * ((md.stockData.SellPrice3 != 0) ? md.stockData.SellPrice3 : ((md.stockData.SellPrice2 != 0) ? md.stockData.SellPrice2 : ((md.stockData.SellPrice1 != 0) ? md.stockData.SellPrice1 : ((md.stockData.NewPrice != 0) ? md.stockData.NewPrice : md.stockData.PrevClose))));
                        }
                        else if (md.stockData.SellCount4 >= item.OrderNumber - md.stockData.SellCount1 - md.stockData.SellCount2 - md.stockData.SellCount3)
                        {
                            TmpPrice = md.stockData.SellCount1 * md.stockData.SellPrice1 + md.stockData.SellCount2 * md.stockData.SellPrice2 + md.stockData.SellCount3 * md.stockData.SellPrice3 + (item.OrderNumber - md.stockData.SellCount1 - md.stockData.SellCount2 - md.stockData.SellCount3) * ((md.stockData.SellPrice4 != 0) ? md.stockData.SellPrice4 : ((md.stockData.SellPrice3 != 0) ? md.stockData.SellPrice3 : ((md.stockData.SellPrice2 != 0) ? md.stockData.SellPrice2 : ((md.stockData.SellPrice1 != 0) ? md.stockData.SellPrice1 : ((md.stockData.NewPrice != 0) ? md.stockData.NewPrice : md.stockData.PrevClose)))));
                        }
                        else
                        {
                            TmpPrice = md.stockData.SellCount1 * md.stockData.SellPrice1 + md.stockData.SellCount2 * md.stockData.SellPrice2 + md.stockData.SellCount3 * md.stockData.SellPrice3 + md.stockData.SellCount4 * md.stockData.SellPrice4 + (item.OrderNumber - md.stockData.SellCount1 - md.stockData.SellCount2 - md.stockData.SellCount3 - md.stockData.SellCount4) * ((md.stockData.SellPrice5 != 0) ? md.stockData.SellPrice5 : ((md.stockData.SellPrice4 != 0) ? md.stockData.SellPrice4 : ((md.stockData.SellPrice3 != 0) ? md.stockData.SellPrice3 : ((md.stockData.SellPrice2 != 0) ? md.stockData.SellPrice2 : ((md.stockData.SellPrice1 != 0) ? md.stockData.SellPrice1 : ((md.stockData.NewPrice != 0) ? md.stockData.NewPrice : md.stockData.PrevClose))))));
                       }
                    }
                    else 
                    {
                        if (md.stockData.BuyCount1 >= item.OrderNumber)
                        {
                            TmpPrice = item.OrderNumber * ((md.stockData.BuyPrice1 != 0) ? md.stockData.BuyPrice1 : ((md.stockData.NewPrice != 0) ? md.stockData.NewPrice : md.stockData.PrevClose));
                        }
                        else if (md.stockData.BuyCount2 >= item.OrderNumber - md.stockData.BuyCount1)
                        {
                            TmpPrice = md.stockData.BuyCount1 * md.stockData.BuyPrice1 + (item.OrderNumber - md.stockData.BuyCount1) * ((md.stockData.BuyPrice2 != 0) ? md.stockData.BuyPrice2 : ((md.stockData.BuyPrice1 != 0) ? md.stockData.BuyPrice1 : ((md.stockData.NewPrice != 0) ? md.stockData.NewPrice : md.stockData.PrevClose)));
                        }
                        else if (md.stockData.BuyCount3 >= item.OrderNumber - md.stockData.BuyCount1 - md.stockData.BuyCount2)
                        {
                            TmpPrice = md.stockData.BuyCount1 * md.stockData.BuyPrice1 + md.stockData.BuyCount2 * md.stockData.BuyPrice2 + (item.OrderNumber - md.stockData.BuyCount1 - md.stockData.BuyCount2) * ((md.stockData.BuyPrice3 != 0) ? md.stockData.BuyPrice3 : ((md.stockData.BuyPrice2 != 0) ? md.stockData.BuyPrice2 : ((md.stockData.BuyPrice1 != 0) ? md.stockData.BuyPrice1 : ((md.stockData.NewPrice != 0) ? md.stockData.NewPrice : md.stockData.PrevClose))));
                        }
                        else if (md.stockData.BuyCount4 >= item.OrderNumber - md.stockData.BuyCount1 - md.stockData.BuyCount2 - md.stockData.BuyCount3)
                        {
                            TmpPrice = md.stockData.BuyCount1 * md.stockData.BuyPrice1 + md.stockData.BuyCount2 * md.stockData.BuyPrice2 + md.stockData.BuyCount3 * md.stockData.BuyPrice3 + (item.OrderNumber - md.stockData.BuyCount1 - md.stockData.BuyCount2 - md.stockData.BuyCount3) * ((md.stockData.BuyPrice4 != 0) ? md.stockData.BuyPrice4 : ((md.stockData.BuyPrice3 != 0) ? md.stockData.BuyPrice3 : ((md.stockData.BuyPrice2 != 0) ? md.stockData.BuyPrice2 : ((md.stockData.BuyPrice1 != 0) ? md.stockData.BuyPrice1 : ((md.stockData.NewPrice != 0) ? md.stockData.NewPrice : md.stockData.PrevClose)))));
                        }
                        else
                        {
                            TmpPrice = md.stockData.BuyCount1 * md.stockData.BuyPrice1 + md.stockData.BuyCount2 * md.stockData.BuyPrice2 + md.stockData.BuyCount3 * md.stockData.BuyPrice3 + md.stockData.BuyCount4 * md.stockData.BuyPrice4 + (item.OrderNumber - md.stockData.BuyCount1 - md.stockData.BuyCount2 - md.stockData.BuyCount3 - md.stockData.BuyCount4) * ((md.stockData.BuyPrice5 != 0) ? md.stockData.BuyPrice5 : ((md.stockData.BuyPrice4 != 0) ? md.stockData.BuyPrice4 : ((md.stockData.BuyPrice3 != 0) ? md.stockData.BuyPrice3 : ((md.stockData.BuyPrice2 != 0) ? md.stockData.BuyPrice2 : ((md.stockData.BuyPrice1 != 0) ? md.stockData.BuyPrice1 : ((md.stockData.NewPrice != 0) ? md.stockData.NewPrice : md.stockData.PrevClose))))));
                        }
                    }

                    // Raw cost is divided by PriceUnit, or by 1000 when PriceUnit is 0, so the
                    // example above adds 5003 to SumPrice.
                    SumPrice += TmpPrice / (md.stockData.PriceUnit == 0 ? 1000 : md.stockData.PriceUnit);
                }
            }

            // Open mode takes bid 1 and close mode ask 1, with the last price when that side is 0.
            // Example: 1 lot at 4001 − (1,195,000 + 10,000) / 300 = 4001 − 4016.67 = −15.67.
            this.PanKou = FuturesNum * (IsOpenPosition ? (BestBuyPrice == 0 ? NewestPrice : BestBuyPrice) : (BestSellPrice == 0 ? NewestPrice : BestSellPrice)) - (SumPrice + ReplaceCash.Value)/SelectedContractCode.Contract_unit;
        }

        /// <summary>
        /// Saves the hedging record for a batch: basket, copies, replacement cash, futures lots,
        /// filled spot quantity and the four figures from GetBaseDiffInfo. It runs when the order
        /// counters complete. A send failure is appended to ErrorMsg and logged.
        /// </summary>
        private void DoSaveBasketHedg(int BatchNo)
        {
            Operator curoperator = OperatorManager.Instance.GetOperatorInfo();

            ReqFuncpubL_17_125DTO reqFunc = new ReqFuncpubL_17_125DTO(curoperator.CommonDTO);
            reqFunc.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqFunc.CommonDTO.function_code);
            reqFunc.co_no = curoperator.CommonDTO.opor_co_no;
            reqFunc.basket_id = SpotBasket == null ? (ulong)(0) : SpotBasket.BasketId;
            reqFunc.basket_name = SpotBasket == null ? "" : SpotBasket.BasketName;
            reqFunc.basket_copies = SpotNum;
            reqFunc.cash_replace_amt = ReplaceCash.Value;
            reqFunc.futu_qty = FuturesNum;
            // SpotQty is the sum of IntTag over the spot requests that have succeeded so far in
            // this batch.
            reqFunc.spot_qty = SpotQty;
            reqFunc.hedging_pankou = this.PanKou;
            reqFunc.basket_base_diff = BasketBaseDiff;
            reqFunc.name_base_diff = NameBaseDiff;
            reqFunc.track_base_diff = TrackBaseDiff;
            reqFunc.comm_trd_type = 2;
            reqFunc.record_batch_no = BatchNo;

            string Error = null;

            if (!curoperator.TradeLogic.AsyncSend(reqFunc, out Error, req_OnSaveBasketReceviedCallBack, 5 * 1000))
            {
                ErrorMsg += "对冲篮子信息保存失败" + Error + Environment.NewLine;
                Logger.Info("期现对冲订单对冲篮子信息保存失败" + Error);
            }
        }

        /// <summary>
        /// Indexed as GetBaseDiffInfo reads it: 0 holds the "000300" quote, 1 holds "000016" and 2
        /// holds "000905", each divided by its PriceUnit.
        /// </summary>
        List<double> prices = new List<double>() { 0, 0, 0 };

        /// <summary>
        /// Detaches itself, then only records a failure. A successful save needs no further action
        /// here.
        /// </summary>
        private void req_OnSaveBasketReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker) 
        {
            req.OnReceviedCallBack -= req_OnSaveBasketReceviedCallBack;

            if (!req.IsSuccess)
            {
                ErrorMsg += "对冲篮子信息保存失败" + req.ErrorInfo + Environment.NewLine;
                Logger.Info("期现对冲订单对冲篮子信息保存失败" + req.ErrorInfo);
            }
        }

        /// <summary>
        /// Failure text collected across the batch's sends and answers. It is shown in one alert
        /// once the counters are complete.
        /// </summary>
        private string ErrorMsg = "";
        
        ICommand _OKFutuCommand;
        public ICommand OKFutuCommand
        {
            get
            {
                if (this._OKFutuCommand == null)
                    _OKFutuCommand = new DelegateCommand(DoOKFutu);
                return _OKFutuCommand;
            }
        }
        /// <summary>
        /// Places the futures leg alone. It runs the same futures checks and base differences as
        /// DoOKDouble, but leaves the spot rows out.
        /// </summary>
        private void DoOKFutu()
        {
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

            if (FuturesPrice == null || FuturesPrice == 0)
            {
                Alert("请填写合约价格");
                return;
            }

            if (FuturesNum == 0)
            {
                Alert("请填写合约手数");
                return;
            }

            if (IsSelectSell)
            {
                if (FreeMargin < FuturesNum)
                {
                    Alert("期货委托数量不能大于可平数量");
                    return;
                }

                PositionInfoModel pos = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo,
                    SelectedFuturesAccount.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? 1 : 2, SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo);

                if (pos.Execution_release_qty - (pos.Cur_execution_capture_qty + pos.Cur_order_capture_qty + pos.Pre_execution_capture_qty + pos.Pre_order_capture_qty) > 0)
                {
                    var result = Confirm("该合约与方向存在平今仓可能，平仓将产生较高的费用，是否继续下单？");
                    if (result == false)
                    {
                        return;
                    }
                }
            }

            GetBaseDiffInfo();

            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();

            if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                FutuSpotOrderConfirmModel fut = new FutuSpotOrderConfirmModel()
                {
                    Product_No = SelectedFuturesAccount.Product_No,
                    AssetAccoNo = SelectedFuturesAccount.AssetAccoNo,
                    Exch_group_No = SelectedFuturesAccount.Exch_group_No,
                    PriceTypeNo = SelectedHedgeTypeFlag.PriceTypeNo,
                    StockCode = SelectedContractCode.Contract_code,
                    StockName = SelectedContractCode.Contract_name,
                    Exchange_no = SelectedContractCode.Exchange_no,
                    OpenClose = IsSelectBuy ? 1 : 2,
                    Order_dir = IsOpenPosition ? 2 : 1,
                    Order_qty = FuturesNum,
                    Order_price = FuturesPrice.Value,
                    MarginFee = IsSelectSell ? 0 : MarginDeposit,
                    OrderMsg = "待确认订单"
                };

                List<FutuSpotOrderConfirmModel> Spots = new List<FutuSpotOrderConfirmModel>();
                // The dialog gets an empty spot list, blank spot account names and zero basket
                // fields. Of the computed figures, only NameBaseDiff is passed.
                FutuSpotOrderConfirmDlgViewModel vm = new FutuSpotOrderConfirmDlgViewModel(fut, Spots, SelectedFuturesAccount.Product_Name,
                    SelectedFuturesAccount.AssetAccoName, SelectedFuturesAccount.ExchGroupName, "", "", "", 0, "", 0, ReplaceCash.Value, 0, 0, NameBaseDiff,0);

                ShowDialog<FutuSpotOrderConfirmDlgView>(vm);

                if (vm.HaveConfirm)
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
            }
            else
            {
                nBatchNo = 0;
                SpotQty = 0;
                if (operatorInfo != null)
                {
                    nBatchNo = operatorInfo.GetOrderBatchNo();
                    if (nBatchNo == 0)
                    {
                        Alert("获取订单批号失败");
                        return;
                    }
                }

                // Only the futures request is counted, so its answer or its send failure completes
                // the batch.
                TotalCount =1;
                SucessCount = 0;
                FailCount = 0;
                ErrorMsg = "";
                DoFutuOrder(nBatchNo);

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
        }

        /// <summary>
        /// Builds and sends the futures order for a batch, then checks whether the batch is
        /// complete. The answer goes to req_OnFutuOrderReceviedCallBack.
        /// </summary>
        private void DoFutuOrder(int BatchNo)
        {
            Operator curoperator = OperatorManager.Instance.GetOperatorInfo();

            ReqFunctdfutuL_4_11DTO reqFunc = new ReqFunctdfutuL_4_11DTO(curoperator.CommonDTO);
            reqFunc.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqFunc.CommonDTO.function_code);
            // Same order_oper_way value as the spot orders in DoSpotOrder.
            reqFunc.order_oper_way = "36";
            reqFunc.hedge_type = SelectedHedgeTypeFlag == null ? 1 : SelectedHedgeTypeFlag.PriceTypeNo;
            reqFunc.exch_group_no = SelectedFuturesAccount.Exch_group_No;
            reqFunc.asset_acco_no = SelectedFuturesAccount.AssetAccoNo;
            reqFunc.exch_no = SelectedContractCode.Exchange_no;
            reqFunc.contrc_code = SelectedContractCode.Contract_code;
            reqFunc.contrc_name = SelectedContractCode.Contract_name;
            // contrc_dir follows the open/close choice of the futures leg, and order_dir follows
            // the mode: 2 in open mode, 1 in close mode.
            reqFunc.contrc_dir = IsSelectBuy ? (int)DirectionType.Buy : (int)DirectionType.Sell;
            reqFunc.order_dir = IsOpenPosition ? 2 : 1;
            reqFunc.order_qty = FuturesNum;
            reqFunc.order_price = FuturesPrice.Value;
            reqFunc.order_batch_no = BatchNo;

            Logger.Info("期现对冲期货订单记录，订单批号：" + reqFunc.order_batch_no + "，合约代码：" + reqFunc.contrc_code +"交易市场："+ reqFunc.exch_no + "，订单方向：" + reqFunc.order_dir + "开平方向" + reqFunc.contrc_dir + "，订单价格：" + reqFunc.order_price + "，订单数量：" + reqFunc.order_qty + "，资产账户：" + reqFunc.asset_acco_no + "，交易组：" + reqFunc.exch_group_no + "，套保标志：" + reqFunc.hedge_type);

            string Error = null;

            // A send that fails at once is counted as a failure here, since no answer will arrive
            // for it.
            if (!curoperator.TradeLogic.AsyncSend(reqFunc, out Error, req_OnFutuOrderReceviedCallBack, 5 * 1000))
            {
                FailCount += 1;
                ErrorMsg += "期货订单下达失败" + Error + Environment.NewLine;
                Logger.Info("期现对冲期货订单下达失败" + Error);
            }

            // The completion check runs here too, because a failed send can finish the batch. In
            // the futures-only case, TotalCount is 1, so one send failure saves the record and
            // shows the alert immediately.
            if ((SucessCount + FailCount) == TotalCount)
            {
                DoSaveBasketHedg(nBatchNo);
            }

            // The alert is raised through Dispatcher.BeginInvoke, only once every request has
            // finished and at least one has failed.
            if (FailCount>0 && TotalCount == (SucessCount + FailCount))
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert(ErrorMsg);
                }), "DoFutuOrder");
            }
        }

        /// <summary>
        /// Detaches itself, counts the answer as success or failure, then saves the record and
        /// alerts when the batch is complete. It uses the shared nBatchNo, which the order command
        /// set before sending.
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
                ErrorMsg += "期货订单下达失败" + req.ErrorInfo + Environment.NewLine;
                Logger.Info("期现对冲期货订单下达失败" + req.ErrorInfo);
            }

            if ((SucessCount + FailCount) == TotalCount)
            {
                DoSaveBasketHedg(nBatchNo);
            }

            if (FailCount > 0 && TotalCount == (SucessCount + FailCount))
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert(ErrorMsg);
                }), "req_OnFutuOrderReceviedCallBack");
            }
        }

        ICommand _OKSpotCommand;
        public ICommand OKSpotCommand
        {
            get
            {
                if (this._OKSpotCommand == null)
                    _OKSpotCommand = new DelegateCommand(DoOKSpot);
                return _OKSpotCommand;
            }
        }
        /// <summary>
        /// Places the spot rows alone. It validates the spot side like DoOKDouble, then opens the
        /// confirmation dialog or sends the selected rows directly.
        /// </summary>
        private void DoOKSpot()
        {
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

            if (SelectedSpotBasket.ChooseSpotBaskets.FirstOrDefault(o => o.IsSelected == true && o.OrderPrice > 0 && ((o.Direction == 1 && (((int)o.OrderNumber / (o.UnitQty == 0 ? 100 : o.UnitQty)) > 0)) || (o.Direction == 2 && (((int)o.OrderNumber / (o.UnitQty == 0 ? 100 : o.UnitQty)) > 0 || (o.OrderNumber > 0 && o.OrderNumber % (o.UnitQty == 0 ? 100 : o.UnitQty) == o.MaxNumber % (o.UnitQty == 0 ? 100 : o.UnitQty)))))) == null)
            {
                Alert("所选现货数量与价格不能全部为零");
                return;
            }

            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                int i = 0;
                List<FutuSpotOrderConfirmModel> Spots = new List<FutuSpotOrderConfirmModel>();
                foreach (var item in SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.OrderNumber > 0 && o.OrderPrice > 0))
                {
                    item.IsPopup = true;
                    if (item.IsSelected)
                    {
                        double TmpOrderNumber = item.OrderNumber;
                        var UnitQty = item.UnitQty == 0 ? 100 : item.UnitQty;

                        if (TmpOrderNumber % UnitQty > 0)
                        {
                            if (item.Direction == 1)
                            {
                                TmpOrderNumber = (int)TmpOrderNumber / UnitQty * UnitQty;
                            }
                            else
                            {
                                if (TmpOrderNumber % UnitQty != item.MaxNumber % UnitQty)
                                {
                                    TmpOrderNumber = (int)TmpOrderNumber / UnitQty * UnitQty;
                                }
                            }
                        }

                        if (TmpOrderNumber != 0)
                        {
                            Spots.Add(new FutuSpotOrderConfirmModel() { Product_No = SelectedSpotAccount.Product_No, AssetAccoNo = SelectedSpotAccount.AssetAccoNo, Exch_group_No = SelectedSpotAccount.Exch_group_No, StockCode = item.StockCode, StockName = item.StockName, Exchange_no = item.ExchangeNo, Order_dir = IsOpenPosition ? 1 : 2, Order_qty = TmpOrderNumber, Order_price = item.OrderPrice, SendId = (i++).ToString(), OrderMsg = "待确认订单" });
                        }
                    }
                }

                // The dialog gets no futures line, blank futures names and zero base-difference
                // figures.
                FutuSpotOrderConfirmDlgViewModel vm = new FutuSpotOrderConfirmDlgViewModel(null, Spots, "", "", "", SelectedSpotAccount.Product_Name,
                    SelectedSpotAccount.AssetAccoName, SelectedSpotAccount.ExchGroupName, SpotBasket.BasketId, SpotBasket.BasketName, SpotNum, ReplaceCash.Value, 0, 0 ,0 ,0);

                ShowDialog<FutuSpotOrderConfirmDlgView>(vm);

                foreach (var item in SelectedSpotBasket.ChooseSpotBaskets)
                {
                    if (vm.HaveConfirm)
                    {
                        item.AutoPrice = true;
                    }

                    item.IsPopup = false;
                }

                if (vm.HaveConfirm)
                {
                    if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_spot_qty", true))
                    {
                        SpotNum = 0;
                    }
                }
            }
            else
            {
                nBatchNo = 0;
                SpotQty = 0;
                if (operatorInfo != null)
                {
                    nBatchNo = operatorInfo.GetOrderBatchNo();
                    if (nBatchNo == 0)
                    {
                        Alert("获取订单批号失败");
                        return;
                    }
                }

                // The base differences are zeroed, so the hedging record saved for a spot-only
                // batch carries zeros for these three figures.
                BasketBaseDiff = 0;
                NameBaseDiff = 0;
                TrackBaseDiff = 0;

                // No futures order is counted here. Validation has already required a selected row
                // with a price and a sendable size, so the count is at least 1.
                TotalCount = SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.OrderNumber > 0 && o.OrderPrice > 0 && o.IsSelected == true).Count();
                SucessCount = 0;
                FailCount = 0;
                ErrorMsg = "";
                DoSpotOrder(nBatchNo);

                foreach (var item in SelectedSpotBasket.ChooseSpotBaskets)
                {
                    item.AutoPrice = true;
                }

                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_spot_qty", true))
                {
                    SpotNum = 0;
                }
            }            
        }

        /// <summary>
        /// Sends one spot order per selected row with a positive size and price, rounding sizes to
        /// whole units as the confirmation path does. It then checks whether the batch is complete.
        /// Answers go to req_OnSpotOrderReceviedCallBack.
        /// </summary>
        private void DoSpotOrder(int BatchNo)
        {
            Operator curoperator = OperatorManager.Instance.GetOperatorInfo();

            // The filter matches the one used to set TotalCount, so the number of requests equals
            // the number counted.
            foreach (var item in SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.OrderNumber > 0 && o.OrderPrice > 0 && o.IsSelected == true).Select(p => p))
            {
                double TmpOrderNumber = item.OrderNumber;
                var UnitQty = item.UnitQty == 0 ? 100 : item.UnitQty;

                // Same lot rounding as the confirmation path. Buys drop to whole units, and sells
                // keep only the odd remainder that equals the limit's remainder.
                if (TmpOrderNumber % UnitQty > 0)
                {
                    if (item.Direction == 1)
                    {
                        TmpOrderNumber = (int)TmpOrderNumber / UnitQty * UnitQty;
                    }
                    else
                    {
                        if (TmpOrderNumber % UnitQty != item.MaxNumber % UnitQty)
                        {
                            TmpOrderNumber = (int)TmpOrderNumber / UnitQty * UnitQty;
                        }
                    }
                }

                ReqFunctdsecuL_4_11DTO reqFunc = new ReqFunctdsecuL_4_11DTO(curoperator.CommonDTO);
                reqFunc.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqFunc.CommonDTO.function_code);
                reqFunc.order_oper_way = "36";
                reqFunc.exch_group_no = SelectedSpotAccount.Exch_group_No;
                reqFunc.asset_acco_no = SelectedSpotAccount.AssetAccoNo;
                reqFunc.exch_no = item.ExchangeNo;
                reqFunc.stock_code = item.StockCode;
                // The row's direction, set by the mode switches, is sent as the order direction.
                reqFunc.order_dir = item.Direction;
                reqFunc.order_qty = TmpOrderNumber;
                reqFunc.order_price = item.OrderPrice;
                reqFunc.order_batch_no = BatchNo;
                // IntTag carries the row's OrderNumber cast to int, before lot rounding. The
                // answer handler adds it to SpotQty.
                reqFunc.IntTag = (int)item.OrderNumber;

                Logger.Info("期现对冲现货订单记录，订单批号：" + reqFunc.order_batch_no + "，证券代码：" + reqFunc.stock_code + "交易市场：" + reqFunc.exch_no + "，订单方向：" + reqFunc.order_dir + "，订单价格：" + reqFunc.order_price + "，订单数量：" + reqFunc.order_qty + "，资产账户：" + reqFunc.asset_acco_no + "，交易组：" + reqFunc.exch_group_no);

                string Error = null;

                if (!curoperator.TradeLogic.AsyncSend(reqFunc, out Error, req_OnSpotOrderReceviedCallBack, 5 * 1000))
                {
                    FailCount += 1;
                    ErrorMsg += "现货订单下达失败" + Error + Environment.NewLine;
                    Logger.Info("期现对冲现货订单下达失败" + Error);
                }
            }

            // When every send fails at once, the counters complete here rather than in a callback.
            if ((SucessCount + FailCount) == TotalCount)
            {
                DoSaveBasketHedg(nBatchNo);
            }

            if (FailCount > 0 && TotalCount == (SucessCount + FailCount))
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert(ErrorMsg);
                }), "DoSpotOrder");
            }
        }

        /// <summary>
        /// Detaches itself, adds IntTag to SpotQty on success, counts the answer, then saves the
        /// record and alerts when the batch is complete.
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;

            if (req.IsSuccess)
            {
                SpotQty += req.IntTag;
                SucessCount++;
            }
            else
            {
                FailCount++;
                ErrorMsg += "现货订单下达失败" + req.ErrorInfo + Environment.NewLine;
                Logger.Info("期现对冲现货订单下达失败" + req.ErrorInfo);
            }

            if ((SucessCount + FailCount) == TotalCount)
            {
                DoSaveBasketHedg(nBatchNo);
            }

            if (FailCount > 0 && TotalCount == (SucessCount + FailCount))
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert(ErrorMsg);
                }), "req_OnSpotOrderReceviedCallBack");
            }
        }

        /// <summary>
        /// Batch counters shared by the order methods and their callbacks. The order commands reset
        /// them before sending, and a batch completes when SucessCount + FailCount equals
        /// TotalCount.
        /// </summary>
        private int TotalCount = 0;
        private int SucessCount = 0;
        private int FailCount = 0;
        private int nBatchNo = 0;
        private int SpotQty = 0;

        #endregion

        /// <summary>
        /// Quotes for the selected contract update FutuLastPrice and, once after each selection,
        /// set the auto price. Every other quote recalculates the futures account and updates
        /// prices when it is one of the three fixed SH codes.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (SelectedContractCode != null && obj != null && obj.Code == SelectedContractCode.Contract_code && obj.ExchangeNo == SelectedContractCode.Exchange_no)
            {
                // Stored on every matching quote. GetBaseDiffInfo uses it as the futures side of
                // both base differences.
                FutuLastPrice = obj.futuData.LastPrice;

                if (autoPrice)
                {
                    double initPrice = obj.futuData.LastPrice;

                    // The configuration key follows the mode: open mode reads sell_price_type and
                    // close mode reads buy_price_type, as the direction setters do.
                    string priceType = ConfigCenter.Instance.GetConfigStr(configtype, IsOpenPosition ? "sell_price_type" : "buy_price_type");

                    if (string.IsNullOrWhiteSpace(priceType))
                    {
                        // When no price type is configured, the open side takes bid 1 and the
                        // close side ask 1, as the direction setters do; a zero side keeps the last price.
                        initPrice = IsOpenPosition ? (obj.futuData.BidPrice1 < 0.00001 ? obj.futuData.LastPrice : obj.futuData.BidPrice1) : (obj.futuData.AskPrice1 < 0.00001 ? obj.futuData.LastPrice : obj.futuData.AskPrice1);
                    }
                    else if (priceType == "1")
                    {
                        if (obj.futuData.BidPrice1 > 0.00001)
                        {
                            initPrice = obj.futuData.BidPrice1;
                        }
                    }
                    else if (priceType == "2")
                    {
                        if (obj.futuData.AskPrice1 > 0.00001)
                        {
                            initPrice = obj.futuData.AskPrice1;
                        }
                    }

                    // Same deviation, step rounding and limit clamping as the direction setters. A
                    // deviation of 0.5 moves 4000 to 4020 before rounding.
                    initPrice = initPrice * (100 + FutuPriceDeviation) / 100;
                    initPrice = Math.Round(initPrice / SelectedContractCode.Step_price, 0) * SelectedContractCode.Step_price;

                    if (initPrice > obj.futuData.UpperLimitPrice)
                    {
                        initPrice = obj.futuData.UpperLimitPrice;
                    }

                    if (initPrice < obj.futuData.LowerLimitPrice)
                    {
                        initPrice = obj.futuData.LowerLimitPrice;
                    }

                    FuturesPrice = initPrice;
                    // Cleared after one use, so later quotes leave a price the user has edited
                    // alone.
                    autoPrice = false;
                }
            }
            else
            {
                // Any quote that is not for the selected contract lands here, including the three
                // fixed codes. Each one reruns CalcFutuAmt on the selected futures account.
                if (SelectedFuturesAccount != null)
                {
                    SelectedFuturesAccount.CalcFutuAmt();
                }

                // Prices are divided by PriceUnit, or by 1000 when it is 0, and stored in the
                // prices slot that GetBaseDiffInfo reads for the matching contract code.
                if (obj.Code == "000300" && obj.ExchangeNo == (int)ExchangeNo.SH)
                {
                    prices[0] = (double)obj.stockData.NewPrice / (double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
                }

                if (obj.Code == "000016" && obj.ExchangeNo == (int)ExchangeNo.SH)
                {
                    prices[1] = (double)obj.stockData.NewPrice / (double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
                }

                if (obj.Code == "000905" && obj.ExchangeNo == (int)ExchangeNo.SH)
                {
                    prices[2] = (double)obj.stockData.NewPrice / (double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
                }
            }
        }
    }    
}
