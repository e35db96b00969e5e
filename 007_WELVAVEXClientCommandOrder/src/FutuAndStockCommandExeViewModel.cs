/*
 * Runs one paired futures-and-spot-basket instruction in a WPF view model: a
 * DoubleClickCommandEventArg loads the instruction's accounts, contract, basket, remaining and
 * total quantities, directions and price, and the property setters then recompute derived values
 * such as the margin estimate, per-stock order quantities and available funds. Quote callbacks
 * through IQuotaCallBack supply the contract's last price, a one-shot automatic price and three
 * index prices, which GetBaseDiffInfo turns into basis and order-book cost figures. The OK
 * commands either open a confirmation dialog or save a hedge record and send futures and spot
 * order requests under one order batch number. Quantity entries go through FuturesQtyNum and
 * SpotQtyNum before reaching FuturesNum and SpotNum. The constructor subscribes to data-center
 * events and quotes, and UnInit must remove those subscriptions.
 */
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using System.Collections.ObjectModel;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Windows.Input;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Commom.Enums;
using System.Windows;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.LogHelper;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// 期投下指令视图ViewModel
    /// </summary>
    public class FutuAndStockCommandExeViewModel : LDWindowViewModel, Commom.Interface.IQuotaCallBack
    {
        #region 初始化
        /// <summary>
        /// Border style for the panel. The IsOpenPosition and IsEveningUp setters assign it, and
        /// SelectionDoubleClick can override it afterwards from the instruction's directions.
        /// </summary>
        System.Windows.Style backgroundBrush;
        public System.Windows.Style BackgroundBrush
        {
            get { return backgroundBrush; }
            set { SetProperty(ref backgroundBrush, value); }
        }

        bool isOpenPosition;
        /// <summary>
        /// IsOpenPosition and IsEveningUp are kept mutually exclusive. Setting either one to true
        /// clears the other and swaps style, labels and stock limits. Setting false changes only
        /// the flag. The change guard stops the two setters from calling each other endlessly.
        /// </summary>
        public bool IsOpenPosition
        {
            get { return isOpenPosition; }
            set
            {
                if (isOpenPosition != value)
                {
                    SetProperty(ref isOpenPosition, value);
                    if (value)
                    {
                        // Clearing IsEveningUp here does nothing beyond resetting the flag,
                        // because that setter only acts on true.
                        IsEveningUp = false;
                        BackgroundBrush = LDStyle.BuyBorderStock;
                        // FindResource needs Application.Current, so this view model has to be
                        // created inside a running WPF application; the constructor sets
                        // IsOpenPosition to true.
                        ButtonStyle = (System.Windows.Style)System.Windows.Application.Current.FindResource("BuyButtonStyle");
                        // These are the opening-side labels for the double, futures and spot
                        // buttons. IsEveningUp swaps in the closing-side labels.
                        DoubleButtonText = "建双边";
                        FuturesButtonText = "建期货";
                        SpotButtonText = "建现货";

                        // The constructor creates ChooseSpotBaskets before it first sets
                        // IsOpenPosition, because this loop dereferences SelectedSpotBasket.
                        if (this.SelectedSpotBasket.ChooseSpotBaskets != null)
                        {
                            foreach (var item in this.SelectedSpotBasket.ChooseSpotBaskets)
                            {
                                // Every chosen stock is marked direction 1 and given no upper
                                // limit, since opening is not capped by existing holdings.
                                item.Direction = 1;
                                item.MaxNumber = double.MaxValue;
                            }
                        }
                    }
                }
            }
        }

        bool isEveningUp;
        /// <summary>
        /// This is the closing counterpart of IsOpenPosition. Each chosen stock gets direction 2
        /// and is capped by its holding in the selected spot account.
        /// </summary>
        public bool IsEveningUp
        {
            get { return isEveningUp; }
            set
            {
                if (isEveningUp != value)
                {
                    SetProperty(ref isEveningUp, value);
                    if (value)
                    {
                        IsOpenPosition = false;
                        BackgroundBrush = LDStyle.SellBorderStock;
                        ButtonStyle = (System.Windows.Style)System.Windows.Application.Current.FindResource("SellButtonStyle");
                        DoubleButtonText = "平双边";
                        FuturesButtonText = "平期货";
                        SpotButtonText = "平现货";

                        if (this.SelectedSpotBasket.ChooseSpotBaskets != null)
                        {
                            foreach (var item in this.SelectedSpotBasket.ChooseSpotBaskets)
                            {
                                item.Direction = 2;
                                // The cap is Order_available_qty of the matching stock position,
                                // or 0 when there is no spot account or no matching position. For
                                // example, a holding with 1,200 shares orderable gives MaxNumber
                                // 1,200.
                                item.MaxNumber = GetStockPositionInfo(item.StockCodeNo) == null ? 0 : GetStockPositionInfo(item.StockCodeNo).Order_available_qty;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the first stock position with the same stock code number, exchange group and asset
        /// account as the selected spot account. The product number is not compared. It returns
        /// null when no spot account is selected or nothing matches.
        /// </summary>
        private StockPositionInfoModel GetStockPositionInfo(int StockCodeNo)
        {
            if (this.SelectedSpotAccount == null)
            {
                return null;
            }
            return TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(p =>
                p.StockCodeNo == StockCodeNo && p.Exch_group_No == this.SelectedSpotAccount.Exch_group_No &&
                p.AssetAccoNo == this.SelectedSpotAccount.AssetAccoNo);
        }

        bool _IsSelectBuy;
        /// <summary>
        /// This setter has no change guard, so assigning true again refreshes the display. True
        /// clears IsSelectSell and shows available margin in yuan with two decimals, read from the
        /// selected futures account or 0. False only stores the flag.
        /// </summary>
        public bool IsSelectBuy
        {
            get { return _IsSelectBuy; }
            set
            {
                SetProperty(ref _IsSelectBuy, value);
                if (value)
                {
                    // Assigning false to IsSelectSell only stores the flag, so the display set up
                    // below is not overwritten.
                    IsSelectSell = false;

                    AvailText = "可用保证金";
                    FreeMarginUnit = "元";
                    FreeMarginNDD = 2;
                    FreeMargin = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.Available;
                }
            }
        }

        bool _IsSelectSell;
        /// <summary>
        /// True switches the display to closable lots with no decimals. It starts FreeMargin at 0
        /// and then fills it from the matching futures position when both an account and a contract
        /// are selected.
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
                    FreeMargin = 0;
                    FreeMarginUnit = "手";
                    FreeMarginNDD = 0;

                    if (SelectedFuturesAccount != null && SelectedContractCode != null)
                    {
                        // The position is matched on account, exchange group, contract, exchange,
                        // long/short type (1 when IsOpenPosition, otherwise 2) and HedgeType. The
                        // position callbacks further down apply the same criteria, so HedgeType
                        // and the contract must be set before IsSelectSell for the lookup to hit.
                        PositionInfoModel pm = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo, SelectedFuturesAccount.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? 1 : 2, HedgeType);
                        // With no matching position the display shows 0 closable lots rather than
                        // the previous account's figure.
                        FreeMargin = pm == null ? 0 : new PositionInfo(pm).CanCloseVolume;
                    }
                }
            }
        }

        string _AvailText;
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

        string _BtnDirectionText;
        /// <summary>
        /// Button caption chosen by SelectionDoubleClick from the four ContrcDir and OrderDir
        /// combinations; other combinations keep the previous caption.
        /// </summary>
        public string BtnDirectionText
        {
            get { return _BtnDirectionText; }
            set { SetProperty(ref _BtnDirectionText, value); }
        }

        string _FutuDirBtnTag;
        /// <summary>
        /// Set to "buy" when the instruction's OrderDir is 1 and to "sell" when it is 2. Any other
        /// value keeps the previous tag.
        /// </summary>
        public string FutuDirBtnTag
        {
            get { return _FutuDirBtnTag; }
            set { SetProperty(ref _FutuDirBtnTag, value); }
        }

        string _FreeMarginUnit;
        /// <summary>
        /// Unit shown after FreeMargin: yuan in buy mode, lots in sell mode.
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

        int _FreeMarginNDD;
        /// <summary>
        /// Number of decimals shown for FreeMargin: 2 for a margin amount, 0 for a lot count.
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

        ObservableCollection<HedgingCombinationModel> _HedgingCombinationList = new ObservableCollection<HedgingCombinationModel>();
        /// <summary>
        /// Replaced as a whole by the hedging-combination callback. It is not edited in place.
        /// </summary>
        public ObservableCollection<HedgingCombinationModel> HedgingCombinationList
        {
            get { return _HedgingCombinationList; }
            set { SetProperty(ref _HedgingCombinationList, value); }
        }

        HedgingCombinationModel _SelectedHedgingCombination;
        /// <summary>
        /// A non-null selection refreshes AvailableAmount and each chosen stock's MaxNumber, using
        /// the same rule as IsOpenPosition and IsEveningUp. When LinkHold is on, it also publishes
        /// the current accounts.
        /// </summary>
        public HedgingCombinationModel SelectedHedgingCombination
        {
            get { return _SelectedHedgingCombination; }
            set
            {
                SetProperty(ref _SelectedHedgingCombination, value);
                if (value != null)
                {
                    AvailableAmount = this.SelectedSpotAccount == null ? 0 : this.SelectedSpotAccount.Available;

                    if (this.SelectedSpotBasket.ChooseSpotBaskets != null)
                    {
                        foreach (var item in this.SelectedSpotBasket.ChooseSpotBaskets)
                        {
                            // When opening, the cap is unlimited. When closing, the cap is the
                            // orderable holding, or 0 when there is no holding.
                            item.MaxNumber = IsOpenPosition ? double.MaxValue : GetStockPositionInfo(item.StockCodeNo) == null ? 0 : GetStockPositionInfo(item.StockCodeNo).Order_available_qty;
                        }
                    }

                    // LinkHold stays false until DoSetParam reads the link_hold setting from a
                    // confirmed parameter dialog.
                    if (this.LinkHold)
                    {
                        // For a missing side, the account fields are 0 and the matching
                        // IsFutuNotLinkHold or IsSpotNotLinkHold flag is true.
                        this.EventAggregator.GetEvent<PubSubEvent<ChangedCommandOrderAccountEventArg>>().Publish(new ChangedCommandOrderAccountEventArg
                        {
                            FutuProductNo = this.SelectedFuturesAccount == null ? 0 : this.SelectedFuturesAccount.Product_No,
                            FutuAccountNo = this.SelectedFuturesAccount == null ? 0 : this.SelectedFuturesAccount.AssetAccoNo,
                            FutuExchangeGroupNo = this.SelectedFuturesAccount == null ? 0 : this.SelectedFuturesAccount.Exch_group_No,
                            IsFutuNotLinkHold = this.SelectedFuturesAccount == null,
                            SpotProductNo = this.SelectedSpotAccount == null ? 0 : this.SelectedSpotAccount.Product_No,
                            SpotAccountNo = this.SelectedSpotAccount == null ? 0 : this.SelectedSpotAccount.AssetAccoNo,
                            SpotExchangeGroupNo = this.SelectedSpotAccount == null ? 0 : this.SelectedSpotAccount.Exch_group_No,
                            IsSpotNotLinkHold = this.SelectedSpotAccount == null
                        });
                    }
                }
            }
        }

        ObservableCollection<AccountModel> _FuturesAccountList = new ObservableCollection<AccountModel>();
        public ObservableCollection<AccountModel> FuturesAccountList
        {
            get
            { return _FuturesAccountList; }
            set
            {
                if (_FuturesAccountList != value)
                {
                    SetProperty(ref _FuturesAccountList, value);
                }
            }
        }

        AccountModel _SelectedFuturesAccount;
        /// <summary>
        /// Choosing an account does not refresh FreeMargin; IsSelectBuy, IsSelectSell and the
        /// account and position callbacks do that. The null check sits outside the change guard, so
        /// assigning null always zeroes FreeMargin.
        /// </summary>
        public AccountModel SelectedFuturesAccount
        {
            get
            { return _SelectedFuturesAccount; }
            set
            {
                if (_SelectedFuturesAccount != value)
                {
                    SetProperty(ref _SelectedFuturesAccount, value);
                }

                if (value == null)
                {
                    this.FreeMargin = 0;
                }
            }
        }

        ObservableCollection<ContractPriceType> _HedgeTypeFlagList = new ObservableCollection<ContractPriceType>();
        /// <summary>
        /// Filled once by GetHedgeTypeFlagList with three entries.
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

        private ContractPriceType _SelectedHedgeTypeFlag;
        /// <summary>
        /// Defaults to the entry with PriceTypeNo 1. The HedgeType integer sent in requests is a
        /// separate property that the instruction sets.
        /// </summary>
        public ContractPriceType SelectedHedgeTypeFlag
        {
            get { return _SelectedHedgeTypeFlag; }
            set
            {
                if (_SelectedHedgeTypeFlag != value)
                {
                    SetProperty(ref _SelectedHedgeTypeFlag, value);
                }
            }
        }

        String _FutuAccountName;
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

        double _FreeMargin;
        /// <summary>
        /// Holds either available margin in yuan or closable lots, depending on which of
        /// IsSelectBuy and IsSelectSell was last set to true.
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

        ObservableCollection<AccountModel> _SpotAccountList = new ObservableCollection<AccountModel>();
        public ObservableCollection<AccountModel> SpotAccountList
        {
            get
            { return _SpotAccountList; }
            set
            {
                if (_SpotAccountList != value)
                {
                    SetProperty(ref _SpotAccountList, value);
                }
            }
        }

        AccountModel _SelectedSpotAccount;
        /// <summary>
        /// A changed selection also refreshes AvailableAmount from the account's Available value,
        /// or 0 when the selection is null.
        /// </summary>
        public AccountModel SelectedSpotAccount
        {
            get
            { return _SelectedSpotAccount; }
            set
            {
                if (_SelectedSpotAccount != value)
                {
                    SetProperty(ref _SelectedSpotAccount, value);
                    AvailableAmount = value == null ? 0 : value.Available;
                }
            }
        }

        String _SpotAccountName;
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

        double _AvailableAmount;
        /// <summary>
        /// Available funds of the spot account, refreshed by selection changes and the
        /// stock-account callbacks.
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

        /// <summary>
        /// One-shot flag armed by SelectedContractCode. The next quote for that contract sets
        /// FuturesPrice once and then clears the flag, so later quotes do not overwrite a price the
        /// user has typed.
        /// </summary>
        bool autoPrice = false;

        ContractCodeInfo selectedContractCode;
        /// <summary>
        /// There is no change guard, so assigning the same contract again subscribes again and
        /// re-arms autoPrice.
        /// </summary>
        public ContractCodeInfo SelectedContractCode
        {
            get
            {
                return selectedContractCode;
            }

            set
            {
                SetProperty(ref selectedContractCode, value);
                if (SelectedContractCode != null)
                {
                    // FuturesPrice is reset to 0 before the new precision is applied. Until a
                    // quote arrives, the margin estimate falls back to the last cached quote.
                    FuturesPrice = 0;
                    // The price step and precision come from the contract. Later FuturesPrice
                    // assignments are rounded to this precision.
                    FutuPriceStepValue = SelectedContractCode.Step_price;
                    FutuPriceDecimal = SelectedContractCode.Precision;
                    autoPrice = true;
                    // Quotes for the contract arrive in OnQuotationRecevied. RemoveSubQuotation in
                    // UnInit drops this subscription along with the index ones.
                    QuotationDataCenter.Instance.SubQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code, this);
                }
                else
                {
                    // Only the label is cleared here. MarginLevel keeps its old value until the
                    // next margin request succeeds.
                    MarginLevelStr = "";
                }
            }
        }

        void GetMarginLevel()
        {
            if (SelectedContractCode == null)
            {
                return;
            }
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_18_303DTO MarginLevelReq = new ReqFuncpubL_18_303DTO(item.CommonDTO);
            MarginLevelReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(MarginLevelReq.CommonDTO.function_code);
            // With no futures account selected, asset account 0 is sent.
            MarginLevelReq.asset_acco_no = this.SelectedFuturesAccount == null ? 0 : this.SelectedFuturesAccount.AssetAccoNo;
            MarginLevelReq.contrc_code_no = SelectedContractCode.Contrc_code_no;
            MarginLevelReq.contrc_type = SelectedContractCode.Contrc_type;
            MarginLevelReq.exch_no = SelectedContractCode.Exchange_no;
            MarginLevelReq.hedge_type = HedgeType;

            // contrc_dir is always sent as 1 here, whatever ContrcDir holds.
            MarginLevelReq.contrc_dir = 1;
            // Buy mode gives 2 when opening and 1 when closing; sell mode gives the reverse. For
            // example, IsSelectBuy true with IsOpenPosition false gives order_dir 1.
            MarginLevelReq.order_dir = IsSelectBuy ? (IsOpenPosition ? 2 : 1) : (IsOpenPosition ? 1 : 2);

            string ErrorInfo;
            // AsyncSend returns false with ErrorInfo filled when the request cannot be sent. That
            // text goes to the message log. The last argument, 5000, is the timeout passed to the
            // trade logic.
            if (!item.TradeLogic.AsyncSend(MarginLevelReq, out ErrorInfo, req_OnGetMarginLevelReceviedCallBack, 5000))
            {
                MessageLogCenter.Instance.AddErrorMessage(ErrorInfo);
            }
        }

        void req_OnGetMarginLevelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaching the handler first means a later reply on the same request object does not
            // run this code again. Every callback in this class follows the same pattern.
            req.OnReceviedCallBack -= req_OnGetMarginLevelReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncpubL_18_303Model> l = FeeFutuClient.GetFuncpubL_18_303Models(req, unpacker);
                // Only the first returned row is used. An empty result leaves MarginLevel
                // unchanged.
                if (l.Count > 0)
                {
                    MarginLevel = l[0].margin_ratio;
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage("获取保证金比例失败" + req.ErrorInfo);
            }
        }

        string codeText;
        public string CodeText
        {
            get
            {
                return codeText;
            }

            set
            {
                SetProperty(ref codeText, value);
            }
        }

        double _MarginLevel;
        /// <summary>
        /// Setting the ratio updates the percent label and the margin estimate. For example, 0.12
        /// with format "p0" shows as 12%.
        /// </summary>
        public double MarginLevel
        {
            get { return _MarginLevel; }
            set
            {
                SetProperty(ref _MarginLevel, value);

                if (SelectedContractCode != null)
                {
                    MarginLevelStr = "保证金比例：" + MarginLevel.ToString("p0");

                    // The estimate is price × lots × contract unit × ratio. For example, 4000 × 2
                    // × 300 × 0.12 = 288,000. Unlike the FuturesPrice setter, this path does not
                    // fall back to the last quote, so a zero price gives 0.
                    MarginDeposit = FuturesPrice.Value * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                }
                else
                {
                    MarginLevelStr = "";
                    MarginDeposit = 0;
                }
            }
        }

        string _MarginLevelStr;
        public string MarginLevelStr
        {
            get { return _MarginLevelStr; }
            set
            {
                SetProperty(ref _MarginLevelStr, value);
            }
        }

        private double? _FuturesPrice = 0;
        /// <summary>
        /// Nullable so the view can bind an empty box, but the setter reads value.Value, so callers
        /// pass a number.
        /// </summary>
        public double? FuturesPrice
        {
            get { return _FuturesPrice; }
            set
            {
                // Rounds to the contract precision before comparing. For example, 3821.456 with
                // FutuPriceDecimal 1 becomes 3821.5, and an input that rounds to the current value
                // changes nothing.
                value = Math.Round(value.Value, FutuPriceDecimal);
                if (_FuturesPrice != value)
                {
                    SetProperty(ref _FuturesPrice, value);
                    if (SelectedContractCode != null)
                    {
                        // A price below 0.00001 counts as no price. The estimate then uses the
                        // last cached quote instead of zero.
                        if (FuturesPrice != null && FuturesPrice < 0.00001)
                        {
                            Commom.Extensions.QuotationData qd = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
                            if (qd != null)
                            {
                                MarginDeposit = qd.futuData.LastPrice * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                                if (SelectedFuturesAccount != null)
                                {
                                    // The estimate is adjusted by the account's
                                    // Comm_No_Limit_Price_Ratio: lowered when opening and raised
                                    // when closing. For example, 4000 × 1 × 300 × 0.1 = 120,000;
                                    // with a ratio of 0.02 while opening it becomes 120,000 × 0.98
                                    // = 117,600.
                                    MarginDeposit = MarginDeposit * (1 + SelectedFuturesAccount.Comm_No_Limit_Price_Ratio * (IsOpenPosition ? -1 : 1));
                                }
                            }
                            else
                            {
                                // With no cached quote for the contract, the estimate falls to 0
                                // rather than keeping a stale figure.
                                MarginDeposit = 0;
                            }
                        }
                        else
                        {
                            // An explicit price uses the plain product with no account ratio.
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

        double _FutuPriceStepValue = 0.01;
        /// <summary>
        /// Increment used by the price input. The contract's Step_price replaces the default.
        /// </summary>
        public double FutuPriceStepValue
        {
            get { return _FutuPriceStepValue; }
            set { this.SetProperty(ref _FutuPriceStepValue, value); }
        }

        int _FutuPriceDecimal = 3;
        /// <summary>
        /// Decimals for FuturesPrice. The default 3 is replaced by the contract's Precision when a
        /// contract is selected.
        /// </summary>
        public int FutuPriceDecimal
        {
            get { return _FutuPriceDecimal; }
            set { this.SetProperty(ref _FutuPriceDecimal, value); }
        }

        /// <summary>
        /// Total lots of the loaded instruction. FuturesQtyNum uses it in percent-of-total mode.
        /// </summary>
        double totalFuturesNum;

        double _FuturesNum;
        /// <summary>
        /// Lots to send. Values above FutuRemainNum are cut down to the remaining lots, and each
        /// assignment recomputes MarginDeposit without the last-quote fallback.
        /// </summary>
        public double FuturesNum
        {
            get { return _FuturesNum; }
            set
            {
                if (_FuturesNum != value)
                {
                    SetProperty(ref _FuturesNum, value);
                }

                // Before any instruction is loaded, FutuRemainNum is 0, so every positive entry is
                // clamped to 0.
                if (FuturesNum <= FutuRemainNum)
                {
                    if (SelectedContractCode != null)
                    {
                        MarginDeposit = FuturesPrice.Value * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                    }
                    else
                    {
                        MarginDeposit = 0;
                    }
                }
                else
                {
                    // The over-limit value has already been stored and notified. This assignment
                    // re-enters the setter with the truncated limit; for example, 8 requested with
                    // 5 remaining becomes 5, and the deposit is computed in both the nested and
                    // the outer call.
                    FuturesNum = (long)FutuRemainNum;
                    if (SelectedContractCode != null)
                    {
                        MarginDeposit = FuturesPrice.Value * FuturesNum * SelectedContractCode.Contract_unit * MarginLevel;
                    }
                    else
                    {
                        MarginDeposit = 0;
                    }
                }
            }
        }

        int _ContrcDir;
        /// <summary>
        /// Instruction's contract direction. 1 or 2 picks the button caption and buy or sell
        /// display, and 1 makes the confirmation show the margin estimate.
        /// </summary>
        public int ContrcDir
        {
            get { return _ContrcDir; }
            set { SetProperty(ref _ContrcDir, value); }
        }

        int _OrderDir;
        /// <summary>
        /// Instruction's order direction. SelectionDoubleClick maps 1 to closing mode and 2 to
        /// opening mode, and it also selects which price-type setting is read.
        /// </summary>
        public int OrderDir
        {
            get { return _OrderDir; }
            set { SetProperty(ref _OrderDir, value); }
        }

        int _SpotDirection;
        /// <summary>
        /// Spot order direction. 1 (buy) rounds per-stock quantities down to the stock's minimum
        /// unit; any other value sends the exact remainder.
        /// </summary>
        public int SpotDirection
        {
            get { return _SpotDirection; }
            set { SetProperty(ref _SpotDirection, value); }
        }

        int _HedgeType = 1;
        /// <summary>
        /// Hedge type sent with futures orders and margin requests, and compared with a position's
        /// HedgeFlag. It defaults to 1 until an instruction sets it.
        /// </summary>
        public int HedgeType
        {
            get { return _HedgeType; }
            set { SetProperty(ref _HedgeType, value); }
        }

        int _CommandBatchNo;
        /// <summary>
        /// Batch number of the loaded instruction. Futures commands are looked up by comm_batch_no
        /// and stock commands by Batch_no with this value.
        /// </summary>
        public int CommandBatchNo
        {
            get { return _CommandBatchNo; }
            set { SetProperty(ref _CommandBatchNo, value); }
        }

        ObservableCollection<BasketModel> _SpotBasketList = new ObservableCollection<BasketModel>();
        /// <summary>
        /// Replaced as a whole by the basket-list callback. Baskets that are filtered out never
        /// appear here.
        /// </summary>
        public ObservableCollection<BasketModel> SpotBasketList
        {
            get { return _SpotBasketList; }
            set { SetProperty(ref _SpotBasketList, value); }
        }

        BasketModel _SpotBasket;
        /// <summary>
        /// There is no change guard, so every non-null assignment, including the same basket again,
        /// starts a new constituent fetch. Null publishes a null selection so listeners can clear
        /// their view.
        /// </summary>
        public BasketModel SpotBasket
        {
            get { return _SpotBasket; }
            set
            {
                SetProperty(ref _SpotBasket, value);
                if (value != null)
                {
                    GetSpotBasket();
                }
                else
                {
                    this.EventAggregator.GetEvent<PubSubEvent<SelectedCommandOrderSpotBasketEventArg>>().Publish(null);
                }
            }
        }

        double? _ReplaceCash = 0;
        /// <summary>
        /// Null is stored as 0, so the many .Value reads of ReplaceCash always have a number. Each
        /// assignment publishes the new amount, even when it is unchanged.
        /// </summary>
        public double? ReplaceCash
        {
            get { return _ReplaceCash; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty(ref _ReplaceCash, value);
                this.EventAggregator.GetEvent<PubSubEvent<ChangeOrderReplaceCashEventArg>>().Publish(new ChangeOrderReplaceCashEventArg
                {
                    ReplaceCash = this.ReplaceCash.Value
                });

            }
        }

        ObservableCollection<ContractPriceType> _SpotPriceTypeList = new ObservableCollection<ContractPriceType>();
        public ObservableCollection<ContractPriceType> SpotPriceTypeList
        {
            get { return _SpotPriceTypeList; }
            set { SetProperty(ref _SpotPriceTypeList, value); }
        }

        ContractPriceType _SpotPriceType;
        /// <summary>
        /// The published event reads PriceTypeNo, so callers assign a non-null entry. The event
        /// carries the type number together with the current deviation.
        /// </summary>
        public ContractPriceType SpotPriceType
        {
            get { return _SpotPriceType; }
            set
            {
                SetProperty(ref _SpotPriceType, value);
                this.EventAggregator.GetEvent<PubSubEvent<SelectedOrderSpotPriceTypeEventArg>>().Publish(new SelectedOrderSpotPriceTypeEventArg
                {
                    SpotPriceType = this.SpotPriceType.PriceTypeNo,
                    SpotPriceDeviation = this.SpotPriceDeviation
                });
            }
        }

        double _SpotPriceDeviation;
        /// <summary>
        /// Publishes only when the value changes. It reads SpotPriceType, which
        /// GetSpotPriceTypeList sets in the constructor before any deviation is assigned.
        /// </summary>
        public double SpotPriceDeviation
        {
            get { return _SpotPriceDeviation; }
            set
            {
                if (_SpotPriceDeviation != value)
                {
                    SetProperty(ref _SpotPriceDeviation, value);

                    this.EventAggregator.GetEvent<PubSubEvent<SelectedOrderSpotPriceTypeEventArg>>().Publish(new SelectedOrderSpotPriceTypeEventArg
                    {
                        SpotPriceType = this.SpotPriceType.PriceTypeNo,
                        SpotPriceDeviation = this.SpotPriceDeviation
                    });
                }
            }
        }

        /// <summary>
        /// Shared event argument that is re-published as the same instance. ChooseSpotBaskets holds
        /// the filtered rows that are shown and ordered, and tmpList holds every row that has an
        /// active command.
        /// </summary>
        public SelectedCommandOrderSpotBasketEventArg SelectedSpotBasket = new SelectedCommandOrderSpotBasketEventArg();

        public SelectedOrderSpotPriceTypeEventArg SelectedOrderSpotPriceType = new SelectedOrderSpotPriceTypeEventArg();

        /// <summary>
        /// Filter flags for halted, limit-up and limit-down stocks. All three start false, so
        /// nothing is filtered until StockBasketViewOrderSelect replaces this object.
        /// </summary>
        private StockBasketViewCommandOrderSelectEventArg StockBasketOrderSelect = new StockBasketViewCommandOrderSelectEventArg()
        {
            IsEliminateHaltCheck = false,
            IsEliminateUpCheck = false,
            IsEliminateDownCheck = false
        };

        double _FutuRemainNum;
        /// <summary>
        /// Remaining lots of the instruction. It is the ceiling for FuturesNum and the base for
        /// percent-of-remaining mode.
        /// </summary>
        public double FutuRemainNum
        {
            get { return _FutuRemainNum; }
            set
            {
                if (_FutuRemainNum != value)
                {
                    SetProperty(ref _FutuRemainNum, value);
                }
            }
        }

        double _SpotRemainNum;
        /// <summary>
        /// Remaining basket copies of the instruction. It is the base for the spot
        /// percent-of-remaining mode; SpotNum itself is not clamped to it.
        /// </summary>
        public double SpotRemainNum
        {
            get { return _SpotRemainNum; }
            set
            {
                if (_SpotRemainNum != value)
                {
                    SetProperty(ref _SpotRemainNum, value);
                }
            }
        }

        /// <summary>
        /// Total basket copies of the instruction, used by the spot percent-of-total mode.
        /// </summary>
        double totalSpotNum;

        double _SpotNum;
        /// <summary>
        /// Basket copies to send. Each change recomputes every chosen stock's cap, limit price and
        /// order quantity from its stock command, then publishes the contract, lots and copies.
        /// </summary>
        public double SpotNum
        {
            get { return _SpotNum; }
            set
            {
                if (_SpotNum != value)
                {
                    SetProperty(ref _SpotNum, value);

                    if (SelectedSpotBasket != null && SelectedSpotBasket.ChooseSpotBaskets != null)
                    {
                        foreach (var item in this.SelectedSpotBasket.ChooseSpotBaskets)
                        {
                            // The holding-based cap is set first and replaced below when a
                            // matching stock command exists.
                            item.MaxNumber = IsOpenPosition ? double.MaxValue : GetStockPositionInfo(item.StockCodeNo) == null ? 0 : GetStockPositionInfo(item.StockCodeNo).Order_available_qty;
                            // A row's stock command is matched on both the instruction batch and
                            // the stock code number.
                            StockCommandInfoModel CommandInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo().FirstOrDefault(p => p.Batch_no == CommandBatchNo && p.StockCodeNo == item.StockCodeNo);
                            if (CommandInfo != null)
                            {
                                // The cap becomes the command's unfilled remainder: Command_qty −
                                // Order_qty − Cancel_qty. For example, 1000 − 300 − 100 = 600.
                                item.MaxNumber = CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty;
                                item.LimitPrice = CommandInfo.Limit_price;

                                int MinUnit = DataToNoMap.Instance.GetStockCodeByNo(item.StockCodeNo).MinUnit;

                                if (item.ParNumber * this.SpotNum >= CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty)
                                {
                                    item.OrderNumber = CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty - (CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty) % 100;

                                }
                                else
                                {
                                    item.OrderNumber = item.ParNumber * this.SpotNum;
                                }


                                // For a buy, when par quantity × copies reaches the remainder, the
                                // order becomes the remainder rounded down to the stock's MinUnit;
                                // otherwise it is par × copies. For example, a remainder of 650,
                                // MinUnit 100, par 200 and 4 copies gives 800 ≥ 650, so the order
                                // is 600; with 2 copies it is 400.
                                if (this.SpotDirection == 1)  //买入
                                {
                                    if (item.ParNumber * this.SpotNum >= CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty)
                                    {
                                        item.OrderNumber = CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty - (CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty) % MinUnit;
                                    }
                                    else
                                    {
                                        item.OrderNumber = item.ParNumber * this.SpotNum;
                                    }

                                    // isAllNum forces the whole rounded remainder, whatever
                                    // SpotNum is.
                                    if (isAllNum)
                                    {
                                        item.OrderNumber = CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty - (CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty) % MinUnit;
                                    }
                                }
                                else
                                {
                                    // For a sell, the remainder is used exactly, so a remainder of
                                    // 650 sends 650.
                                    if (item.ParNumber * this.SpotNum >= CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty)
                                    {
                                        item.OrderNumber = CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty;

                                    }
                                    else
                                    {
                                        item.OrderNumber = item.ParNumber * this.SpotNum;
                                    }

                                    if (isAllNum)
                                    {
                                        item.OrderNumber = CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty;
                                    }
                                }
                            }
                            else
                            {
                                // Rows with no stock command get 0. Order code only sends rows
                                // with OrderNumber > 0, so they drop out.
                                item.OrderNumber = 0;
                            }
                        }
                    }
                    // Published on every change of copies, together with the current contract and
                    // lot count.
                    this.EventAggregator.GetEvent<PubSubEvent<FutuSpotOrderChangeContractCodeEventArg>>()
                    .Publish(new FutuSpotOrderChangeContractCodeEventArg { CodeInfo = this.SelectedContractCode, CodeNum = this.FuturesNum, SpotNum = this.SpotNum });
                }
                // isAllNum is a one-shot flag: it is cleared after every SpotNum assignment, even
                // when the value did not change.
                isAllNum = false;
            }
        }

        double _MarginDeposit;
        /// <summary>
        /// Estimated futures margin. The confirmation dialog shows it as MarginFee when ContrcDir
        /// is 1.
        /// </summary>
        public double MarginDeposit
        {
            get { return _MarginDeposit; }
            set
            {
                if (_MarginDeposit != value)
                {
                    SetProperty(ref _MarginDeposit, value);
                }
            }
        }

        double _FrozenFunds;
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

        System.Windows.Style _ButtonStyle;
        /// <summary>
        /// Button style taken from the BuyButtonStyle or SellButtonStyle resource by the
        /// position-mode setters.
        /// </summary>
        public System.Windows.Style ButtonStyle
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

        string _DoubleButtonText;
        public string DoubleButtonText
        {
            get { return _DoubleButtonText; }
            set
            {
                if (_DoubleButtonText != value)
                {
                    SetProperty(ref _DoubleButtonText, value);
                }
            }
        }

        string _FuturesButtonText;
        public string FuturesButtonText
        {
            get { return _FuturesButtonText; }
            set
            {
                if (_FuturesButtonText != value)
                {
                    SetProperty(ref _FuturesButtonText, value);
                }
            }
        }

        string _SpotButtonText;
        public string SpotButtonText
        {
            get { return _SpotButtonText; }
            set
            {
                if (_SpotButtonText != value)
                {
                    SetProperty(ref _SpotButtonText, value);
                }
            }
        }

        bool _isHaveFutu = true;
        /// <summary>
        /// Both IsHaveFutu and IsHaveStock are reset to true on each double-click. Each becomes
        /// false when the instruction's account is not in the loaded account list.
        /// </summary>
        public bool IsHaveFutu
        {
            get { return _isHaveFutu; }
            set
            {
                if (_isHaveFutu != value)
                {
                    SetProperty(ref _isHaveFutu, value);
                }
            }
        }

        bool _isHaveStock = true;
        public bool IsHaveStock
        {
            get { return _isHaveStock; }
            set
            {
                if (_isHaveStock != value)
                {
                    SetProperty(ref _isHaveStock, value);
                }
            }
        }

        ObservableCollection<OrderQtyTypeInfo> _FutuQtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// Filled in the constructor with three modes: 1 absolute lots, 2 percent of total, 3
        /// percent of remaining.
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> FutuQtyTypeInfos
        {
            get { return _FutuQtyTypeInfos; }
            set
            {
                SetProperty(ref _FutuQtyTypeInfos, value);
            }
        }
        OrderQtyTypeInfo _FutuQtyTypeInfo;
        /// <summary>
        /// A real change resets FuturesQtyNum to 0 after the new mode is stored, so the conversion
        /// runs under the new mode. Mode 1 allows whole lots without a practical limit; the other
        /// modes allow a percentage up to 100 with two decimals.
        /// </summary>
        public OrderQtyTypeInfo FutuQtyTypeInfo
        {
            get { return _FutuQtyTypeInfo; }
            set
            {
                if (FutuQtyTypeInfo != value)
                {
                    SetProperty(ref _FutuQtyTypeInfo, value);
                    FuturesQtyNum = 0;
                }
                if (value != null)
                {
                    if (value.Qty_type == 1)
                    {
                        FutuValumeQtyUnit = "手";
                        FutuVolumeMaxnum = long.MaxValue;
                        FutuVolumeDecimal = 0;
                    }
                    else
                    {
                        FutuValumeQtyUnit = "%";
                        FutuVolumeMaxnum = 100;
                        FutuVolumeDecimal = 2;
                    }
                }
            }
        }

        double _FuturesQtyNum;
        /// <summary>
        /// Converts the user entry into whole lots by truncation, then lets FuturesNum clamp to the
        /// remainder. For example, mode 2 with total 10 and entry 35 gives 3.5, which becomes 3;
        /// mode 3 with 7 remaining and entry 50 also gives 3. FutuQtyTypeInfo must already be set,
        /// which the constructor ensures.
        /// </summary>
        public double FuturesQtyNum
        {
            get { return _FuturesQtyNum; }
            set
            {
                SetProperty(ref _FuturesQtyNum, value);
                if (FutuQtyTypeInfo.Qty_type == 1)
                {
                    this.FuturesNum = (long)value;
                }
                else if (FutuQtyTypeInfo.Qty_type == 2)
                {
                    this.FuturesNum = (long)(totalFuturesNum * value / 100);
                }
                else
                {
                    // Any mode other than 1 or 2 is treated as percent of remaining.
                    this.FuturesNum = (long)(FutuRemainNum * value / 100);
                }
            }
        }

        string _FutuValumeQtyUnit = "手";
        public string FutuValumeQtyUnit
        {
            get { return _FutuValumeQtyUnit; }
            set { SetProperty(ref _FutuValumeQtyUnit, value); }
        }

        long _FutuVolumeMaxnum;
        public long FutuVolumeMaxnum
        {
            get { return _FutuVolumeMaxnum; }
            set
            {
                SetProperty(ref _FutuVolumeMaxnum, value);
            }
        }

        int _FutuVolumeDecimal;
        public int FutuVolumeDecimal
        {
            get { return _FutuVolumeDecimal; }
            set
            {
                SetProperty(ref _FutuVolumeDecimal, value);
            }
        }

        ObservableCollection<OrderQtyTypeInfo> _SpotQtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// The same three modes as the futures side, counted in basket copies.
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> SpotQtyTypeInfos
        {
            get { return _SpotQtyTypeInfos; }
            set
            {
                SetProperty(ref _SpotQtyTypeInfos, value);
            }
        }
        OrderQtyTypeInfo _SpotQtyTypeInfo;
        /// <summary>
        /// The spot counterpart of FutuQtyTypeInfo. A change resets SpotQtyNum, and the unit is
        /// copies in mode 1 and percent otherwise.
        /// </summary>
        public OrderQtyTypeInfo SpotQtyTypeInfo
        {
            get { return _SpotQtyTypeInfo; }
            set
            {
                if (SpotQtyTypeInfo != value)
                {
                    SetProperty(ref _SpotQtyTypeInfo, value);
                    SpotQtyNum = 0;
                }
                if (value != null)
                {
                    if (value.Qty_type == 1)
                    {
                        SpotValumeQtyUnit = "份";
                        SpotVolumeMaxnum = long.MaxValue;
                        SpotVolumeDecimal = 0;
                    }
                    else
                    {
                        SpotValumeQtyUnit = "%";
                        SpotVolumeMaxnum = 100;
                        SpotVolumeDecimal = 2;
                    }
                }
            }
        }


        double _SpotQtyNum;
        /// <summary>
        /// Converts the spot entry into whole copies. For example, mode 2 with 20 total copies and
        /// entry 25 gives 5 copies. Unlike lots, copies are not clamped to SpotRemainNum.
        /// </summary>
        public double SpotQtyNum
        {
            get { return _SpotQtyNum; }
            set
            {
                SetProperty(ref _SpotQtyNum, value);
                if (SpotQtyTypeInfo.Qty_type == 1)
                {
                    this.SpotNum = (long)value;
                }
                else if (SpotQtyTypeInfo.Qty_type == 2)
                {
                    this.SpotNum = (long)(totalSpotNum * value / 100);
                }
                else
                {
                    this.SpotNum = (long)(SpotRemainNum * value / 100);
                }
            }
        }

        string _SpotValumeQtyUnit = "份";
        public string SpotValumeQtyUnit
        {
            get { return _SpotValumeQtyUnit; }
            set { SetProperty(ref _SpotValumeQtyUnit, value); }
        }

        long _SpotVolumeMaxnum;
        public long SpotVolumeMaxnum
        {
            get { return _SpotVolumeMaxnum; }
            set
            {
                SetProperty(ref _SpotVolumeMaxnum, value);
            }
        }

        int _SpotVolumeDecimal;
        public int SpotVolumeDecimal
        {
            get { return _SpotVolumeDecimal; }
            set
            {
                SetProperty(ref _SpotVolumeDecimal, value);
            }
        }

        SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Section key used for every ConfigCenter lookup in this class: price types, confirmation,
        /// clearing quantities and link_hold.
        /// </summary>
        ConfigType configtype = ConfigType.SecuritiesFuturesCommit;


        /// <summary>
        /// When true, SelectedHedgingCombination and DoSetParam publish the selected accounts.
        /// </summary>
        bool LinkHold = false;
        /// <summary>
        /// Copied from the instruction's IsAllCommandNum. It is used by the next SpotNum assignment
        /// or constituent fetch, and cleared by SpotNum.
        /// </summary>
        bool isAllNum = false;

        /// <summary>
        /// Builds the lists, sets opening mode and subscribes to account, position, stock-command,
        /// double-click and quote events. UnInit removes the same subscriptions.
        /// </summary>
        public FutuAndStockCommandExeViewModel()
        {
            // Must come before IsOpenPosition is set, because that setter loops over
            // ChooseSpotBaskets.
            SelectedSpotBasket.ChooseSpotBaskets = new ObservableCollection<SpotBasketModel>();
            IsOpenPosition = true;
            AvailText = "可用保证金";

            // The account lists are filled only here, at construction. GetSpotBasketList starts an
            // asynchronous basket request whose callback fills SpotBasketList later.
            GetAccountList();
            GetSpotBasketList();
            GetSpotPriceTypeList();
            GetHedgeTypeFlagList();

            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountForQueryUpdated += InAccountDataCenter_OnAccountForQueryUpdated;
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountUpdated += InAccountDataCenter_OnAccountUpdated;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated += InStockAccountDataCenter_OnAccountForQueryUpdated;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated += InStockAccountDataCenter_OnAccountUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated += InFutuTradingDataCenter_OnPositionUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied += InFutuTradingDataCenter_OnPositionRecevied;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoRecevied += Instance_OnSpotCommandSumInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoUpdate += Instance_OnSpotCommandSumInfoUpdate;

            this.EventAggregator.GetEvent<PubSubEvent<DoubleClickCommandEventArg>>().Subscribe(SelectionDoubleClick);
            // Subscribes three index codes on exchange 1 so OnQuotationRecevied can fill prices.
            // When a code cannot be resolved, code number 0 is passed.
            QuotationDataCenter.Instance.SubQuotation(DataToNoMap.Instance.GetStockCodeByStr(1, "000300") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000300").StockCodeNo, 1, "000300", this);
            QuotationDataCenter.Instance.SubQuotation(DataToNoMap.Instance.GetStockCodeByStr(1, "000905") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000905").StockCodeNo, 1, "000905", this);
            QuotationDataCenter.Instance.SubQuotation(DataToNoMap.Instance.GetStockCodeByStr(1, "000016") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000016").StockCodeNo, 1, "000016", this);

            FutuQtyTypeInfos.Add(new OrderQtyTypeInfo("绝对数量", 1));
            FutuQtyTypeInfos.Add(new OrderQtyTypeInfo("总量比例", 2));
            FutuQtyTypeInfos.Add(new OrderQtyTypeInfo("未完成比例", 3));
            // Selecting the first mode runs its setter. That zeroes FuturesQtyNum and FuturesNum
            // and sets the lot unit before any instruction arrives; the spot side repeats this
            // below.
            FutuQtyTypeInfo = FutuQtyTypeInfos.FirstOrDefault();
            SpotQtyTypeInfos.Add(new OrderQtyTypeInfo("绝对数量", 1));
            SpotQtyTypeInfos.Add(new OrderQtyTypeInfo("总量比例", 2));
            SpotQtyTypeInfos.Add(new OrderQtyTypeInfo("未完成比例", 3));
            SpotQtyTypeInfo = SpotQtyTypeInfos.FirstOrDefault();
        }

        /// <summary>
        /// Loads an instruction chosen in another view. Quantities and price are cleared first. A
        /// null argument only clears them and resets IsHaveFutu and IsHaveStock.
        /// </summary>
        private void SelectionDoubleClick(DoubleClickCommandEventArg arg)
        {
            FuturesNum = 0;
            FuturesPrice = 0;

            SpotPriceDeviation = 0;
            // Assigning SpotNum 0 also recomputes the current rows and clears isAllNum.
            SpotNum = 0;
            IsHaveFutu = true;
            IsHaveStock = true;
            if (arg != null)
            {
                ContrcDir = arg.ContrcDir;
                OrderDir = arg.OrderDir;
                SpotDirection = arg.SpotDirection;

                // OrderDir 1 switches to closing mode and OrderDir 2 to opening mode. Other values
                // leave the mode unchanged.
                if (OrderDir == 1)
                {
                    IsEveningUp = true;
                    FutuDirBtnTag = "buy";
                }
                else if (OrderDir == 2)
                {
                    IsOpenPosition = true;
                    FutuDirBtnTag = "sell";
                }
                

                CommandBatchNo = arg.CommandBatchNo;

                // Accounts are matched on asset account, exchange group and product. A miss leaves
                // the selection null, which disables that side further down.
                SelectedFuturesAccount = FuturesAccountList.FirstOrDefault(o => o.AssetAccoNo == arg.FutuAccount && o.Exch_group_No == arg.FutuExchangeGroup && o.Product_No == arg.FutuProduct);

                SelectedSpotAccount = SpotAccountList.FirstOrDefault(o => o.AssetAccoNo == arg.SpotAccount && o.Exch_group_No == arg.SpotExchangeGroup && o.Product_No == arg.SpotProduct);
                // Set before FuturesQtyNum so the clamp in FuturesNum uses this instruction's
                // remainder rather than the previous one.
                FutuRemainNum = arg.ContractNum;
                // totalFuturesNum is assigned before FuturesQtyNum so that a percentage-of-total
                // mode uses this instruction's total.
                totalFuturesNum = arg.TotalContractNum;
                if (SelectedFuturesAccount != null)
                {
                    SelectedFuturesAccount.CalcFutuAmt();
                }
                // Absolute mode asks for all remaining lots. The percent modes ask for 100, which
                // in mode 2 means the full total and is then clamped; for example, a total of 10
                // with 4 remaining ends at 4 lots.
                if (FutuQtyTypeInfo.Qty_type == 1)
                {
                    FuturesQtyNum = arg.ContractNum;
                }
                else
                {
                    FuturesQtyNum = 100;
                }

                // Selecting the basket starts an asynchronous constituent fetch. Its callback
                // sizes rows from SpotNum and isAllNum, whichever values they hold when it runs.
                SpotBasket = SpotBasketList.FirstOrDefault(o => o.BasketId == arg.SpotBasket);
                SpotRemainNum = arg.BasketNum;
                totalSpotNum = arg.TotalBasketNum;
                // The spot side follows the same rule as the futures side: all remaining copies in
                // absolute mode, or 100 percent in the percent modes.
                if (SpotQtyTypeInfo.Qty_type == 1)
                {
                    SpotQtyNum = arg.BasketNum;
                }
                else
                {
                    SpotQtyNum = 100;
                }


                // Set before the contract and before IsSelectSell, so the position lookup and the
                // margin request use the instruction's hedge type.
                HedgeType = arg.HedgeType;
                // Selecting the contract arms autoPrice and subscribes to its quotes. It comes
                // before IsSelectBuy or IsSelectSell so the sell-mode position lookup has a
                // contract.
                SelectedContractCode = DataToNoMap.Instance.GetContractCodeInfo(arg.FuturesContract);
                if (ContrcDir == 1)
                {
                    IsSelectBuy = true;
                }
                else if (ContrcDir == 2)
                {
                    IsSelectSell = true;
                }
                if (SelectedContractCode != null)
                {
                    // The margin ratio is requested only when the contract resolved. The reply
                    // recomputes MarginDeposit.
                    GetMarginLevel();
                }
                ReplaceCash = arg.ReplaceCash;

                // Set last, so the quantity setters above ran without it. It affects the next
                // SpotNum assignment or a basket fetch that completes later.
                isAllNum = arg.IsAllCommandNum;

                //指令拆分下单，价格
                if (ConfigCenter.Instance.GetConfigStr(configtype, this.OrderDir == 1 ? "buy_price_type" : "sell_price_type") == "3")
                {
                    // With setting "3", the command's limit price replaces the price whenever it
                    // is non-zero. In other cases it is used only while no price has been set. The
                    // first quote can still apply its own rule through autoPrice.
                    FutuCommandInfoModel CommandInfo = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo().FirstOrDefault(p => p.comm_batch_no == CommandBatchNo);
                    if (CommandInfo != null && CommandInfo.comm_limit_price != 0)
                    {
                        this.FuturesPrice = CommandInfo.comm_limit_price;
                    }
                }
                else
                {
                    if (FuturesPrice == 0)
                    {
                        FutuCommandInfoModel CommandInfo = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo().FirstOrDefault(p => p.comm_batch_no == CommandBatchNo);
                        if (CommandInfo != null && CommandInfo.comm_limit_price != 0)
                        {
                            this.FuturesPrice = CommandInfo.comm_limit_price;
                        }
                    }
                }
              

                // The spot price type returns to the entry numbered 13 for each instruction, and
                // this publishes it.
                SpotPriceType = SpotPriceTypeList.FirstOrDefault(o => o.PriceTypeNo == 13);

                // Overrides the style chosen by the position-mode setters. The buy style wins when
                // SpotDirection is 1 or OrderDir is 2; for example, SpotDirection 2 with OrderDir
                // 2 still gives the buy style.
                if (this.SpotDirection == 1 || this.OrderDir == 2)
                {
                    BackgroundBrush = LDStyle.BuyBorderStock;
                }
                else if (this.SpotDirection == 2 || this.OrderDir == 1)
                {
                    BackgroundBrush = LDStyle.SellBorderStock;
                }

                //按钮文本
                if (ContrcDir == 1 & OrderDir == 2)
                {
                    // `&` on two booleans evaluates both sides but gives the same result as `&&`.
                    // Combinations outside these four keep the previous caption.
                    BtnDirectionText = "卖出开仓";
                }
                else if (ContrcDir == 2 & OrderDir == 2)
                {
                    BtnDirectionText = "卖出平仓";
                }
                else if (ContrcDir == 1 & OrderDir == 1)
                {
                    BtnDirectionText = "买入开仓";
                }
                else if (ContrcDir == 2 & OrderDir == 1)
                {
                    BtnDirectionText = "买入平仓";
                }

                // A side whose account was not found is marked unavailable for the view.
                if(SelectedFuturesAccount == null)
                {
                    IsHaveFutu = false;
                }
                if(SelectedSpotAccount == null)
                {
                    IsHaveStock = false;
                }

            }
        }

        /// <summary>
        /// Replaces the halt, limit-up and limit-down filter flags and re-filters the last fetched
        /// rows without another server request.
        /// </summary>
        private void StockBasketViewOrderSelect(StockBasketViewCommandOrderSelectEventArg obj)
        {
            this.StockBasketOrderSelect = obj;
            FitleSpotBasket();
        }

        //获取现货篮子成分股
        private void GetSpotBasket()
        {
            // Requests the constituents of the selected basket, or basket 0 when none is selected.
            // row_count −1 is sent as the row count. The reply goes to
            // req_OnGetComposStockReceviedCallBack, and a failed send is not reported here.
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_1_24DTO stockReq = new ReqFunctdsecuL_1_24DTO(item.CommonDTO);
            stockReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(stockReq.CommonDTO.func_code);
            if (this.SpotBasket == null)
            {
                stockReq.basket_id = 0;
            }
            else
            {
                stockReq.basket_id = SpotBasket.BasketId;
            }
            stockReq.row_count = -1;
            string ErrorInfo;
            item.TradeLogic.AsyncSend(stockReq, out ErrorInfo, req_OnGetComposStockReceviedCallBack, 5000);
        }

        /// <summary>
        /// Every row with an active command from the last fetch, including rows the filters hid.
        /// FitleSpotBasket rebuilds the visible list from it.
        /// </summary>
        List<SpotBasketModel> tmpList = new List<SpotBasketModel>();

        /// <summary>
        /// Turns the constituent list into order rows. It keeps only stocks with a stock command in
        /// this instruction, sizes each row with the same rules as SpotNum, applies the filters,
        /// and publishes on the dispatcher.
        /// </summary>
        void req_OnGetComposStockReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnGetComposStockReceviedCallBack;
            if (req.IsSuccess)
            {
                // The halt, up and down counters start from zero for each fetch.
                SelectedSpotBasket.HaltNum = 0;
                SelectedSpotBasket.UpNum = 0;
                SelectedSpotBasket.DownNum = 0;

                List<FunctdsecuL_1_24Model> l = TrdSecuPublic.GetFunctdsecuL_1_24Models(req, unpacker);
                // A new list is created rather than cleared, so the list handed to
                // SelectedSpotBasket.tmpList by the previous fetch stays as it was.
                tmpList = new List<SpotBasketModel>();

                List<SpotBasketModel> tmpList1 = new List<SpotBasketModel>();
                List<SubQuotationCode> scode = new List<SubQuotationCode>();

                foreach (FunctdsecuL_1_24Model item in l)
                {
                    SpotBasketModel tmpModel = new SpotBasketModel();
                    tmpModel.IsSelected = true;
                    tmpModel.IsStop = false;
                    tmpModel.IsUp = false;
                    tmpModel.IsDown = false;
                    tmpModel.StockCodeNo = item.stock_code_no;
                    tmpModel.StockCode = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no).StockCode;
                    tmpModel.StockName = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no).StockName;
                    tmpModel.ExchangeNo = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no).Exchange_no;
                    tmpModel.Direction = this.SpotDirection;
                    tmpModel.ParNumber = item.compos_qty;
                    tmpModel.OrderNumber = item.compos_qty * this.SpotNum;
                    // A StopStatus of "1" is shown as normal trading; any other value is shown as
                    // halted.
                    tmpModel.StockState = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no).StopStatus == "1" ? "正常" : "停牌";
                    tmpModel.MaxNumber = double.MaxValue;
                    StockCommandInfoModel CommandInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo().FirstOrDefault(p => p.Batch_no == CommandBatchNo && p.StockCodeNo == item.stock_code_no);
                    // Stocks without a command in this batch, or with approval status "1" or "3",
                    // are left out of both lists.
                    if (CommandInfo == null || CommandInfo.Comm_appr_status == "1" || CommandInfo.Comm_appr_status == "3")
                    {
                        continue;
                    }

                    if (CommandInfo != null)
                    {
                        tmpModel.LimitPrice = CommandInfo.Limit_price;
                        tmpModel.MaxNumber = CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty;

                        int MinUnit = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no).MinUnit;

                        if (this.SpotDirection == 1)  //买入
                        {
                            // This applies the same buy and sell sizing as the SpotNum setter,
                            // with item.compos_qty as the par quantity.
                            if (item.compos_qty * this.SpotNum >= CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty)
                            {
                                tmpModel.OrderNumber = CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty - (CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty) % MinUnit;
                            }
                            else
                            {
                                tmpModel.OrderNumber = item.compos_qty * this.SpotNum;
                            }

                            if (isAllNum)
                            {
                                tmpModel.OrderNumber = CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty - (CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty) % MinUnit;
                            }
                        }
                        else
                        {
                            if (item.compos_qty * this.SpotNum >= CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty)
                            {
                                tmpModel.OrderNumber = CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty;
                            }
                            else
                            {
                                tmpModel.OrderNumber = item.compos_qty * this.SpotNum;
                            }

                            if (isAllNum)
                            {
                                tmpModel.OrderNumber = CommandInfo.Command_qty - CommandInfo.Order_qty - CommandInfo.Cancel_qty;
                            }
                        }

                        tmpModel.Command_qty = CommandInfo.Command_qty;
                        tmpModel.Order_qty = CommandInfo.Order_qty;
                        tmpModel.Execution_qty = CommandInfo.Execution_qty;
                        tmpModel.Execution_amt = CommandInfo.Execution_amt;
                        tmpModel.Cancel_qty = CommandInfo.Cancel_qty;

                        // Every halted row is counted, whether or not the halt filter later hides
                        // it.
                        if (tmpModel.StockState == "停牌")
                        {
                            SelectedSpotBasket.HaltNum++;
                            tmpModel.IsStop = true;
                        }
                        // Halted rows are hidden only when the halt filter is on. tmpList still
                        // receives them below.
                        if (!this.StockBasketOrderSelect.IsEliminateHaltCheck || tmpModel.StockState == "正常")
                        {
                            tmpList1.Add(tmpModel);
                        }
                        // Fetches a fresh quote for each row. A row already kept is removed when
                        // its newest price equals the limit-up or limit-down price and that filter
                        // is on.
                        Commom.Extensions.QuotationData qd = QuotationDataCenter.Instance.SyncRequestStockQuotation(tmpModel.ExchangeNo, tmpModel.StockCode);
                        if (qd != null && tmpList1.Contains(tmpModel))
                        {
                            if ((this.StockBasketOrderSelect.IsEliminateUpCheck
                                && qd.stockData.NewPrice == qd.stockData.UpPrice) || (this.StockBasketOrderSelect.IsEliminateDownCheck
                                && qd.stockData.NewPrice == qd.stockData.DownPrice))
                            {
                                tmpList1.Remove(tmpModel);
                            }
                        }


                        // Rows are added here regardless of filtering, so a later FitleSpotBasket
                        // call with different flags can show them again.
                        tmpList.Add(tmpModel);
                        scode.Add(new SubQuotationCode() { Code = tmpModel.StockCode, ExchangeNo = tmpModel.ExchangeNo, StockCodeNo = item.stock_code_no });
                    }

                }

                // Replacing the bound collection and publishing are queued on the view model's
                // dispatcher with BeginInvoke, so they run after this callback returns.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    SelectedSpotBasket.ChooseSpotBaskets = new ObservableCollection<SpotBasketModel>(tmpList1);
                    SelectedSpotBasket.tmpList = tmpList;
                    this.EventAggregator.GetEvent<PubSubEvent<SelectedCommandOrderSpotBasketEventArg>>().Publish(SelectedSpotBasket);
                }));
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage("获取篮子成份股失败");
            }
        }

        /// <summary>
        /// A new stock-command summary refetches the whole basket, so caps and quantities reflect
        /// the latest order and cancel figures. With no basket selected, listeners get null.
        /// </summary>
        private void Instance_OnSpotCommandSumInfoRecevied(List<StockCommandSumInfoModel> obj)
        {
            if (SpotBasket != null)
            {
                GetSpotBasket();
            }
            else
            {
                this.EventAggregator.GetEvent<PubSubEvent<SelectedCommandOrderSpotBasketEventArg>>().Publish(null);
            }
        }

        /// <summary>
        /// Each single summary update triggers the same full refetch as a full summary arrival.
        /// </summary>
        private void Instance_OnSpotCommandSumInfoUpdate(StockCommandSumInfoModel obj)
        {
            if (SpotBasket != null)
            {
                GetSpotBasket();
            }
            else
            {
                this.EventAggregator.GetEvent<PubSubEvent<SelectedCommandOrderSpotBasketEventArg>>().Publish(null);
            }
        }

        /// <summary>
        /// Re-filters tmpList using cached last quotes instead of fresh requests. A row with no
        /// cached quote is dropped, and a halt here means StopFlag 1 rather than the StockState
        /// text used at fetch time.
        /// </summary>
        private void FitleSpotBasket()
        {
            List<SpotBasketModel> tmpList1 = new List<SpotBasketModel>();
            foreach (SpotBasketModel obj in tmpList)
            {
                Commom.Extensions.QuotationData qd = QuotationDataCenter.Instance.GetLastQuotation(obj.StockCodeNo, obj.ExchangeNo, obj.StockCode);
                if (qd != null)
                {
                    if ((!this.StockBasketOrderSelect.IsEliminateHaltCheck || qd.stockData.StopFlag != 1)
                        && (!this.StockBasketOrderSelect.IsEliminateUpCheck || qd.stockData.NewPrice != qd.stockData.UpPrice)
                        && (!this.StockBasketOrderSelect.IsEliminateDownCheck || qd.stockData.NewPrice != qd.stockData.DownPrice))
                    {
                        tmpList1.Add(obj);
                    }
                }
            }

            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                SelectedSpotBasket.ChooseSpotBaskets = new ObservableCollection<SpotBasketModel>(tmpList1);
                this.EventAggregator.GetEvent<PubSubEvent<SelectedCommandOrderSpotBasketEventArg>>().Publish(SelectedSpotBasket);
            }));
        }
        #endregion

        public override void UnInit()
        {
            // Removes every quote subscription of this instance, both the index codes and the
            // contract.
            QuotationDataCenter.Instance.RemoveSubQuotation(this);

            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountForQueryUpdated -= InAccountDataCenter_OnAccountForQueryUpdated;
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountUpdated -= InAccountDataCenter_OnAccountUpdated;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated -= InStockAccountDataCenter_OnAccountForQueryUpdated;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated -= InStockAccountDataCenter_OnAccountUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated -= InFutuTradingDataCenter_OnPositionUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied -= InFutuTradingDataCenter_OnPositionRecevied;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoRecevied -= Instance_OnSpotCommandSumInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoUpdate -= Instance_OnSpotCommandSumInfoUpdate;

            // The event aggregator subscription is removed as well, so a closed view no longer
            // reacts to double-clicks.
            this.EventAggregator.GetEvent<PubSubEvent<DoubleClickCommandEventArg>>().Unsubscribe(SelectionDoubleClick);

            base.UnInit();
        }

        #region 数据初始化
        //获取全部账户
        private void GetAccountList()
        {
            // Both account lists are copied once from the account data centers. A null result
            // leaves that list empty.
            if (AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts() != null)
            {
                foreach (var item in AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts())
                {
                    FuturesAccountList.Add(item);
                }
            }
            if (AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts() != null)
            {
                foreach (var item in AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts())
                {
                    SpotAccountList.Add(item);
                }
            }
        }

        //获取对冲组合
        private void GetHedgingCombinationList()
        {
            // Requests hedging combinations with comm_trd_type 2. The reply is handled by
            // req_OnHedgingCombinationReceviedCallBack.
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_304DTO HedgingCombinationReq = new ReqFuncpubL_19_304DTO(item.CommonDTO);
            HedgingCombinationReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(HedgingCombinationReq.CommonDTO.func_code);
            HedgingCombinationReq.comm_trd_type = 2;
            string ErrorInfo;
            item.TradeLogic.AsyncSend(HedgingCombinationReq, out ErrorInfo, req_OnHedgingCombinationReceviedCallBack, 5000);
        }

        //获取对冲组合返回回调
        private void req_OnHedgingCombinationReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Maps each returned row to a combination with its futures and spot product, account
            // and exchange group, then replaces the list on the dispatcher.
            req.OnReceviedCallBack -= req_OnHedgingCombinationReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncpubL_19_304Model> l = UserClient.GetFuncpubL_19_304Models(req, unpacker);
                Operator item = OperatorManager.Instance.GetOperatorInfo();
                List<HedgingCombinationModel> Infos = new List<HedgingCombinationModel>();
                foreach (FuncpubL_19_304Model model in l)
                {
                    HedgingCombinationModel HedgingCombinationInfo = new HedgingCombinationModel
                    {
                        HedgingCombinationNo = model.row_id,
                        HedgingCombinationName = model.hedg_name,
                        FutuProduct = model.futu_order_pd_no,
                        FutuAccount = model.futu_asset_acco_no,
                        FutuExchangeGroup = model.futu_exch_group_no,
                        SpotProduct = model.secu_order_pd_no,
                        SpotAccount = model.secu_asset_acco_no,
                        SpotExchangeGroup = model.secu_exch_group_no
                    };
                    Infos.Add(HedgingCombinationInfo);
                }

                Dispatcher.BeginInvoke((Action)(() =>
                {
                    // The old selection number is read on the dispatcher before the list is
                    // replaced. A combination with the same number is chosen again; otherwise the
                    // first entry is chosen, which runs the SelectedHedgingCombination setter.
                    ulong OldHedgingCombination = SelectedHedgingCombination == null ? 0 : SelectedHedgingCombination.HedgingCombinationNo;

                    HedgingCombinationList = new ObservableCollection<HedgingCombinationModel>(Infos);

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
                        SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault();
                    }
                }));
            }
        }

        private void GetSpotBasketList()
        {
            // The basket list is loaded by the same request as the refresh command.
            DoSpotBasketRefresh();
        }

        private void GetSpotPriceTypeList()
        {
            // Entry 13 is listed first and is the default. SelectionDoubleClick selects it again
            // for each instruction.
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = 13, PriceTypeName = "指令限价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = 1, PriceTypeName = "卖五价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = 2, PriceTypeName = "卖四价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = 3, PriceTypeName = "卖三价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = 4, PriceTypeName = "卖二价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = 5, PriceTypeName = "卖一价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = 6, PriceTypeName = "最新价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = 7, PriceTypeName = "买一价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = 8, PriceTypeName = "买二价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = 9, PriceTypeName = "买三价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = 10, PriceTypeName = "买四价" });
            SpotPriceTypeList.Add(new ContractPriceType { PriceTypeNo = 11, PriceTypeName = "买五价" });
            SpotPriceType = SpotPriceTypeList.FirstOrDefault(o => o.PriceTypeNo == 13);
        }

        private void GetHedgeTypeFlagList()
        {
            // Three hedge-flag entries, with entry 1 selected by default.
            HedgeTypeFlagList.Add(new ContractPriceType { PriceTypeNo = 1, PriceTypeName = "投机" });
            HedgeTypeFlagList.Add(new ContractPriceType { PriceTypeNo = 2, PriceTypeName = "套保" });
            HedgeTypeFlagList.Add(new ContractPriceType { PriceTypeNo = 3, PriceTypeName = "套利" });
            SelectedHedgeTypeFlag = HedgeTypeFlagList.FirstOrDefault(o => o.PriceTypeNo == 1);
        }
        #endregion

        #region 回调

        /// <summary>
        /// A futures-account query result refreshes FreeMargin only in buy mode and only when
        /// product, account and exchange group all match the selection. A failed query is logged
        /// whichever account it concerned.
        /// </summary>
        private void InAccountDataCenter_OnAccountForQueryUpdated(ClientType clientType, AccountModel accountModel, bool issuccess, string errorInfo)
        {
            if (issuccess)
            {
                if (IsSelectBuy && accountModel != null && SelectedFuturesAccount != null && accountModel.Exch_group_No == SelectedFuturesAccount.Exch_group_No && accountModel.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo && accountModel.Product_No == SelectedFuturesAccount.Product_No)
                {
                    FreeMargin = this.SelectedFuturesAccount.Available;
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(errorInfo);
            }
        }

        /// <summary>
        /// Pushed account updates use the same matching rule as query results, without the failure
        /// branch.
        /// </summary>
        private void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            if (IsSelectBuy && obj != null && SelectedFuturesAccount != null && obj.Exch_group_No == SelectedFuturesAccount.Exch_group_No && obj.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo && obj.Product_No == SelectedFuturesAccount.Product_No)
            {
                FreeMargin = this.SelectedFuturesAccount.Available;
            }
        }

        /// <summary>
        /// A single received position updates the closable lots only in sell mode. It must match
        /// account, contract, the long/short type chosen by IsOpenPosition, and HedgeType.
        /// </summary>
        private void InFutuTradingDataCenter_OnPositionRecevied(PositionInfoModel obj)
        {
            if (IsSelectSell && obj != null && SelectedFuturesAccount != null && SelectedContractCode != null && obj.Exch_group_No == SelectedFuturesAccount.Exch_group_No && obj.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo && obj.Product_No == SelectedFuturesAccount.Product_No && obj.Contract_code == SelectedContractCode.Contract_code && obj.Exchange_no == SelectedContractCode.Exchange_no)
            {
                if (obj.Longshort_type == (IsOpenPosition ? 1 : 2) && obj.HedgeFlag == HedgeType)
                {
                    FreeMargin = obj == null ? 0 : new PositionInfo(obj).CanCloseVolume;
                }
            }
        }

        /// <summary>
        /// For a batch of positions, every matching row overwrites FreeMargin, so the last match in
        /// the list wins. CalcFutuAmt then runs on the account whenever sell mode applies.
        /// </summary>
        private void InFutuTradingDataCenter_OnPositionUpdated(string arg1, List<PositionInfoModel> arg2)
        {
            if (IsSelectSell && arg2 != null && SelectedFuturesAccount != null && SelectedContractCode != null)
            {
                foreach (var item in arg2)
                {
                    if (item.Exch_group_No == SelectedFuturesAccount.Exch_group_No && item.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo && item.Product_No == SelectedFuturesAccount.Product_No && item.Contract_code == SelectedContractCode.Contract_code && item.Exchange_no == SelectedContractCode.Exchange_no)
                    {
                        if (item.Longshort_type == (IsOpenPosition ? 1 : 2) && item.HedgeFlag == HedgeType)
                        {
                            FreeMargin = item == null ? 0 : new PositionInfo(item).CanCloseVolume;
                        }
                    }
                }

                SelectedFuturesAccount.CalcFutuAmt();
            }
        }

        /// <summary>
        /// Spot-account results refresh AvailableAmount only when both a spot and a futures account
        /// are selected and all three keys match.
        /// </summary>
        private void InStockAccountDataCenter_OnAccountForQueryUpdated(ClientType clientType, AccountModel accountModel, bool issuccess, string errorInfo)
        {
            if (issuccess)
            {
                if (accountModel != null && SelectedSpotAccount != null && SelectedFuturesAccount != null &&
                    accountModel.Exch_group_No == SelectedSpotAccount.Exch_group_No && accountModel.AssetAccoNo == SelectedSpotAccount.AssetAccoNo && accountModel.Product_No == SelectedSpotAccount.Product_No)
                {
                    AvailableAmount = this.SelectedSpotAccount.Available;
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(errorInfo);
            }
        }

        /// <summary>
        /// Pushed stock-account updates follow the same condition as query results.
        /// </summary>
        private void InStockAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            if (obj != null && SelectedSpotAccount != null && SelectedFuturesAccount != null &&
                obj.Exch_group_No == SelectedSpotAccount.Exch_group_No && obj.AssetAccoNo == SelectedSpotAccount.AssetAccoNo && obj.Product_No == SelectedSpotAccount.Product_No)
            {
                AvailableAmount = this.SelectedSpotAccount.Available;
            }
        }

        #endregion

        #region 操作
        /// <summary>
        /// Like every command property here, it creates its DelegateCommand the first time it is
        /// read and returns the same instance afterwards.
        /// </summary>
        public ICommand HedgingCombinationMaintainCommand
        {
            get
            {
                if (_HedgingCombinationMaintainCommand == null)
                {
                    _HedgingCombinationMaintainCommand = new DelegateCommand(DoHedgingCombinationMaintain);
                }
                return _HedgingCombinationMaintainCommand;
            }
        }
        ICommand _HedgingCombinationMaintainCommand;
        private void DoHedgingCombinationMaintain()
        {
        }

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
        ICommand _SpotBasketRefreshCommand;

        /// <summary>
        /// Requests every basket, with row_count −1. The reply is handled by
        /// req_OnSpotBasketReceviedCallBack.
        /// </summary>
        private void DoSpotBasketRefresh()
        {
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_1_14DTO BasketReq = new ReqFunctdsecuL_1_14DTO(item.CommonDTO);
            BasketReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(BasketReq.CommonDTO.func_code);
            BasketReq.row_count = -1;
            string ErrorInfo;
            item.TradeLogic.AsyncSend(BasketReq, out ErrorInfo, req_OnSpotBasketReceviedCallBack, 5000);
        }

        private void req_OnSpotBasketReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotBasketReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FunctdsecuL_1_14Model> l = TrdSecuPublic.GetFunctdsecuL_1_14Models(req, unpacker);
                Operator item = OperatorManager.Instance.GetOperatorInfo();
                List<BasketModel> BasketActivateInfos = new List<BasketModel>();
                foreach (FunctdsecuL_1_14Model model in l)
                {
                    // Baskets with status "2" or weight type 2 are left out. A basket with
                    // is_public 2 is kept only for the operator who owns it.
                    if (model.basket_status != "2" && model.weight_type != 2)
                    {
                        if (model.is_public == 2 && model.opor_no != item.CommonDTO.operator_no)
                        {
                            continue;
                        }
                        BasketModel BasketInfo = new BasketModel();
                        BasketInfo.BasketName = model.basket_name;
                        BasketInfo.BasketId = model.basket_id;
                        BasketInfo.BasketStatus = model.basket_status;
                        BasketInfo.CompoCount = model.compos_count;
                        BasketInfo.Ispublic = model.is_public;
                        BasketInfo.OporNo = model.opor_no;
                        BasketInfo.WeightType = model.weight_type;


                        BasketActivateInfos.Add(BasketInfo);
                    }
                }


                Dispatcher.BeginInvoke((Action)(() =>
                {
                    // Restores the previous basket by id, or takes the first one when it has gone.
                    // With no previous basket, nothing is selected automatically. Re-assigning
                    // SpotBasket also refetches its constituents.
                    ulong OldSpotBasket = SpotBasket == null ? 0 : SpotBasket.BasketId;
                    SpotBasketList = new ObservableCollection<BasketModel>(BasketActivateInfos);

                    if (OldSpotBasket != 0)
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
                }));
            }
        }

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
        ICommand _SpotBasketMaintainCommand;

        private void DoSpotBasketMaintain()
        {
            // Asks the shell through the global event aggregator to open the menu with this fixed
            // id.
            WELVAVEX.Client.Commom.EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<OpenMenuArg>>().Publish(new OpenMenuArg { MenuId = 12001000 });
        }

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
        ICommand _SetParamCommand;
        /// <summary>
        /// 弹出参数设置窗口
        /// </summary>
        private void DoSetParam()
        {
            // Shows the parameter dialog modally. Any result other than true leaves the settings
            // as they were.
            WELVAVEX.Client.SetParamDlg.FutuSpotCommandOrderParamDlgViewModel vm = new WELVAVEX.Client.SetParamDlg.FutuSpotCommandOrderParamDlgViewModel();
            bool? b = ShowDialog<WELVAVEX.Client.SetParamDlg.FutuSpotCommandOrderParamDlgView>(vm);
            if (b == null || b != true)
            {
                return;
            }
            // Reloads link_hold, using the current value as the fallback when no setting exists.
            LinkHold = ConfigCenter.Instance.GetConfigBool(configtype, "link_hold", LinkHold);
            if (LinkHold)
            {
                ChangedCommandOrderAccountEventArg e = new ChangedCommandOrderAccountEventArg
                {
                    FutuProductNo = this.SelectedFuturesAccount == null ? 0 : this.SelectedFuturesAccount.Product_No,
                    FutuAccountNo = this.SelectedFuturesAccount == null ? 0 : this.SelectedFuturesAccount.AssetAccoNo,
                    FutuExchangeGroupNo = this.SelectedFuturesAccount == null ? 0 : this.SelectedFuturesAccount.Exch_group_No,
                    IsFutuNotLinkHold = this.SelectedFuturesAccount == null,
                    SpotProductNo = this.SelectedSpotAccount == null ? 0 : this.SelectedSpotAccount.Product_No,
                    SpotAccountNo = this.SelectedSpotAccount == null ? 0 : this.SelectedSpotAccount.AssetAccoNo,
                    SpotExchangeGroupNo = this.SelectedSpotAccount == null ? 0 : this.SelectedSpotAccount.Exch_group_No,
                    IsSpotNotLinkHold = this.SelectedSpotAccount == null
                };
                this.EventAggregator.GetEvent<PubSubEvent<ChangedCommandOrderAccountEventArg>>().Publish(e);
            }
            else
            {
                // With linking off, both sides are published as not linked and no account numbers
                // are sent.
                this.EventAggregator.GetEvent<PubSubEvent<ChangedCommandOrderAccountEventArg>>().Publish(new ChangedCommandOrderAccountEventArg { IsFutuNotLinkHold = true, IsSpotNotLinkHold = true });
            }
        }

        public ICommand OKCommand
        {
            get
            {
                if (_OKCommand == null)
                {
                    _OKCommand = new DelegateCommand(DoOK);
                }
                return _OKCommand;
            }
        }
        ICommand _OKCommand;
        /// <summary>
        /// PanKou and the three basis figures are computed by GetBaseDiffInfo. They are passed to
        /// the confirmation dialog and to the hedge record save.
        /// </summary>
        double PanKou = 0.0;
        double BasketBaseDiff = 0.0;
        double NameBaseDiff = 0.0;
        double TrackBaseDiff = 0.0;
        /// <summary>
        /// Snapshot of SpotNum taken when spot orders are sent. DoModifyBasketHedg uses it after
        /// the last order is acknowledged, even if SpotNum has been cleared by then.
        /// </summary>
        double spotNum;

        private void DoOK()
        {

            // Checks run in this order: at least one account selected, a non-zero quantity, and a
            // basket whenever a spot account is selected.
            if (this.SelectedFuturesAccount == null && this.SelectedSpotAccount == null)
            {
                Alert("请选择指令下单！");
                return;
            }
            if (this.FuturesNum < 0.00001 && this.SpotNum < 0.00001)
            {
                Alert("下达数量为零！");
                return;
            }
            if (this.SelectedSpotAccount != null && this.SpotBasket == null)
            {
                Alert("篮子信息异常！");
                return;
            }
            // Recomputed on every OK so the dialog and the saved record use current quotes.
            GetBaseDiffInfo();
            // When "befor_confirm" is on (the default), orders are previewed in a dialog.
            // Otherwise they are sent at once by whichever account combination is selected.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                bool isFutu = false;
                bool isSpot = false;

                if (this.SelectedFuturesAccount != null && this.SelectedContractCode != null)
                {
                    isFutu = true;
                }
                if (this.SelectedSpotAccount != null)
                {
                    isSpot = true;
                }

                FutuAndStockOrderConfirmModel Futu = null;
                int index = 0;
                List<FutuAndStockOrderConfirmModel> Spot = new List<FutuAndStockOrderConfirmModel>();

                if (isFutu)
                {
                    // A futures preview row is built only for a positive lot count with both a
                    // futures account and a contract.
                    if (this.FuturesNum > 0)
                    {
                        Futu = new FutuAndStockOrderConfirmModel();
                        ulong comm_id = 0;
                        FutuCommandInfoModel CommandInfo = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo().FirstOrDefault(p => p.comm_batch_no == CommandBatchNo);
                        if (CommandInfo != null)
                        {
                            comm_id = CommandInfo.comm_id;
                        }
                        Futu.Product_No = this.SelectedFuturesAccount.Product_No;
                        Futu.AssetAccoNo = this.SelectedFuturesAccount.AssetAccoNo;
                        Futu.Exch_group_No = this.SelectedFuturesAccount.Exch_group_No;
                        // The confirmation model carries the hedge type in its PriceTypeNo field.
                        Futu.PriceTypeNo = this.HedgeType;
                        Futu.StockCode = this.SelectedContractCode.Contract_code;
                        Futu.StockName = this.SelectedContractCode.Contract_name;
                        Futu.Exchange_no = this.SelectedContractCode.Exchange_no;
                        Futu.OpenClose = this.ContrcDir;
                        Futu.Order_dir = this.OrderDir;
                        Futu.Order_qty = FuturesNum;
                        Futu.Order_price = this.FuturesPrice.Value;
                        // The margin estimate is shown only when the contract direction is 1;
                        // otherwise it shows 0.
                        if (ContrcDir == 1)
                        {
                            Futu.MarginFee = this.MarginDeposit;
                        }
                        else { Futu.MarginFee = 0; }
                        Futu.comm_id = comm_id;
                        Futu.OrderMsg = "待确认订单";
                    }
                }
                if (isSpot)
                {
                    if (this.SelectedSpotBasket != null)
                    {
                        // Spot preview rows need a positive quantity, a positive price, a selected
                        // row and a matching stock command. SendId numbers the kept rows from "0"
                        // upwards.
                        foreach (SpotBasketModel obj in this.SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.OrderNumber > 0 && o.OrderPrice > 0 && o.IsSelected))
                        {
                            StockCommandInfoModel CommandInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo().FirstOrDefault(p => p.Batch_no == CommandBatchNo && p.StockCodeNo == obj.StockCodeNo);
                            if (CommandInfo != null)
                            {
                                Spot.Add(new FutuAndStockOrderConfirmModel
                                {
                                    Product_No = this.SelectedSpotAccount.Product_No,
                                    AssetAccoNo = this.SelectedSpotAccount.AssetAccoNo,
                                    Exch_group_No = this.SelectedSpotAccount.Exch_group_No,
                                    StockCode = obj.StockCode,
                                    StockName = obj.StockName,
                                    Exchange_no = obj.ExchangeNo,
                                    Order_dir = this.SpotDirection,
                                    Order_qty = obj.OrderNumber,
                                    Order_price = obj.OrderPrice,
                                    comm_id = CommandInfo.Command_id,
                                    SendId = (index++).ToString(),
                                    OrderMsg = "待确认订单",
                                });
                            }

                        }
                    }
                }

                // Three dialog variants are used. Each variant fills the missing side with empty
                // names and zeros; the futures-only variant still passes NameBaseDiff.
                if (this.SelectedFuturesAccount != null && this.SelectedSpotAccount != null)
                {
                    FutuAndStockOrderConfirmDlgViewModel vm = new FutuAndStockOrderConfirmDlgViewModel(Futu, Spot, this.SelectedFuturesAccount.Product_Name, this.SelectedFuturesAccount.AssetAccoName, this.SelectedFuturesAccount.ExchGroupName, this.SelectedSpotAccount.Product_Name, this.SelectedSpotAccount.AssetAccoName, this.SelectedSpotAccount.ExchGroupName, this.SpotBasket.BasketId, this.SpotBasket.BasketName, this.SpotNum, this.ReplaceCash.Value, this.PanKou, this.BasketBaseDiff, this.NameBaseDiff, this.TrackBaseDiff, this.CommandBatchNo);

                    ShowDialog<FutuAndStockOrderConfirmDlgView>(vm);
                    // After a confirmed send with "clean_qty" on, the entries are reset. Through
                    // their setters this zeroes FuturesNum and SpotNum.
                    if (vm.HaveConfirm && ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
                    {
                        this.FuturesQtyNum = 0;
                        this.SpotQtyNum = 0;
                    }
                }
                else if (this.SelectedFuturesAccount == null)
                {
                    FutuAndStockOrderConfirmDlgViewModel vm = new FutuAndStockOrderConfirmDlgViewModel(null, Spot, "", "", "", this.SelectedSpotAccount.Product_Name, this.SelectedSpotAccount.AssetAccoName, this.SelectedSpotAccount.ExchGroupName, this.SpotBasket.BasketId, this.SpotBasket.BasketName, this.SpotNum, this.ReplaceCash.Value, 0, 0, 0, 0, this.CommandBatchNo);

                    ShowDialog<FutuAndStockOrderConfirmDlgView>(vm);
                    if (vm.HaveConfirm && ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
                    {
                        this.FuturesQtyNum = 0;
                        this.SpotQtyNum = 0;
                    }
                }
                else if (this.SelectedSpotAccount == null)
                {
                    FutuAndStockOrderConfirmDlgViewModel vm = new FutuAndStockOrderConfirmDlgViewModel(Futu, Spot, this.SelectedFuturesAccount.Product_Name, this.SelectedFuturesAccount.AssetAccoName, this.SelectedFuturesAccount.ExchGroupName, "", "", "", 0, "", 0, this.ReplaceCash.Value, 0, 0, this.NameBaseDiff, 0, 0);

                    ShowDialog<FutuAndStockOrderConfirmDlgView>(vm);
                    if (vm.HaveConfirm && ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
                    {
                        this.FuturesQtyNum = 0;
                        this.SpotQtyNum = 0;
                    }
                }
            }
            else
            {
                if (this.SelectedFuturesAccount != null && this.SelectedSpotAccount != null)
                {
                    DoOKDouble();
                }
                else if (this.SelectedFuturesAccount != null && this.SelectedSpotAccount == null)
                {
                    DoOKFutu();
                }
                else if (this.SelectedFuturesAccount == null && this.SelectedSpotAccount != null)
                {
                    DoOKSpot();
                }
            }
        }

        /// <summary>
        /// 双边下单操作
        /// </summary>
        private void DoOKDouble()
        {
            // The double send requires a contract, a non-zero quantity, a futures price when lots
            // are sent, and a basket.
            if (this.SelectedContractCode == null)
            {
                Alert("请填写合约代码");
                return;
            }
            if (FuturesNum < 0.000001 && SpotNum < 0.000001)
            {
                Alert("下达数量为零");
                return;
            }
            if (FuturesNum > 0.000001 && FuturesPrice < 0.000001)
            {
                Alert("请填写合约价格");
                return;
            }
            if (this.SpotBasket == null)
            {
                Alert("请选择现货篮子");
                return;
            }
            // BatchNo stays 0 when there is no operator. An operator that returns batch 0 stops
            // the send.
            int BatchNo = 0;
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            if (item != null)
            {
                BatchNo = item.GetOrderBatchNo();
                if (BatchNo == 0)
                {
                    Alert("获取订单批号失败");
                    return;
                }
            }

            // The hedge record is saved under the same batch number before the orders are sent.
            // The save is asynchronous and the orders do not wait for its reply.
            DoSaveBasketHedg(BatchNo);

            if (this.FuturesNum > 0.000001)
            {
                DoFutuOrder(BatchNo);
            }
            // Spot orders go out for any non-zero copy count, using the rows' current quantities
            // and prices.
            if (this.SpotNum != 0)
            {
                DoSpotOrder(BatchNo);
            }
            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
            {
                this.FuturesQtyNum = 0;
                this.SpotQtyNum = 0;
            }
        }

        /// <summary>
        /// Last price of the selected contract, updated on every matching quote even after
        /// autoPrice is cleared.
        /// </summary>
        double FutuLastPrice;

        /// <summary>
        /// Computes the basket basis, the index basis, the tracking difference, and PanKou, an
        /// order-book cost comparison, for the current contract and basket.
        /// </summary>
        private void GetBaseDiffInfo()
        {
            if (this.SelectedContractCode == null)
            {
                return;
            }
            double BasePrice = 0;

            // The index price is chosen by the contract code: codes containing IF use prices[0],
            // IH use prices[1], and IC use prices[2]. Other codes keep 0.
            if (this.SelectedContractCode.Contract_code.Contains("IF") || this.SelectedContractCode.Contract_code.Contains("if"))
            {
                BasePrice = prices[0];
            }
            else if (this.SelectedContractCode.Contract_code.Contains("IH") || this.SelectedContractCode.Contract_code.Contains("ih"))
            {
                BasePrice = prices[1];
            }
            else if (this.SelectedContractCode.Contract_code.Contains("IC") || this.SelectedContractCode.Contract_code.Contains("ic"))
            {
                BasePrice = prices[2];
            }

            // Basket basis = futures last price × lots − (Σ stock last price × par + replace cash)
            // × copies ÷ contract unit. For example, 4000 × 1 − (1,100,000 + 100,000) × 1 ÷ 300 =
            // 0.
            BasketBaseDiff = FutuLastPrice * this.FuturesNum -
                (SelectedSpotBasket.ChooseSpotBaskets.Sum(o => o.LastPrice * o.ParNumber) + this.ReplaceCash.Value) * this.SpotNum / selectedContractCode.Contract_unit;

            // For example, a futures price of 4000 against an index of 3990 gives a name basis of
            // 10, and with a basket basis of 0 the tracking difference is 10.
            NameBaseDiff = FutuLastPrice - BasePrice;
            TrackBaseDiff = NameBaseDiff - BasketBaseDiff;

            double bid1 = 0;
            double ask1 = 0;
            double BuyPrice = 0;
            double BuyMoneyAmt = 0;
            double SellMoneyAmt = 0;

            // Reads the contract's last, best bid and best ask. Without a cached quote all three
            // stay 0.
            Commom.Extensions.QuotationData qd = QuotationDataCenter.Instance.GetLastQuotation(selectedContractCode.Contrc_code_no, selectedContractCode.Exchange_no, selectedContractCode.Contract_code);
            if (qd != null)
            {
                BuyPrice = qd.futuData.LastPrice;
                bid1 = qd.futuData.BidPrice1;
                ask1 = qd.futuData.AskPrice1;
            }

            foreach (SpotBasketModel model in SelectedSpotBasket.ChooseSpotBaskets)
            {
                // The per-stock cost is reset for each row, while SellMoneyAmt accumulates across
                // all rows.
                BuyMoneyAmt = 0;

                Commom.Extensions.QuotationData sqd = QuotationDataCenter.Instance.GetLastQuotation(model.StockCodeNo, model.ExchangeNo, model.StockCode);
                if (sqd != null)
                {
                    // Only one of the halted, limit-up and limit-down flags is set here. The final
                    // else clears all three; when a flag branch is taken, the other two keep their
                    // earlier values.
                    if (sqd.stockData.StopFlag == 1)
                    {
                        model.IsStop = true;
                    }
                    else if (sqd.stockData.NewPrice == sqd.stockData.UpPrice)
                    {
                        model.IsUp = true;
                    }
                    else if (sqd.stockData.NewPrice == sqd.stockData.DownPrice)
                    {
                        model.IsDown = true;
                    }
                    else
                    {
                        model.IsStop = false;
                        model.IsUp = false;
                        model.IsDown = false;
                    }
                    // Buy rows walk the ask levels and other rows walk the bid levels, filling the
                    // order level by level. When a level price is 0, it falls back to the nearer
                    // levels, then the newest price, then the previous close.
                    if (model.Direction == 1)
                    {
                        if (sqd.stockData.SellCount1 >= model.OrderNumber)
                        {
                            BuyMoneyAmt += model.OrderNumber * (sqd.stockData.SellPrice1 != 0 ? sqd.stockData.SellPrice1 : sqd.stockData.NewPrice != 0 ? sqd.stockData.NewPrice : sqd.stockData.PrevClose);
                        }
                        else if (sqd.stockData.SellCount2 >= model.OrderNumber - sqd.stockData.SellCount1)
                        {
                            // For example, 1,500 shares against 1,000 at 10000 and 800 at 10010 in
                            // raw price units cost 1,000 × 10000 + 500 × 10010 = 15,005,000 before
                            // scaling.
                            BuyMoneyAmt += sqd.stockData.SellCount1 * sqd.stockData.SellPrice1 + (model.OrderNumber - sqd.stockData.SellCount1) * (sqd.stockData.SellPrice2 != 0 ? sqd.stockData.SellPrice2 : sqd.stockData.SellPrice1 != 0 ? sqd.stockData.SellPrice1 : sqd.stockData.NewPrice != 0 ? sqd.stockData.NewPrice : sqd.stockData.PrevClose);
                        }
                        else if (sqd.stockData.SellCount3 >= model.OrderNumber - sqd.stockData.SellCount1 - sqd.stockData.SellCount2)
                        {
                            BuyMoneyAmt += sqd.stockData.SellCount1 * sqd.stockData.SellPrice1 + sqd.stockData.SellCount2 * sqd.stockData.SellPrice2 + (model.OrderNumber - sqd.stockData.SellCount1 - sqd.stockData.SellCount2) * (sqd.stockData.SellPrice3 != 0 ? sqd.stockData.SellPrice3 : sqd.stockData.SellPrice2 != 0 ? sqd.stockData.SellPrice2 : sqd.stockData.SellPrice1 != 0 ? sqd.stockData.SellPrice1 : sqd.stockData.NewPrice != 0 ? sqd.stockData.NewPrice : sqd.stockData.PrevClose);
                        }
                        else if (sqd.stockData.SellCount4 >= model.OrderNumber - sqd.stockData.SellCount1 - sqd.stockData.SellCount2 - sqd.stockData.SellCount3)
                        {
                            BuyMoneyAmt += sqd.stockData.SellCount1 * sqd.stockData.SellPrice1 + sqd.stockData.SellCount2 * sqd.stockData.SellPrice2 + sqd.stockData.SellCount3 * sqd.stockData.SellPrice3 + (model.OrderNumber - sqd.stockData.SellCount1 - sqd.stockData.SellCount2 - sqd.stockData.SellCount3) * (sqd.stockData.SellPrice4 != 0 ? sqd.stockData.SellPrice4 : sqd.stockData.SellPrice3 != 0 ? sqd.stockData.SellPrice3 : sqd.stockData.SellPrice2 != 0 ? sqd.stockData.SellPrice2 : sqd.stockData.SellPrice1 != 0 ? sqd.stockData.SellPrice1 : sqd.stockData.NewPrice != 0 ? sqd.stockData.NewPrice : sqd.stockData.PrevClose);
                        }
                        else
                        {
                            // Any quantity beyond the first four levels is priced entirely at
                            // level five, or at its fallback.
                            BuyMoneyAmt += sqd.stockData.SellCount1 * sqd.stockData.SellPrice1 + sqd.stockData.SellCount2 * sqd.stockData.SellPrice2 + sqd.stockData.SellCount3 * sqd.stockData.SellPrice3 + sqd.stockData.SellCount4 * sqd.stockData.SellPrice4 + (model.OrderNumber - sqd.stockData.SellCount1 - sqd.stockData.SellCount2 - sqd.stockData.SellCount3 - sqd.stockData.SellCount4) * (sqd.stockData.SellPrice5 != 0 ? sqd.stockData.SellPrice5 : sqd.stockData.SellPrice4 != 0 ? sqd.stockData.SellPrice4 : sqd.stockData.SellPrice3 != 0 ? sqd.stockData.SellPrice3 : sqd.stockData.SellPrice2 != 0 ? sqd.stockData.SellPrice2 : sqd.stockData.SellPrice1 != 0 ? sqd.stockData.SellPrice1 : sqd.stockData.NewPrice != 0 ? sqd.stockData.NewPrice : sqd.stockData.PrevClose);
                        }
                    }
                    else
                    {
                        if (sqd.stockData.BuyCount1 >= model.OrderNumber)
                        {
                            BuyMoneyAmt += model.OrderNumber * (sqd.stockData.BuyPrice1 != 0 ? sqd.stockData.BuyPrice1 : sqd.stockData.NewPrice != 0 ? sqd.stockData.NewPrice : sqd.stockData.PrevClose);
                        }
                        else if (sqd.stockData.BuyCount2 >= model.OrderNumber - sqd.stockData.BuyCount1)
                        {
                            BuyMoneyAmt += sqd.stockData.BuyCount1 * sqd.stockData.BuyPrice1 + (model.OrderNumber - sqd.stockData.BuyCount1) * (sqd.stockData.BuyPrice2 != 0 ? sqd.stockData.BuyPrice2 : sqd.stockData.BuyPrice1 != 0 ? sqd.stockData.BuyPrice1 : sqd.stockData.NewPrice != 0 ? sqd.stockData.NewPrice : sqd.stockData.PrevClose);
                        }
                        else if (sqd.stockData.BuyCount3 >= model.OrderNumber - sqd.stockData.BuyCount1 - sqd.stockData.BuyCount2)
                        {
                            BuyMoneyAmt += sqd.stockData.BuyCount1 * sqd.stockData.BuyPrice1 + sqd.stockData.BuyCount2 * sqd.stockData.BuyPrice2 + (model.OrderNumber - sqd.stockData.BuyCount1 - sqd.stockData.BuyCount2) * (sqd.stockData.BuyPrice3 != 0 ? sqd.stockData.BuyPrice3 : sqd.stockData.BuyPrice2 != 0 ? sqd.stockData.BuyPrice2 : sqd.stockData.BuyPrice1 != 0 ? sqd.stockData.BuyPrice1 : sqd.stockData.NewPrice != 0 ? sqd.stockData.NewPrice : sqd.stockData.PrevClose);
                        }
                        else if (sqd.stockData.BuyCount4 >= model.OrderNumber - sqd.stockData.BuyCount1 - sqd.stockData.BuyCount2 - sqd.stockData.BuyCount3)
                        {
                            BuyMoneyAmt += sqd.stockData.BuyCount1 * sqd.stockData.BuyPrice1 + sqd.stockData.BuyCount2 * sqd.stockData.BuyPrice2 + sqd.stockData.BuyCount3 * sqd.stockData.BuyPrice3 + (model.OrderNumber - sqd.stockData.BuyCount1 - sqd.stockData.BuyCount2 - sqd.stockData.BuyCount3) * (sqd.stockData.BuyPrice4 != 0 ? sqd.stockData.BuyPrice4 : sqd.stockData.BuyPrice3 != 0 ? sqd.stockData.BuyPrice3 : sqd.stockData.BuyPrice2 != 0 ? sqd.stockData.BuyPrice2 : sqd.stockData.BuyPrice1 != 0 ? sqd.stockData.BuyPrice1 : sqd.stockData.NewPrice != 0 ? sqd.stockData.NewPrice : sqd.stockData.PrevClose);
                        }
                        else
                        {
                            BuyMoneyAmt += sqd.stockData.BuyCount1 * sqd.stockData.BuyPrice1 + sqd.stockData.BuyCount2 * sqd.stockData.BuyPrice2 + sqd.stockData.BuyCount3 * sqd.stockData.BuyPrice3 + sqd.stockData.BuyCount4 * sqd.stockData.BuyPrice4 + (model.OrderNumber - sqd.stockData.BuyCount1 - sqd.stockData.BuyCount2 - sqd.stockData.BuyCount3 - sqd.stockData.BuyCount4) * (sqd.stockData.BuyPrice5 != 0 ? sqd.stockData.BuyPrice5 : sqd.stockData.BuyPrice4 != 0 ? sqd.stockData.BuyPrice4 : sqd.stockData.BuyPrice3 != 0 ? sqd.stockData.BuyPrice3 : sqd.stockData.BuyPrice2 != 0 ? sqd.stockData.BuyPrice2 : sqd.stockData.BuyPrice1 != 0 ? sqd.stockData.BuyPrice1 : sqd.stockData.NewPrice != 0 ? sqd.stockData.NewPrice : sqd.stockData.PrevClose);

                        }
                    }
                    // Raw cost is divided by PriceUnit, with 0 treated as 1000. For example,
                    // 15,005,000 ÷ 1000 = 15,005.
                    SellMoneyAmt += (BuyMoneyAmt / (sqd.stockData.PriceUnit == 0 ? 1000 : sqd.stockData.PriceUnit));
                }
            }

            // PanKou = lots × (best bid when opening, best ask when closing, or the last price
            // when that side is 0) − (basket cost + replace cash) ÷ contract unit. For example, 1
            // × 4001 − (1,150,000 + 50,000) ÷ 300 = 1.
            PanKou = this.FuturesNum * (IsOpenPosition ? (bid1 == 0 ? BuyPrice : bid1) : (ask1 == 0 ? BuyPrice : ask1)) -
                (SellMoneyAmt + this.ReplaceCash.Value) / selectedContractCode.Contract_unit;
        }

        /// <summary>
        /// Saves the hedge record for an order batch. isFutu blanks every basket field so
        /// SpotBasket is not read when it may be null, and isSpot zeroes only PanKou.
        /// </summary>
        private void DoSaveBasketHedg(int BatchNo, bool isFutu = false, bool isSpot = false)
        {
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_17_125DTO req = new ReqFuncpubL_17_125DTO(item.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.co_no = item.CommonDTO.opor_co_no;
            req.basket_id = isFutu ? 0 : this.SpotBasket.BasketId;
            req.basket_name = isFutu ? "" : this.SpotBasket.BasketName;
            req.basket_copies = isFutu ? 0 : this.SpotNum;
            req.cash_replace_amt = isFutu ? 0 : this.ReplaceCash.Value;
            // The futures and spot quantity fields are always sent as 0.
            req.futu_qty = 0;
            req.spot_qty = 0;
            req.hedging_pankou = isFutu || isSpot ? 0 : this.PanKou;
            req.basket_base_diff = isFutu ? 0 : this.BasketBaseDiff;
            req.name_base_diff = this.NameBaseDiff;
            req.track_base_diff = isFutu ? 0 : this.TrackBaseDiff;
            req.comm_trd_type = 2;
            req.record_batch_no = BatchNo;
            string ErrorInfo;

            // A send failure goes only to the file log. A server-side failure is reported by
            // req_OnSaveBasketReceviedCallBack.
            if (!item.TradeLogic.AsyncSend(req, out ErrorInfo, req_OnSaveBasketReceviedCallBack, 5000))
            {
                Logger.Info("期现对冲订单对冲篮子信息保存失败" + ErrorInfo);
            }
        }

        private void req_OnSaveBasketReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSaveBasketReceviedCallBack;

            if (!req.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage("对冲篮子信息保存失败" + req.ErrorMessage, 0, 1);
            }
        }

        //修改参数设置
        private void DoModifyBasketHedg()
        {
            // Updates the saved record's basket copies with the spotNum snapshot. The record is
            // keyed by the instruction's CommandBatchNo and the operator's init date.
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_17_128DTO req = new ReqFuncpubL_17_128DTO(item.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.co_no = item.CommonDTO.opor_co_no;
            req.basket_copies = this.spotNum;
            req.record_batch_no = this.CommandBatchNo;
            req.init_date = OperatorManager.Instance.GetOperatorInfo().InitDate;
            string ErrorInfo;

            if (!item.TradeLogic.AsyncSend(req, out ErrorInfo, req_OnModifyBasketReceviedCallBack, 5000))
            {
                Logger.Error("指令对冲篮子信息修改失败" + ErrorInfo);
            }
        }

        private void req_OnModifyBasketReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnModifyBasketReceviedCallBack;

            if (!req.IsSuccess)
            {
                Logger.Error("指令对冲篮子信息修改失败" + req.ErrorInfo);
            }
        }

        /// <summary>
        /// 期货下单按钮操作
        /// </summary>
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
        ICommand _OKFutuCommand;
        /// <summary>
        /// Futures-only send: it requires a contract and lots, takes an order batch, saves a
        /// futures-only hedge record, sends the order, and optionally clears the entries.
        /// </summary>
        private void DoOKFutu()
        {
            if (this.SelectedContractCode == null)
            {
                Alert("请填写合约代码");
                return;
            }
            if (FuturesNum < 0.000001)
            {
                Alert("下单数量为零");
                return;
            }
            int BatchNo = 0;
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            if (item != null)
            {
                BatchNo = item.GetOrderBatchNo();
                if (BatchNo == 0)
                {
                    Alert("获取订单批号失败");
                    return;
                }
            }

            DoSaveBasketHedg(BatchNo, true, false);

            DoFutuOrder(BatchNo);

            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
            {
                this.FuturesQtyNum = 0;
                this.SpotQtyNum = 0;
            }
        }

        private void DoFutuOrder(int BatchNo)
        {
            // The command id comes from the futures command of this instruction, or 0 when there
            // is none. The callers only reach this method with a futures account selected.
            FutuCommandInfoModel CommandInfo = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo().FirstOrDefault(p => p.comm_batch_no == CommandBatchNo);
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdfutuL_4_11DTO OrderReq = new ReqFunctdfutuL_4_11DTO(item.CommonDTO);
            OrderReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(OrderReq.CommonDTO.function_code);
            // The fixed operation-way code "38" is also used for spot orders.
            OrderReq.order_oper_way = "38";
            OrderReq.hedge_type = this.HedgeType;
            OrderReq.exch_group_no = this.SelectedFuturesAccount.Exch_group_No;
            OrderReq.asset_acco_no = this.SelectedFuturesAccount.AssetAccoNo;
            OrderReq.exch_no = this.SelectedContractCode.Exchange_no;
            OrderReq.contrc_code = this.SelectedContractCode.Contract_code;
            OrderReq.contrc_name = this.SelectedContractCode.Contract_name;
            OrderReq.contrc_dir = this.ContrcDir;
            OrderReq.order_dir = this.OrderDir;
            // The order goes out with the lot count and price as they stand, using the order batch
            // BatchNo and not the instruction's batch number.
            OrderReq.order_qty = this.FuturesNum;
            OrderReq.order_price = this.FuturesPrice.Value;
            OrderReq.order_batch_no = BatchNo;
            OrderReq.comm_id = CommandInfo == null ? 0 : CommandInfo.comm_id;
            string ErrorInfo;
            if (!item.TradeLogic.AsyncSend(OrderReq, out ErrorInfo, req_OnFutuOrderReceviedCallBack, 5000))
            {
                MessageLogCenter.Instance.AddErrorMessage(ErrorInfo);
            }
        }

        /// <summary>
        /// 期货下单返回回调
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void req_OnFutuOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Both success and failure are written through AddErrorMessage into the message log.
            req.OnReceviedCallBack -= req_OnFutuOrderReceviedCallBack;
            if (req.IsSuccess)
            {
                MessageLogCenter.Instance.AddErrorMessage("期货订单下达成功");
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage("期货订单下达失败" + req.ErrorMessage);
            }
        }
        #endregion

        #region 现货下单操作
        /// <summary>
        /// 现货下单按钮操作
        /// </summary>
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
        ICommand _OKSpotCommand;

        /// <summary>
        /// Spot-only send: it requires a basket and at least one selected row with positive
        /// quantity and price, then saves a spot-only record and sends the orders.
        /// </summary>
        private void DoOKSpot()
        {
            if (this.SpotBasket == null)
            {
                Alert("请选择现货篮子");
                return;
            }
            if (this.SelectedSpotBasket == null || this.SelectedSpotBasket.ChooseSpotBaskets.FirstOrDefault(o => o.OrderNumber > 0 && o.OrderPrice > 0 && o.IsSelected) == null)
            {
                Alert("选中的现货委托数量与价格不能全部为零");
                return;
            }
            int BatchNo = 0;
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            if (item != null)
            {
                BatchNo = item.GetOrderBatchNo();
                if (BatchNo == 0)
                {
                    Alert("获取订单批号失败");
                    return;
                }
            }

            DoSaveBasketHedg(BatchNo, false, true);

            DoSpotOrder(BatchNo);

            if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
            {
                this.FuturesQtyNum = 0;
                this.SpotQtyNum = 0;
            }
        }

        /// <summary>
        /// checkedNum counts down the rows being sent. isModify becomes true when the last order
        /// request is built; the next successful acknowledgement processed after that triggers
        /// DoModifyBasketHedg once.
        /// </summary>
        int checkedNum;
        bool isModify = false;

        private void DoSpotOrder(int BatchNo)
        {
            Operator item = OperatorManager.Instance.GetOperatorInfo();
            // Only rows with positive quantity, positive price and IsSelected are sent. Each one
            // is sent as its own request.
            var res = SelectedSpotBasket.ChooseSpotBaskets.Where(o => o.OrderNumber > 0 && o.OrderPrice > 0 && o.IsSelected);
            spotNum = this.SpotNum;
            checkedNum = res.Count();
            foreach (SpotBasketModel obj in res)
            {
                checkedNum--;
                if (checkedNum == 0)
                {
                    isModify = true;
                }
                StockCommandInfoModel CommandInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo().FirstOrDefault(p => p.Batch_no == CommandBatchNo && p.StockCodeNo == obj.StockCodeNo);
                ReqFunctdsecuL_4_11DTO OrderReq = new ReqFunctdsecuL_4_11DTO(item.CommonDTO);
                OrderReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(OrderReq.CommonDTO.function_code);
                OrderReq.order_oper_way = "38";
                OrderReq.exch_group_no = this.SelectedSpotAccount.Exch_group_No;
                OrderReq.asset_acco_no = this.SelectedSpotAccount.AssetAccoNo;
                OrderReq.exch_no = obj.ExchangeNo;
                OrderReq.stock_code = obj.StockCode;
                OrderReq.order_dir = obj.Direction;
                OrderReq.order_qty = obj.OrderNumber;
                OrderReq.order_price = obj.OrderPrice;
                OrderReq.order_batch_no = BatchNo;
                // Each row must have a matching stock command, because its Command_id is read
                // directly. Rows from the constituent fetch had one when they were built.
                OrderReq.comm_id = CommandInfo.Command_id;

                string ErrorInfo;
                if (!item.TradeLogic.AsyncSend(OrderReq, out ErrorInfo, req_OnSpotOrderReceviedCallBack, 5000))
                {
                    MessageLogCenter.Instance.AddErrorMessage(ErrorInfo);
                }

            }
        }

        /// <summary>
        /// 现货下单返回回调
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The reply is handled through myDispatachInvoke, so the isModify check and reset
            // happen there together with the handler detach.
            myDispatachInvoke((Action)(() =>
            {
                req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
                if (req.IsSuccess)
                {
                    if (isModify)
                    {
                        Console.WriteLine("执行修改篮子对冲信息");
                        // The record update runs once per send batch, with the flag reset right
                        // after.
                        DoModifyBasketHedg();
                        isModify = false;
                    }

                }
                else
                {
                    MessageLogCenter.Instance.AddErrorMessage("现货订单下达失败" + req.ErrorMessage);
                }
            }));

        }
        #endregion

        /// <summary>
        /// Index prices for the three subscribed codes, already divided by PriceUnit. They stay 0
        /// until the first quote arrives, which makes NameBaseDiff equal to the futures price.
        /// </summary>
        List<double> prices = new List<double>()
        {
            0,
            0,
            0
        };

        /// <summary>
        /// Quotes for the selected contract update FutuLastPrice and, while autoPrice is armed, the
        /// price field. Every other quote, including the index codes, runs CalcFutuAmt on the
        /// futures account and may update prices.
        /// </summary>
        public void OnQuotationRecevied(Commom.Extensions.QuotationData obj)
        {
            if (this.SelectedContractCode != null && obj != null && obj.Code == this.SelectedContractCode.Contract_code && obj.ExchangeNo == this.SelectedContractCode.Exchange_no)
            {
                FutuLastPrice = obj.futuData.LastPrice;
                if (autoPrice)
                {
                    // The price starts at the last price and may be replaced. The setting read
                    // depends on OrderDir: 1 reads buy_price_type, anything else reads
                    // sell_price_type.
                    this.FuturesPrice = obj.futuData.LastPrice;
                    string buyOrSell_price_config = ConfigCenter.Instance.GetConfigStr(configtype, this.OrderDir == 1 ? "buy_price_type" : "sell_price_type");

                    // Setting "1" takes the best bid when the ask is positive, and "2" takes the
                    // best ask when the bid is positive. "3" or an empty setting takes the command
                    // limit price when positive. Any other value keeps the last price.
                    if (buyOrSell_price_config == "1" && obj.futuData.AskPrice1 > 0)
                    {
                        this.FuturesPrice = obj.futuData.BidPrice1;
                    }
                    else if (buyOrSell_price_config == "2" && obj.futuData.BidPrice1 > 0)
                    {
                        this.FuturesPrice = obj.futuData.AskPrice1;
                    }
                    else if (buyOrSell_price_config == "3" || buyOrSell_price_config == "")
                    {
                        FutuCommandInfoModel CommandInfo = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo().FirstOrDefault(p => p.comm_batch_no == CommandBatchNo);
                        if (CommandInfo != null && CommandInfo.comm_limit_price > 0)
                        {
                            this.FuturesPrice = CommandInfo.comm_limit_price;
                        }
                    }
                    
                    // Disarmed after one quote, so later ticks leave a typed price alone until
                    // another contract is assigned.
                    autoPrice = false;

                }
            }
            else
            {
                if (SelectedFuturesAccount != null)
                {
                    SelectedFuturesAccount.CalcFutuAmt();
                }
                if (obj.Code == "000300" && obj.ExchangeNo == 1)
                {
                    // For example, a NewPrice of 3,990,000 with PriceUnit 1000 stores 3990. A
                    // PriceUnit of 0 is treated as 1000.
                    prices[0] = (obj.stockData.NewPrice) / ((double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit));
                }
                if (obj.Code == "000016" && obj.ExchangeNo == 1)
                {
                    prices[1] = (obj.stockData.NewPrice) / ((double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit));
                }
                if (obj.Code == "000905" && obj.ExchangeNo == 1)
                {
                    prices[2] = (obj.stockData.NewPrice) / ((double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit));
                }
            }

        }
    }
}
