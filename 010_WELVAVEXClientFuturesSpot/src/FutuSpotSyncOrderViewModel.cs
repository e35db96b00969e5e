/*
 * Drives a WPF order screen that places a futures order together with a weighted stock basket for
 * the hedging plan last double-clicked in a monitor view. The chosen plan selects the contract,
 * hedging combination, accounts and basket rows. Volume edits and a 2.5-second timer feed
 * DoCalcOrderQty and UpdateBasketQout, which size futures lots and per-stock quantities so that
 * the basket value tracks the futures value divided by the plan's hedging ratio. Four order
 * commands validate inputs and ask for confirmations, then either open a confirmation dialog or
 * send asynchronous requests whose replies are tallied in shared counters. Subscriptions made in
 * the constructor are released in UnInit.
 */
using LDsdkDefineEx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using WELVAVEX.ClientPlugin;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using System.Windows;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom;
using Telerik.Windows.Controls;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using WELVAVEX.Client.Commom.Enums;
using System.Windows.Threading;
using WELVAVEX.Client.Contract;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.MessageManager;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.TradingInfo;
using System.Windows.Media.TextFormatting;
using WELVAVEX.Client.FuturesSpot;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// Implements IQuotaCallBack so QuotationDataCenter can push quotes into OnQuotationRecevied.
    /// The same instance is passed as the subscriber in every SubQuotation call, and UnInit removes
    /// all of them at once with RemoveSubQuotation(this).
    /// </summary>
    public class FutuSpotSyncOrderViewModel : LDWindowViewModel, IQuotaCallBack
    {
        #region 属性
        /// <summary>
        /// Border style of the order panel. The two direction setters switch it between the buy and
        /// sell styles from LDStyle.
        /// </summary>
        private Style backgroundBrush;
        public Style BackgroundBrush
        {
            get { return backgroundBrush; }
            set { SetProperty(ref backgroundBrush, value); }
        }

        /// <summary>
        /// Opening-direction flag, paired with isEveningUp. Setting either one to true clears the
        /// other and restyles labels, units and buttons. Setting one to false leaves the other
        /// untouched, so both can be false, for example when the saved Dir is neither 1 nor 2.
        /// </summary>
        private bool isOpenPosition;
        public bool IsOpenPosition
        {
            get
            {
                return isOpenPosition;
            }

            set
            {
                // The equality guard ends the mutual calls between the two setters. IsEveningUp =
                // false below re-enters that setter only if it was true, and that call does
                // nothing further because its new value is false.
                if (isOpenPosition != value)
                {
                    SetProperty(ref isOpenPosition, value);
                    if (value)
                    {
                        IsEveningUp = false;
                        // In opening mode FreeMargin holds available futures funds, shown with two
                        // decimals in currency units. The closing branch of IsEveningUp switches
                        // the same field to closeable lots with zero decimals.
                        AvailText = "期货可用金额";
                        FreeMarginUnit = "元";
                        FreeMarginNDD = 2;
                        BackgroundBrush = LDStyle.BuyBorderStock;
                        // Application.FindResource throws when the key is not in the application
                        // resources. BuyButtonStyle and SellButtonStyle must therefore exist
                        // before any direction is set, which already happens in the constructor.
                        ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                        CloseOpenBtnText = "补齐期现敞口";
                        CloseBasketOpenBtnText = "补齐篮子敞口";
                    }
                }
            }
        }

        /// <summary>
        /// Closing-direction flag. While it is true, FreeMargin means the closeable volume of the
        /// selected contract, and the futures position handlers and SelectedHedgeTypeFlag keep that
        /// value up to date.
        /// </summary>
        private bool isEveningUp;
        public bool IsEveningUp
        {
            get
            {
                return isEveningUp;
            }

            set
            {
                if (isEveningUp != value)
                {
                    SetProperty(ref isEveningUp, value);
                    if (value)
                    {
                        IsOpenPosition = false;
                        AvailText = "期货可平数量";
                        FreeMarginUnit = "手";
                        FreeMarginNDD = 0;
                        BackgroundBrush = LDStyle.SellBorderStock;
                        // Uses the sell style and the closing captions, the mirror of the opening
                        // branch. Every caption and unit set here must have a counterpart in the
                        // IsOpenPosition setter, or switching back would leave stale text.
                        ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                        CloseOpenBtnText = "平齐期现敞口";
                        CloseBasketOpenBtnText = "平齐篮子敞口";
                    }
                }
            }
        }

        /// <summary>
        /// Replaced as a whole on the UI dispatcher by req_OnHedgingCombinationReceviedCallBack
        /// rather than edited in place. Bindings therefore receive a new collection after each
        /// reload.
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
                SetProperty(ref _HedgingCombinationList, value);
            }
        }

        /// <summary>
        /// Backing field of the chosen hedging combination. SaveSetConfig saves its number so the
        /// next session can preselect it.
        /// </summary>
        private HedgingCombinationModel _SelectedHedgingCombination;
        public HedgingCombinationModel SelectedHedgingCombination
        {
            get
            {
                return _SelectedHedgingCombination;
            }

            // Choosing a combination selects the futures and spot accounts whose account number,
            // exchange group and product all match it, then refreshes FreeMargin and
            // AvailableAmount. A null value only clears the selection and keeps the previously
            // selected accounts.
            set
            {
                SetProperty(ref _SelectedHedgingCombination, value);

                if (value != null)
                {
                    // FirstOrDefault yields null when the combination names an account that is not
                    // in FuturesAccountList, for instance one rejected by the product filter in
                    // GetAccountList. The branches below then treat the free figure as 0.
                    SelectedFuturesAccount = FuturesAccountList.FirstOrDefault(o => o.AssetAccoNo == value.FutuAccount && o.Exch_group_No == value.FutuExchangeGroup && o.Product_No == value.FutuProduct);
                    if (SelectedFuturesAccount != null)
                    {
                        SelectedFuturesAccount.CalcFutuAmt();
                    }
                    // Opening uses the account's Available, recomputed by CalcFutuAmt just above.
                    // Closing uses the closeable volume of the current contract position for the
                    // selected hedge flag. That volume is 0 when no contract is selected or no
                    // position exists.
                    if (IsOpenPosition)
                    {
                        FreeMargin = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.Available;
                    }
                    else
                    {
                        FreeMargin = 0;
                        if (SelectedFuturesAccount != null && SelectedContractCode != null)
                        {
                            // The direction argument evaluates to 2 in this branch because it runs
                            // only when IsOpenPosition is false. The hedge flag falls back to 2
                            // when none is selected.
                            var position = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo,
                                    SelectedFuturesAccount.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? 1 : 2, SelectedHedgeTypeFlag == null ? 2 : SelectedHedgeTypeFlag.PriceTypeNo);
                            FreeMargin = position == null ? 0 : new TradingInfo.PositionInfo(position).CanCloseVolume;
                        }
                    }
                    // Spot side of the same lookup. AvailableAmount takes the matched spot
                    // account's Available, or 0 when no spot account matches.
                    SelectedSpotAccount = SpotAccountList.FirstOrDefault(o => o.AssetAccoNo == value.SpotAccount && o.Exch_group_No == value.SpotExchangeGroup && o.Product_No == value.SpotProduct);
                    AvailableAmount = SelectedSpotAccount == null ? 0 : SelectedSpotAccount.Available;
                }
            }
        }

        /// <summary>
        /// Filled once by GetAccountList in the constructor. The combination setter searches it by
        /// account number, exchange group and product.
        /// </summary>
        private ObservableCollection<AccountModel> _FuturesAccountList = new ObservableCollection<AccountModel>();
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
        /// Selected futures account. Many handlers compare incoming account, position and order
        /// data with its exchange group, account number and product before they act.
        /// </summary>
        private AccountModel _SelectedFuturesAccount;
        public AccountModel SelectedFuturesAccount
        {
            get { return _SelectedFuturesAccount; }
            set
            {
                if (_SelectedFuturesAccount != value)
                {
                    SetProperty(ref _SelectedFuturesAccount, value);
                }
            }
        }

        /// <summary>
        /// Three fixed hedge flags built by GetHedgeTypeFlagList. The selected number travels as
        /// hedge_type in the margin, futures order and execution-record requests.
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
                    SetProperty(ref _HedgeTypeFlagList, value);
                }
            }
        }

        /// <summary>
        /// The hedge flag matters in two places. Closeable volume is kept per flag, so it is reread
        /// while closing. The margin ratio request carries the flag, so GetMarginLevel is sent
        /// again.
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
                    SetProperty(ref _SelectedHedgeTypeFlag, value);
                    // Skipped while opening, because FreeMargin then holds funds and the futures
                    // account events keep it current.
                    if(IsEveningUp && SelectedFuturesAccount != null && SelectedContractCode != null)
                    {
                        var position = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo,
                            SelectedFuturesAccount.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? 1 : 2, SelectedHedgeTypeFlag == null ? 2 : SelectedHedgeTypeFlag.PriceTypeNo);
                        FreeMargin = position == null ? 0 : new TradingInfo.PositionInfo(position).CanCloseVolume;
                    }
                    // Returns at once while no contract is selected, which is the case when the
                    // constructor builds the flag list.
                    GetMarginLevel();
                }
            }
        }

        /// <summary>
        /// Set from the plan row in DoubleClickProjectMonitor and cleared by ClearSelectionCommand.
        /// The setter has no side effects, so callers refresh dependents such as the margin ratio.
        /// Sizing returns 0 while it is null.
        /// </summary>
        private ContractCodeInfo selectedContractCode;
        public ContractCodeInfo SelectedContractCode
        {
            get { return selectedContractCode; }
            set
            {
                SetProperty(ref selectedContractCode, value);
            }
        }

        /// <summary>
        /// Created in the constructor, unlike the order commands further down, which are created
        /// lazily the first time they are read.
        /// </summary>
        public DelegateCommand<object> ClearSelectionCommand { get; private set; }
        /// <summary>
        /// Clears the contract and its text box. MarginLevelStr is rebuilt only the next time
        /// MarginLevel is assigned, which happens after a margin reply.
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
            set { SetProperty(ref crossButtonVisibility, value); }
        }

        /// <summary>
        /// Requests the margin ratio for the selected contract, futures account and hedge flag. The
        /// reply arrives in req_OnGetMarginLevelReceviedCallBack, which sets MarginLevel. A send
        /// refused locally is only logged, so the previous MarginLevel stays in effect.
        /// </summary>
        private void GetMarginLevel()
        {
            if (SelectedContractCode == null)
            {
                return;
            }
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            var req = new ReqFuncpubL_18_303DTO(op.CommonDTO);
            // The menu number is looked up from the function code before sending. The same two
            // steps precede every request built in this class.
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            // Account number 0 is sent when no futures account has been selected yet.
            req.asset_acco_no = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.AssetAccoNo;
            req.contrc_code_no = SelectedContractCode.Contrc_code_no;
            req.contrc_type = SelectedContractCode.Contrc_type;
            req.exch_no = SelectedContractCode.Exchange_no;
            req.hedge_type = SelectedHedgeTypeFlag == null ? 2 : SelectedHedgeTypeFlag.PriceTypeNo;
            // contrc_dir 1 and order_dir 2 are fixed values, whatever IsOpenPosition or
            // IsEveningUp currently holds.
            req.contrc_dir = 1;
            req.order_dir = 2;
            string error;
            if (!op.TradeLogic.AsyncSend(req, out error, req_OnGetMarginLevelReceviedCallBack))
            {
                MessageLogCenter.Instance.AddErrorMessage(error, 0, 0, null, null);
            }
        }

        /// <summary>
        /// Detaches itself from the request's event before reading the reply. The ratio comes from
        /// the first returned row, and an empty result leaves the old MarginLevel in place. A
        /// failure goes to the message log with the server's error text.
        /// </summary>
        private void req_OnGetMarginLevelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnGetMarginLevelReceviedCallBack;
            if (req.IsSuccess)
            {
                var lst = FeeFutuClient.GetFuncpubL_18_303Models(req, unpacker);
                if (lst.Count > 0)
                {
                    MarginLevel = lst[0].margin_ratio;
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage("获取保证金比例失败" + req.ErrorInfo, 0, 0, null, null);
            }
        }

        /// <summary>
        /// Text of the contract code box, cleared together with SelectedContractCode.
        /// </summary>
        private string codeText;

        public string CodeText
        {
            get { return codeText; }
            set
            {
                SetProperty(ref codeText, value);
            }
        }

        /// <summary>
        /// Every assignment rebuilds the label. With no contract selected it clears the label and
        /// zeroes MarginDeposit instead. Example: 0.12 formatted with "p0" shows as twelve percent,
        /// with spacing and symbol following the current culture.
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
                SetProperty(ref _MarginLevel, value);
                if (SelectedContractCode != null)
                {
                    MarginLevelStr = "保证金比例:" + MarginLevel.ToString("p0");
                }
                else
                {
                    MarginLevelStr = "";
                    MarginDeposit = 0;
                }
            }
        }

        /// <summary>
        /// Display text for the margin ratio. Only the MarginLevel setter writes it.
        /// </summary>
        private string _MarginLevelStr;
        public string MarginLevelStr
        {
            get
            {
                return _MarginLevelStr;
            }

            set
            {
                SetProperty(ref _MarginLevelStr, value);
            }
        }

        /// <summary>
        /// Caption shown beside FreeMargin. The direction setters switch it between the funds and
        /// closeable-quantity wording.
        /// </summary>
        private string _AvailText;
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

        /// <summary>
        /// Carries one of two meanings depending on direction: available futures funds when
        /// opening, closeable lots when closing. When closing, DoOKDouble and DoOKFutu compare it
        /// with FutuQty, and DoCloseOpen uses it as the upper bound on its lot count.
        /// </summary>
        private double _FreeMargin;
        public double FreeMargin
        {
            get { return _FreeMargin; }
            set
            {
                if (_FreeMargin != value)
                    SetProperty(ref _FreeMargin, value);
            }
        }

        /// <summary>
        /// Unit caption for FreeMargin: currency while opening, lots while closing.
        /// </summary>
        private string _FreeMarginUnit;
        public string FreeMarginUnit
        {
            get { return _FreeMarginUnit; }
            set
            {
                if (_FreeMarginUnit != value)
                    SetProperty(ref _FreeMarginUnit, value);
            }
        }

        /// <summary>
        /// Number of decimals used to display FreeMargin: 2 for funds, 0 for lots.
        /// </summary>
        private int _FreeMarginNDD;
        public int FreeMarginNDD
        {
            get { return _FreeMarginNDD; }
            set
            {
                if (_FreeMarginNDD != value)
                    SetProperty(ref _FreeMarginNDD, value);
            }
        }

        /// <summary>
        /// Spot accounts accepted by the product filter, filled once in GetAccountList.
        /// </summary>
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

        /// <summary>
        /// Filter key for spot positions, pending spot orders and spot account events. It is set by
        /// the hedging combination setter.
        /// </summary>
        private AccountModel _SelectedSpotAccount;
        public AccountModel SelectedSpotAccount
        {
            get { return _SelectedSpotAccount; }
            set
            {
                if (_SelectedSpotAccount != value)
                {
                    SetProperty(ref _SelectedSpotAccount, value);
                }
            }
        }

        /// <summary>
        /// Spot account Available, refreshed by the combination setter and by both spot account
        /// events.
        /// </summary>
        private double _AvailableAmount;
        public double AvailableAmount
        {
            get { return _AvailableAmount; }
            set
            {
                if (_AvailableAmount != value)
                    SetProperty(ref _AvailableAmount, value);
            }
        }

        /// <summary>
        /// The two quantity types rebuilt by GetQtyTypeList. Their labels depend on the plan's
        /// HedgingType, but their numbers are always 1 for absolute and 2 for proportional.
        /// </summary>
        private ObservableCollection<ContractPriceType> qtyTypeInfos = new ObservableCollection<ContractPriceType>();
        public ObservableCollection<ContractPriceType> QtyTypeInfos
        {
            get
            {
                return qtyTypeInfos;
            }
            set
            {
                SetProperty(ref qtyTypeInfos, value);
            }
        }

        /// <summary>
        /// Changing the quantity type unlocks and zeroes Volume, because a figure typed as an
        /// amount or lot count means something else as a percentage. Type 1 is an absolute value
        /// with no upper limit. Type 2 is a percentage of the plan's HedgingValue, capped at 100.
        /// </summary>
        private ContractPriceType qtyTypeInfo;
        public ContractPriceType QtyTypeInfo
        {
            get
            {
                return qtyTypeInfo;
            }
            set
            {
                // The old value is read before SetProperty stores the new one. The Volume = 0
                // assignment therefore runs DoCalcOrderQty while the previous type is still
                // current.
                if (QtyTypeInfo != value)
                {
                    IsLockVolume = false;
                    Volume = 0;
                }
                SetProperty(ref qtyTypeInfo, value);
                if (value != null)
                {
                    // Units follow the plan. HedgingType 2 sizes in whole lots with step 1. Any
                    // other HedgingType, or no plan, sizes in currency with step 0.01 and two
                    // decimals, matching the labels GetQtyTypeList builds.
                    if (value.PriceTypeNo == 1)
                    {
                        VolumeMaxnum = double.MaxValue;
                        if (projectMonitor != null && projectMonitor.HedgingType == 2)
                        {
                            VolumeUnit = "手";
                            VolumeSmallChange = 1;
                            VolumeDigits = 0;
                        }
                        else
                        {
                            VolumeUnit = "元";
                            VolumeSmallChange = 0.01;
                            VolumeDigits = 2;
                        }
                    }
                    else if (value.PriceTypeNo == 2)
                    {
                        VolumeUnit = "%";
                        VolumeMaxnum = 100;
                        VolumeSmallChange = 0.01;
                        VolumeDigits = 2;
                    }
                }
            }
        }

        /// <summary>
        /// Quantity entered by the user, read by DoCalcOrderQty according to QtyTypeInfo and the
        /// plan's HedgingType.
        /// </summary>
        private double volume;
        public double Volume
        {
            get
            {
                return volume;
            }

            set
            {
                if (Volume != value)
                {
                    SetProperty(ref volume, value);
                }
                // Runs on every assignment, even when the value is unchanged, so writing the same
                // value forces a fresh sizing from current quotes.
                DoCalcOrderQty();
            }
        }

        /// <summary>
        /// When true, double-clicking another plan keeps the typed Volume and resizes it for that
        /// plan instead of zeroing it. Changing QtyTypeInfo clears the lock.
        /// </summary>
        private bool isLockVolume;
        public bool IsLockVolume
        {
            get
            {
                return isLockVolume;
            }

            set
            {
                if (isLockVolume != value)
                {
                    SetProperty(ref isLockVolume, value);
                }
            }
        }

        /// <summary>
        /// Upper bound for the volume editor: double.MaxValue for absolute input, 100 for
        /// percentages. Only the QtyTypeInfo setter writes it, as it does VolumeUnit,
        /// VolumeSmallChange and VolumeDigits.
        /// </summary>
        private double volumeMaxnum;
        public double VolumeMaxnum
        {
            get { return volumeMaxnum; }
            set { SetProperty(ref volumeMaxnum, value); }
        }

        private string volumeUnit;
        public string VolumeUnit
        {
            get { return volumeUnit; }
            set { SetProperty(ref volumeUnit, value); }
        }

        private double volumeSmallChange;
        public double VolumeSmallChange
        {
            get { return volumeSmallChange; }
            set { SetProperty(ref volumeSmallChange, value); }
        }

        private int volumeDigits;
        public int VolumeDigits
        {
            get { return volumeDigits; }
            set { SetProperty(ref volumeDigits, value); }
        }

        /// <summary>
        /// Futures lots computed by DoCalcOrderQty. FutuCheckData requires it to be positive, and
        /// the futures order, the lot-based plan checks and the execution record all send it.
        /// </summary>
        private long futuQty;
        public long FutuQty
        {
            get
            {
                return futuQty;
            }

            set
            {
                SetProperty(ref futuQty, value);
            }
        }

        /// <summary>
        /// Three futures price bases, consumed by GetFutuPrice: 1 ask, 2 last, 3 bid.
        /// </summary>
        private ObservableCollection<ContractPriceType> _FutuPriceTypeList = new ObservableCollection<ContractPriceType>();
        public ObservableCollection<ContractPriceType> FutuPriceTypeList
        {
            get
            {
                return _FutuPriceTypeList;
            }
            set
            {
                SetProperty(ref _FutuPriceTypeList, value);
            }
        }

        /// <summary>
        /// Selected futures price base. GetPriceTypeList always selects one, so GetFutuPrice and
        /// DoAddProjectMonitorOrder can read it directly.
        /// </summary>
        private ContractPriceType _FutuPriceType;
        public ContractPriceType FutuPriceType
        {
            get
            {
                return _FutuPriceType;
            }

            set
            {
                SetProperty(ref _FutuPriceType, value);
            }
        }

        /// <summary>
        /// Number of price steps added to the chosen futures price. A negative value moves below
        /// it. It is saved to and restored from st.
        /// </summary>
        private int _FutuPriceDeviation;
        public int FutuPriceDeviation
        {
            get
            {
                return _FutuPriceDeviation;
            }

            set
            {
                if (_FutuPriceDeviation != value)
                {
                    SetProperty(ref _FutuPriceDeviation, value);
                }
            }
        }

        /// <summary>
        /// Eleven spot price choices, running from the fifth ask through the last price down to the
        /// fifth bid. GetSpotPrice consumes them.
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
                SetProperty(ref _SpotPriceTypeList, value);
            }
        }

        /// <summary>
        /// Selected spot price base. GetPriceTypeList falls back to 6, the last price, when the
        /// saved number is not in the list.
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
                SetProperty(ref _SpotPriceType, value);
            }
        }

        /// <summary>
        /// Step offset for spot prices. GetSpotPrice applies it in raw quote units before it scales
        /// the price.
        /// </summary>
        private int _SpotPriceDeviation;
        public int SpotPriceDeviation
        {
            get
            {
                return _SpotPriceDeviation;
            }

            set
            {
                if (_SpotPriceDeviation != value)
                {
                    SetProperty(ref _SpotPriceDeviation, value);
                }
            }
        }

        /// <summary>
        /// Estimated futures margin. The value is rounded to two decimals before the change check,
        /// so a recalculation that differs only beyond cents raises no notification. Example:
        /// 576000.004 is stored as 576000.
        /// </summary>
        private double _MarginDeposit;
        public double MarginDeposit
        {
            get { return _MarginDeposit; }
            set
            {
                value = Math.Round(value, 2);
                if (_MarginDeposit != value)
                    SetProperty(ref _MarginDeposit, value);
            }
        }

        /// <summary>
        /// Estimated spot order value. DoCalcOrderQty sets it from OrderQty times OrderTmpPrice,
        /// and DoCloseOpen sets it from CloseOrderQty times the last or computed price.
        /// </summary>
        private double _FrozenFunds;
        public double FrozenFunds
        {
            get { return _FrozenFunds; }
            set
            {
                if (_FrozenFunds != value)
                    SetProperty(ref _FrozenFunds, value);
            }
        }

        /// <summary>
        /// Style of the main order button, swapped by the direction setters.
        /// </summary>
        private Style _ButtonStyle;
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

        /// <summary>
        /// Starts with the opening-mode caption, so the button reads correctly before any direction
        /// setter has run.
        /// </summary>
        private string _CloseOpenBtnText = "补齐期现敞口";
        public string CloseOpenBtnText
        {
            get { return _CloseOpenBtnText; }
            set
            {
                if (_CloseOpenBtnText != value)
                {
                    SetProperty(ref _CloseOpenBtnText, value);
                }
            }
        }

        /// <summary>
        /// Caption for the basket-only gap command. Like the one above, it starts in opening
        /// wording.
        /// </summary>
        private string _CloseBasketOpenBtnText = "补齐篮子敞口";
        public string CloseBasketOpenBtnText
        {
            get { return _CloseBasketOpenBtnText; }
            set
            {
                if (_CloseBasketOpenBtnText != value)
                {
                    SetProperty(ref _CloseBasketOpenBtnText, value);
                }
            }
        }

        /// <summary>
        /// One row per stock of the double-clicked plan's basket that is found in
        /// ContractCodeCenter.StockCodeInfos. Rows are changed in place by the timer, the position
        /// events and the sizing methods, and the list is cleared and refilled on each
        /// double-click.
        /// </summary>
        private ObservableCollection<FutuSpotSyncOrderModel> _BasketStockList = new ObservableCollection<FutuSpotSyncOrderModel>();
        public ObservableCollection<FutuSpotSyncOrderModel> BasketStockList
        {
            get { return _BasketStockList; }
            set
            {
                if (_BasketStockList != value)
                {
                    SetProperty(ref _BasketStockList, value);
                }
            }
        }

        #endregion

        /// <summary>
        /// Saved settings, loaded from the server in the constructor and written back by
        /// SaveSetConfig. They seed direction, combination, hedge flag, price types and deviations.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Cumulative quote subscription list. The constructor adds three reference codes and each
        /// double-click adds basket stocks, after which the whole list is subscribed again.
        /// AddQuotSub keeps entries unique, and entries are only ever added.
        /// </summary>
        private List<SubQuotationCode> listsubs = new List<SubQuotationCode>();
        /// <summary>
        /// Key under which this screen's settings and the befor_confirm option are stored. It is
        /// also handed to the parameter and confirmation dialogs.
        /// </summary>
        private ConfigType configtype = ConfigType.Type25;
        /// <summary>
        /// HedgingType the quantity list was last built for. It starts at 1 because the constructor
        /// builds the list for the non-2 case, with no plan loaded.
        /// </summary>
        private int OldHedgType = 1;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so Timer_Elapsed and
        /// UpdateBasketQout run off the UI thread.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer();
        /// <summary>
        /// Latest scaled prices of the reference codes, in the order 000300, 000016, 000905.
        /// OnQuotationRecevied writes them and UpdateBasketQout reads them. Each slot stays 0 until
        /// a quote arrives.
        /// </summary>
        private List<double> prices = new List<double>() { 0, 0, 0 };
        /// <summary>
        /// The setup order matters. Quotes are subscribed first. Settings are loaded before any
        /// list is built, so the lists can preselect saved values. The direction is applied before
        /// the hedging combination is chosen, so its setter fills FreeMargin with the right
        /// meaning. Every data-center and event-aggregator subscription here is mirrored in UnInit.
        /// </summary>
        public FutuSpotSyncOrderViewModel()
        {
            // GetStockCodeByStr is called twice per code. When it returns null, the entry uses
            // code number 0 with exchange 1 and the text code.
            AddQuotSub(DataToNoMap.Instance.GetStockCodeByStr(1, "000300") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000300").StockCodeNo, 1, "000300");
            AddQuotSub(DataToNoMap.Instance.GetStockCodeByStr(1, "000905") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000905").StockCodeNo, 1, "000905");
            AddQuotSub(DataToNoMap.Instance.GetStockCodeByStr(1, "000016") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000016").StockCodeNo, 1, "000016");
            // Subscribes the reference codes. Their prices reach the prices list through
            // OnQuotationRecevied.
            QuotationDataCenter.Instance.SubQuotation(listsubs, this);
            st = SetupTemplateHelper.LoadFromServer(configtype); //加载设置项
            // Dir 1 selects opening and Dir 2 closing. Setting the matching flag to true clears
            // the other.
            IsOpenPosition = st.Dir == 1;
            IsEveningUp = st.Dir == 2;
            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);
            CrossButtonVisibility = Visibility.Collapsed;
            GetAccountList();
            // The combination request is synchronous, but the selection itself is applied later on
            // the dispatcher, after the constructor has set the direction.
            GetHedgingCombinationList();
            GetPriceTypeList();
            // Deviations are copied from st as int after the price lists exist. SaveSetConfig
            // writes them back.
            SpotPriceDeviation = (int)st.SpotPriceDeviation;
            FutuPriceDeviation = (int)st.FutuPriceDeviation;
            // Selecting the saved hedge flag calls GetMarginLevel, which returns at once because
            // no contract is selected yet.
            GetHedgeTypeFlagList();
            GetQtyTypeList();
            // Account, position and profit events keep FreeMargin, AvailableAmount and the basket
            // holdings current. Each subscription here needs its removal in UnInit.
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountForQueryUpdated += InAccountDataCenter_OnAccountForQueryUpdated;
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountUpdated += InAccountDataCenter_OnAccountUpdated;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated += InStockAccountDataCenter_OnAccountForQueryUpdated;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated += InStockAccountDataCenter_OnAccountUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated += InFutuTradingDataCenter_OnPositionUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied += InFutuTradingDataCenter_OnPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += InStockTradingDataCenter_OnStockPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += InStockTradingDataCenter_OnStockPositionUpdate;
            PositionHelper.FutuPositionHelper.PositionProfitUpdate += FutuPositionHelper_PositionProfitUpdate;
            // A double-click on a plan in the monitor view loads it here. A stop-work event forces
            // the settings to be saved.
            this.EventAggregator.GetEvent<PubSubEvent<DoubleClickFutuSpotSyncProMonitorEventArg>>().Subscribe(DoubleClickProjectMonitor);
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            intTimer = 0;
            int randTmp = 0;
            int.TryParse((DateTime.Now.Ticks).ToString(), out randTmp);
            // Refreshes basket quotes and exposure figures every 2500 ms through Timer_Elapsed.
            timer.Interval = 2500;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
            timer.Enabled = true;
            timer.Start();
        }

        /// <summary>
        /// Plan row last double-clicked. While it is null, DoCalcOrderQty returns 0 and every order
        /// command stops with a prompt to double-click a plan.
        /// </summary>
        private FutuSpotSyncProMonitorModel projectMonitor;
        /// <summary>
        /// Loads a plan. The contract is cleared first, so nothing runs against a stale contract.
        /// The direction is set before the combination, so FreeMargin gets the right meaning. The
        /// contract is set before the combination, so the closeable-volume lookup in the
        /// combination setter has a contract to query.
        /// </summary>
        private void DoubleClickProjectMonitor(DoubleClickFutuSpotSyncProMonitorEventArg arg)
        {
            if (arg != null && arg.SelectedItem != null)
            {
                SelectedContractCode = null;
                MarginDeposit = 0;
                FrozenFunds = 0;
                projectMonitor = arg.SelectedItem;
                // MonitorType 1 selects opening and 2 closing. Any other value falls back to
                // opening.
                switch (arg.SelectedItem.MonitorType)
                {
                    case 1:
                        IsOpenPosition = true;
                        break;
                    case 2:
                        IsEveningUp = true;
                        break;
                    default:
                        IsOpenPosition = true;
                        break;
                }
                // Rebuilds the quantity types only when the plan's HedgingType differs from the
                // one they were built for. GetQtyTypeList also resets QtyTypeInfo, and through it
                // Volume.
                if (OldHedgType != projectMonitor.HedgingType)
                {
                    GetQtyTypeList();
                    OldHedgType = projectMonitor.HedgingType;
                }
                // The futures quote for the contract is subscribed on its own rather than through
                // listsubs.
                SelectedContractCode = DataToNoMap.Instance.GetContractCodeInfo(arg.SelectedItem.ContractCodeNo);
                if (SelectedContractCode != null)
                {
                    QuotationDataCenter.Instance.SubQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code, this);
                }
                // Null when the plan's combination is not in the loaded list. The setter then
                // keeps the previously selected accounts.
                SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == arg.SelectedItem.HedgingCombination);
                // Without the lock, the futures lots and Volume are zeroed. With the lock, the
                // kept Volume is resized for the new plan.
                if (!IsLockVolume)
                {
                    FutuQty = 0;
                    Volume = 0;
                }
                else
                {
                    DoCalcOrderQty();
                }
                // Requests the margin ratio for the newly selected contract, so MarginDeposit uses
                // the right ratio once the reply arrives.
                GetMarginLevel();
                BasketStockList.Clear();
                // Weights are normalised by the sum of ComposRatio. Example: ratios 30, 20 and 50
                // give 0.3, 0.2 and 0.5. A sum below 0.000001 is replaced by 1, leaving the raw
                // ratios as weights.
                var sum = arg.SelectedItem.SpotBasketStockList.Sum(o => o.ComposRatio);
                foreach (var item in arg.SelectedItem.SpotBasketStockList)
                {
                    // Stocks missing from ContractCodeCenter.StockCodeInfos are skipped, so the
                    // basket can have fewer rows than the plan. The weights above still divide by
                    // the full sum.
                    var stock = ContractCodeCenter.StockCodeInfos.FirstOrDefault(o => o.StockCodeNo == item.StockCodeNo);
                    if (stock != null)
                    {
                        // Initial holdings come from the spot position that matches the selected
                        // spot account and the stock. Without a spot account or a position,
                        // AvailableQty and HoldQty start at 0 until the stock position events fill
                        // them.
                        var spotPosition = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(o => SelectedSpotAccount != null && o.AssetAccoNo == SelectedSpotAccount.AssetAccoNo
                        && o.Exch_group_No == SelectedSpotAccount.Exch_group_No && o.Product_No == SelectedSpotAccount.Product_No && o.Stock_code == item.StockCode && o.Exchange_no == item.ExchangeNo);
                        BasketStockList.Add(new FutuSpotSyncOrderModel()
                        {
                            StockCodeNo = item.StockCodeNo,
                            StockCode = item.StockCode,
                            StockName = stock.StockName,
                            StepPrice = stock.Step_price,
                            BasketWeight = item.ComposRatio / (sum < 0.000001 ? 1 : sum),
                            ExchangeNo = item.ExchangeNo,
                            UnitQty = stock.MinUnit,
                            AvailableQty = spotPosition == null ? 0 : spotPosition.Order_available_qty,
                            HoldQty = spotPosition == null ? 0 : spotPosition.Current_qty,
                        });
                        // Each basket stock is added to the cumulative list so its quote reaches
                        // UpdateBasketQout and the sizing methods.
                        AddQuotSub(item.StockCodeNo, item.ExchangeNo, item.StockCode);
                    }
                }
                // Subscribes the full list again, then fills prices and gaps at once instead of
                // waiting for the next timer tick.
                QuotationDataCenter.Instance.SubQuotation(listsubs, this);
                UpdateBasketQout();
            }
        }

        /// <summary>
        /// Adds a subscription entry unless one with the same code number, exchange and code text
        /// already exists. It only edits the list, so callers must pass listsubs to SubQuotation
        /// afterwards.
        /// </summary>
        private void AddQuotSub(int StockCodeNo, int ExchangeNo, string StockCode)
        {
            if (listsubs.FirstOrDefault(o => o.StockCodeNo == StockCodeNo && o.ExchangeNo == ExchangeNo && o.Code == StockCode) == null)
            {
                listsubs.Add(new SubQuotationCode
                {
                    StockCodeNo = StockCodeNo,
                    ExchangeNo = ExchangeNo,
                    Code = StockCode
                });
            }
        }

        /// <summary>
        /// Teardown mirrors the constructor. The timer is stopped first so no new tick starts.
        /// Settings are saved while the selections are still set. Then every subscription made in
        /// the constructor is removed before the base class tears down.
        /// </summary>
        public override void UnInit()
        {
            stoppTimer();
            SaveSetConfig();
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountForQueryUpdated -= InAccountDataCenter_OnAccountForQueryUpdated;
            AccountDataCenterManager.Instance.InAccountDataCenter.OnAccountUpdated -= InAccountDataCenter_OnAccountUpdated;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountForQueryUpdated -= InStockAccountDataCenter_OnAccountForQueryUpdated;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated -= InStockAccountDataCenter_OnAccountUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionUpdated -= InFutuTradingDataCenter_OnPositionUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnPositionRecevied -= InFutuTradingDataCenter_OnPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= InStockTradingDataCenter_OnStockPositionRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= InStockTradingDataCenter_OnStockPositionUpdate;
            PositionHelper.FutuPositionHelper.PositionProfitUpdate -= FutuPositionHelper_PositionProfitUpdate;
            this.EventAggregator.GetEvent<PubSubEvent<DoubleClickFutuSpotSyncProMonitorEventArg>>().Unsubscribe(DoubleClickProjectMonitor);
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            base.UnInit();
        }

        /// <summary>
        /// Copies futures and spot accounts from the two account data centers, keeping only those
        /// whose product number filterOrderAccountByPdNo accepts. It appends without clearing, and
        /// the constructor is its only caller here.
        /// </summary>
        private void GetAccountList()
        {
            if (AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts() != null)
            {
                foreach (var account in AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts())
                {
                    if (FilterAccountHelper.filterOrderAccountByPdNo(account.Product_No))
                    {
                        FuturesAccountList.Add(account);
                    }
                }
            }
            if (AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts() != null)
            {
                foreach (var account in AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts())
                {
                    if (FilterAccountHelper.filterOrderAccountByPdNo(account.Product_No))
                    {
                        SpotAccountList.Add(account);
                    }
                }
            }
        }

        /// <summary>
        /// Queries the operator's hedging combinations synchronously and passes the reply to the
        /// same handler an asynchronous send would use. The list itself is replaced later on the
        /// dispatcher. OperatorAccount must parse as Int32, otherwise Int32.Parse throws.
        /// </summary>
        private void GetHedgingCombinationList()
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            var req = new ReqFuncpubL_19_304DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.query_opor_no = Int32.Parse(op.OperatorAccount);
            req.comm_trd_type = 2;
            LDFastMessageAdapter unpacker = null;
            string error = null;
            // SyncSend fills unpacker. FreeMsg runs only after the handler has read the models
            // from it.
            if (op.TradeLogic.SyncSend(req, ref error, ref unpacker))
            {
                req_OnHedgingCombinationReceviedCallBack(req, unpacker);
                unpacker.FreeMsg();
            }
            else
            {
                // A failed query is written both to the log and to the on-screen message list, and
                // the current list is kept.
                LogHelper.Logger.Error("加载对冲组合报错" + error);
                MessageLogCenter.Instance.AddErrorMessage("加载对冲组合报错" + error, 0, 0, null, null);
            }
        }

        /// <summary>
        /// Maps each returned row to a HedgingCombinationModel, taking futures and spot product,
        /// account and exchange group, then switches to the UI thread to replace the list and
        /// choose a selection.
        /// </summary>
        private void req_OnHedgingCombinationReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches the handler from the request's event before the reply is read, as every
            // reply handler in this class does.
            req.OnReceviedCallBack -= req_OnHedgingCombinationReceviedCallBack;
            if (req.IsSuccess)
            {
                var lst = UserClient.GetFuncpubL_19_304Models(req, unpacker);
                var op = OperatorManager.Instance.GetOperatorInfo();
                var Infos = new List<HedgingCombinationModel>();
                foreach (var item in lst)
                {
                    var modle = new HedgingCombinationModel
                    {
                        HedgingCombinationNo = item.row_id,
                        HedgingCombinationName = item.hedg_name,
                        FutuProduct = item.futu_order_pd_no,
                        FutuAccount = item.futu_asset_acco_no,
                        FutuExchangeGroup = item.futu_exch_group_no,
                        SpotProduct = item.secu_order_pd_no,
                        SpotAccount = item.secu_asset_acco_no,
                        SpotExchangeGroup = item.secu_exch_group_no
                    };
                    Infos.Add(modle);
                }
                // The selection keeps the combination that was chosen before the reload if it
                // still exists. Otherwise it takes the one saved in st, otherwise the first entry.
                // Example: a previous selection missing from the reply falls back to the first
                // row, not to the saved number. An empty list gives null, which the setter
                // ignores.
                Dispatcher.BeginInvoke(new Action(() =>
                {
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
                    else if (st.HedgingCombination != 0)
                    {
                        // The unsigned combination number is cast to long for the comparison with
                        // the saved value.
                        if (HedgingCombinationList.FirstOrDefault(o => (long)o.HedgingCombinationNo == st.HedgingCombination) != null)
                        {
                            SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault(o => (long)o.HedgingCombinationNo == st.HedgingCombination);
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
            else
            {
                LogHelper.Logger.Error("加载对冲组合报错" + req.ErrorInfo);
                MessageLogCenter.Instance.AddErrorMessage("加载对冲组合报错" + req.ErrorInfo, 0, 0, null, null);
            }
        }

        /// <summary>
        /// Builds the fixed spot and futures price lists and selects the saved types. An unknown
        /// saved number falls back to the last-price entry, 6 for spot and 2 for futures.
        /// </summary>
        private void GetPriceTypeList()
        {
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "卖五价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "卖四价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 3, PriceTypeName = "卖三价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 4, PriceTypeName = "卖二价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 5, PriceTypeName = "卖一价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 6, PriceTypeName = "最新价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 7, PriceTypeName = "买一价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 8, PriceTypeName = "买二价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 9, PriceTypeName = "买三价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 10, PriceTypeName = "买四价" });
            SpotPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 11, PriceTypeName = "买五价" });
            SpotPriceType = SpotPriceTypeList.FirstOrDefault(o => o.PriceTypeNo == st.SpotPriceType);
            if (SpotPriceType == null)
            {
                SpotPriceType = SpotPriceTypeList.FirstOrDefault(o => o.PriceTypeNo == 6);
            }

            FutuPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "卖价" });
            FutuPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "最新价" });
            FutuPriceTypeList.Add(new ContractPriceType() { PriceTypeNo = 3, PriceTypeName = "买价" });
            FutuPriceType = FutuPriceTypeList.FirstOrDefault(o => o.PriceTypeNo == st.FutuPriceType);
            if (FutuPriceType == null)
            {
                FutuPriceType = FutuPriceTypeList.FirstOrDefault(o => o.PriceTypeNo == 2);
            }
        }

        /// <summary>
        /// Three hedge flags numbered 1 to 3. The saved flag is selected, falling back to 2, which
        /// is also the default every other method uses when no flag is selected.
        /// </summary>
        private void GetHedgeTypeFlagList()
        {
            HedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "投机" });
            HedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "套保" });
            HedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 3, PriceTypeName = "套利" });
            SelectedHedgeTypeFlag = HedgeTypeFlagList.FirstOrDefault(o => o.PriceTypeNo == st.HedgeTypeFlag);
            if (SelectedHedgeTypeFlag == null)
            {
                SelectedHedgeTypeFlag = HedgeTypeFlagList.FirstOrDefault(o => o.PriceTypeNo == 2);
            }
        }

        /// <summary>
        /// Rebuilds the two quantity types. A plan with HedgingType 2 gets lot-count labels, and
        /// any other plan or no plan gets amount labels. In both cases 1 means absolute and 2
        /// proportional, which is what QtyTypeInfo and DoCalcOrderQty test. Selecting the first
        /// entry resets Volume through the QtyTypeInfo setter.
        /// </summary>
        private void GetQtyTypeList()
        {
            QtyTypeInfos.Clear();
            if (projectMonitor != null && projectMonitor.HedgingType == 2)
            {
                QtyTypeInfos.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "绝对数量" });
                QtyTypeInfos.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "总数量比例" });
            }
            else
            {
                QtyTypeInfos.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "绝对金额" });
                QtyTypeInfos.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "总金额比例" });
            }
            QtyTypeInfo = QtyTypeInfos.FirstOrDefault();
        }

        /// <summary>
        /// Only non-null selections are copied into st, so a missing choice keeps the value saved
        /// earlier. Deviations and direction are always written, and Dir becomes 2 whenever opening
        /// is not set. The combination number is narrowed to int.
        /// </summary>
        public void SaveSetConfig()  //保存设置项
        {
            if (SelectedHedgingCombination != null)
            {
                st.HedgingCombination = (int)SelectedHedgingCombination.HedgingCombinationNo;
            }
            if (SelectedHedgeTypeFlag != null)
            {
                st.HedgeTypeFlag = SelectedHedgeTypeFlag.PriceTypeNo;
            }
            if (SpotPriceType != null)
            {
                st.SpotPriceType = SpotPriceType.PriceTypeNo;
            }
            st.SpotPriceDeviation = SpotPriceDeviation;
            if (FutuPriceType != null)
            {
                st.FutuPriceType = FutuPriceType.PriceTypeNo;
            }
            st.FutuPriceDeviation = FutuPriceDeviation;
            if (IsOpenPosition)
            {
                st.Dir = 1;
            }
            else
            {
                st.Dir = 2;
            }
            SetupTemplateHelper.SaveToServer(st, configtype);//保存设置项
        }

        /// <summary>
        /// Saves the settings when a StopWorkEventArg is published, in addition to the save in
        /// UnInit.
        /// </summary>
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        #region 内部方法
        /// <summary>
        /// Busy flag for Timer_Elapsed: 0 idle, 1 running.
        /// </summary>
        static int intTimer = 0;

        /// <summary>
        /// Interlocked.Exchange sets the flag and returns its old value atomically. Only the tick
        /// that saw 0 runs, so a tick that arrives during a slow refresh is dropped rather than run
        /// in parallel. The finally block clears the flag even if UpdateBasketQout throws.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (System.Threading.Interlocked.Exchange(ref intTimer, 1) == 0)
            {
                try
                {
                    UpdateBasketQout();
                }
                finally
                {
                    System.Threading.Interlocked.Exchange(ref intTimer, 0);
                }
            }
        }

        /// <summary>
        /// On each tick, every row's price, change and trading status are refreshed from its last
        /// quote and its pending spot orders are totalled. The method then values the futures side
        /// from positions and pending orders, and from that derives each row's OpenQty gap and
        /// HoldWeight. It runs on the timer thread and also directly after a double-click.
        /// </summary>
        private void UpdateBasketQout()
        {
            // Works on a copy, so the loop does not enumerate the bound collection while a
            // double-click may be clearing and refilling it.
            var lst = BasketStockList.ToList();
            if (lst.Count > 0)
            {
                foreach (var item in lst)
                {
                    var data = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.ExchangeNo, item.StockCode);
                    if (data != null)
                    {
                        // Raw prices are divided by PriceUnit, using 1000 when it is 0. The
                        // previous close stands in before the first trade. Example: NewPrice 0,
                        // PrevClose 12340 and PriceUnit 0 give LastPrice 12.34.
                        item.LastPrice = (double)(data.stockData.NewPrice == 0 ? data.stockData.PrevClose : data.stockData.NewPrice)
                            / (data.stockData.PriceUnit == 0 ? 1000 : data.stockData.PriceUnit);
                        item.PriceRange = QuotationExtensions.Get_CalcGains(data.stockData);
                        // Status checks run in order: suspension, then NewPrice equal to the up
                        // limit, then equal to the down limit, else normal. A zero NewPrice never
                        // counts as a limit hit.
                        if (data.stockData.StopFlag == 1) //停牌
                        {
                            item.IsStop = true;
                            item.IsUp = false;
                            item.IsDown = false;
                            item.StockStatus = "停牌";
                        }
                        else if (!item.IsStop && data.stockData.NewPrice == data.stockData.UpPrice && data.stockData.NewPrice != 0) //涨停
                        {
                            item.IsUp = true;
                            item.IsStop = false;
                            item.IsDown = false;
                            item.StockStatus = "涨停";
                        }
                        else if (!item.IsStop && data.stockData.NewPrice == data.stockData.DownPrice && data.stockData.NewPrice != 0)//跌停
                        {
                            item.IsDown = true;
                            item.IsStop = false;
                            item.IsUp = false;
                            item.StockStatus = "跌停";
                        }
                        else
                        {
                            item.IsStop = false;
                            item.IsUp = false;
                            item.IsDown = false;
                            item.StockStatus = "正常";
                        }
                    }
                    // Pending spot orders of the selected spot account for this stock, limited to
                    // the five listed OrderStatus codes. The remaining quantity is original minus
                    // traded minus cancelled, signed +1 for Direction 1 and -1 otherwise. Example:
                    // a Direction 1 order for 1000 with 300 traded and 200 cancelled at 10.5 adds
                    // 500 to OrderTotalQty and 5250 to OrderAmt.
                    var order = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfoModel().Where(o => o.Asset_account_No == SelectedSpotAccount.AssetAccoNo
                        && o.Exch_group_No == SelectedSpotAccount.Exch_group_No && o.Product_No == SelectedSpotAccount.Product_No && o.StockCode == item.StockCode && o.Exchange_no == item.ExchangeNo
                        && (o.OrderStatus == "a" || o.OrderStatus == "b" || o.OrderStatus == "1" || o.OrderStatus == "2" || o.OrderStatus == "5"));
                    item.OrderAmt = order.Sum(o => (o.VolumeTotalOriginal - o.VolumeTraded - o.CancelAmount) * o.LimitPrice * (o.Direction == 1 ? 1 : -1));
                    item.OrderTotalQty = order.Sum(o => (o.VolumeTotalOriginal - o.VolumeTraded - o.CancelAmount) * (o.Direction == 1 ? 1 : -1));
                }
                // Total current spot holding value, used below to turn each row's HoldingAmt into
                // HoldWeight.
                var spotHoldingSum = lst.Sum(o => o.HoldingAmt);
                // Stays 0 until both a contract and a plan are loaded, and also when no reference
                // price is known. The futures term in OpenQty then drops out.
                double futureHoldingSum = 0;
                if(SelectedContractCode != null && projectMonitor != null)
                {
                    // Positions of the selected futures account in this contract with
                    // Longshort_type 2.
                    var poss = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo().Where(o => o.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo && o.Product_No == SelectedFuturesAccount.Product_No
                        && o.Exch_group_No == SelectedFuturesAccount.Exch_group_No && o.Contract_code_no == SelectedContractCode.Contrc_code_no && o.Longshort_type == 2).ToList();
                    // Pending futures orders for the same account and contract whose
                    // CombOffsetFlag and Direction pair is 1 and 2, or 2 and 1, and whose status
                    // is one of the five listed codes. These are the same two pairings futuOrder
                    // is built with for OpenClose and Order_dir.
                    var orders = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel().Where(o =>
                    {
                        if (o.Asset_account_No == SelectedFuturesAccount.AssetAccoNo && o.Exch_group_No == SelectedFuturesAccount.Exch_group_No &&
                             o.Product_No == SelectedFuturesAccount.Product_No && o.InstrumentID == SelectedContractCode.Contract_code && o.Exchange_no == SelectedContractCode.Exchange_no)
                        {
                            if ((o.CombOffsetFlag == 1 && o.Direction == 2) || (o.CombOffsetFlag == 2 && o.Direction == 1))
                            {
                                return o.OrderStatus == "a" || o.OrderStatus == "b" || o.OrderStatus == "1" || o.OrderStatus == "2" || o.OrderStatus == "5";
                            }
                        }
                        return false;
                    }).ToList();
                    // Net lots are held quantity plus pending orders. Held quantity is current
                    // plus execution-released minus pre- and current execution-captured. Pending
                    // orders count +1 for CombOffsetFlag 1 and -1 otherwise. Example: current 5,
                    // released 1, captures 0 and 1, plus a flag-1 order with 3 remaining and a
                    // flag-2 order with 2 remaining: 5 + 1 - 0 - 1 + 3 - 2 = 6 lots.
                    var holdVol = poss.Sum(o => o.Current_qty + o.Execution_release_qty - o.Pre_execution_capture_qty - o.Cur_execution_capture_qty) + orders.Sum(o => (o.VolumeTotalOriginal - o.VolumeTraded - o.CancelAmount) * (o.CombOffsetFlag == 1 ? 1 : -1));
                    double Price = 0;
                    // The letters in the contract code pick the reference price: IF uses
                    // prices[0], IH prices[1] and IC prices[2]. The checks run in that order, and
                    // any other code leaves Price at 0, so futureHoldingSum stays 0.
                    if (SelectedContractCode.Contract_code.Contains("IF") || SelectedContractCode.Contract_code.Contains("if"))
                    {
                        Price = prices[0];
                    }
                    else if (SelectedContractCode.Contract_code.Contains("IH") || SelectedContractCode.Contract_code.Contains("ih"))
                    {
                        Price = prices[1];
                    }
                    else if (SelectedContractCode.Contract_code.Contains("IC") || SelectedContractCode.Contract_code.Contains("ic"))
                    {
                        Price = prices[2];
                    }
                    if (Price > 0.000001)
                    {
                        // Value of the futures side in spot terms: lots × reference price ×
                        // contract unit ÷ HedgingRatio, with a ratio of 0 read as 1. Example: 6 ×
                        // 4000 × 300 ÷ 1.2 = 6,000,000.
                        futureHoldingSum = Price * holdVol * SelectedContractCode.Contract_unit / (projectMonitor.HedgingRatio == 0 ? 1 : projectMonitor.HedgingRatio);
                    }
                }
                // OpenQty is the signed share gap between the row's weighted target and what it
                // holds plus has pending, rounded to whole shares. Opening measures target minus
                // holdings, closing holdings minus target. Example when opening: 6,000,000 × 0.2 ÷
                // 10 = 120,000 target, with HoldQty 100,000 and 5,000 pending, gives 15,000.
                // DoCloseBasketOpen orders these quantities.
                foreach (var item in lst)
                {
                    if (IsEveningUp)
                    {
                        item.OpenQty = Math.Round(item.HoldQty + item.OrderTotalQty - futureHoldingSum * item.BasketWeight / item.LastPrice, 0);
                        // OpenAmt values the gap at LastPrice and keeps its sign.
                        item.OpenAmt = item.OpenQty * item.LastPrice;
                    }
                    else
                    {
                        item.OpenQty = Math.Round(futureHoldingSum * item.BasketWeight / item.LastPrice - item.HoldQty - item.OrderTotalQty, 0);
                        item.OpenAmt = item.OpenQty * item.LastPrice;
                    }
                    // HoldWeight is the row's share of current spot holding value, dividing by 1
                    // when the total is 0.
                    item.HoldWeight = item.HoldingAmt / (spotHoldingSum == 0 ? 1 : spotHoldingSum);
                }
            }
        }
        #endregion

        /// <summary>
        /// Stops the timer and detaches its handler. An exception is logged rather than rethrown,
        /// so UnInit goes on to save settings and unsubscribe.
        /// </summary>
        private void stoppTimer()
        {
            try
            {
                if (timer != null)
                {
                    timer.Stop();
                    timer.Elapsed -= Timer_Elapsed;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex.Message);
            }
        }

        #region 刷新账户消息
        /// <summary>
        /// Batch tally shared by DoFutuOrder, DoSpotOrder and their reply handlers. Callers set
        /// TotalCount to the number of orders and zero the others before sending. The error alert
        /// fires once SucessCount + FailCount reaches TotalCount and at least one order failed.
        /// </summary>
        private int TotalCount = 0;
        private int SucessCount = 0;
        private int FailCount = 0;

        /// <summary>
        /// Refreshes FreeMargin only while opening, and only when the reported account matches the
        /// selected futures account on exchange group, account number and product. Query failures
        /// are shown in the message log.
        /// </summary>
        private void InAccountDataCenter_OnAccountForQueryUpdated(ClientType clientType, AccountModel accountModel, bool issuccess, string errorInfo)
        {
            if (issuccess)
            {
                if (IsOpenPosition && accountModel != null && SelectedFuturesAccount != null && accountModel.Exch_group_No == SelectedFuturesAccount.Exch_group_No && accountModel.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo
                    && accountModel.Product_No == SelectedFuturesAccount.Product_No)
                {
                    FreeMargin = SelectedFuturesAccount.Available;
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(errorInfo, 0, 0, null, null);
            }
        }

        /// <summary>
        /// Same refresh for unsolicited account updates. There is no error branch because this
        /// event carries no status.
        /// </summary>
        private void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            if (IsOpenPosition && obj != null && SelectedFuturesAccount != null && obj.Exch_group_No == SelectedFuturesAccount.Exch_group_No && obj.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo
                    && obj.Product_No == SelectedFuturesAccount.Product_No)
            {
                FreeMargin = SelectedFuturesAccount.Available;
            }
        }

        /// <summary>
        /// Collects one line per failed order of the current batch. The senders reset it together
        /// with the counters.
        /// </summary>
        private string ErrorMsg = "";

        /// <summary>
        /// Keeps AvailableAmount equal to the selected spot account's Available after a successful
        /// query for that account. It applies in both directions, unlike the futures handler.
        /// </summary>
        private void InStockAccountDataCenter_OnAccountForQueryUpdated(ClientType clientType, AccountModel accountModel, bool issuccess, string errorInfo)
        {
            if (issuccess)
            {
                if (accountModel != null && SelectedSpotAccount != null && accountModel.Exch_group_No == SelectedSpotAccount.Exch_group_No && accountModel.AssetAccoNo == SelectedSpotAccount.AssetAccoNo
                    && accountModel.Product_No == SelectedSpotAccount.Product_No)
                {
                    AvailableAmount = SelectedSpotAccount.Available;
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(errorInfo, 0, 0, null, null);
            }
        }

        /// <summary>
        /// Same refresh for unsolicited spot account updates.
        /// </summary>
        private void InStockAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            if (obj != null && SelectedSpotAccount != null && obj.Exch_group_No == SelectedSpotAccount.Exch_group_No && obj.AssetAccoNo == SelectedSpotAccount.AssetAccoNo
                    && obj.Product_No == SelectedSpotAccount.Product_No)
            {
                AvailableAmount = SelectedSpotAccount.Available;
            }
        }
        #endregion

        #region 持仓更新
        /// <summary>
        /// Keeps FreeMargin equal to the closeable volume while closing. IsEveningUp is required
        /// here, and the direction setters clear each other, so the Longshort_type expected is 2.
        /// The hedge flag must match the selected one, or 2 by default.
        /// </summary>
        private void InFutuTradingDataCenter_OnPositionRecevied(PositionInfoModel obj)
        {
            if (IsEveningUp && obj != null && SelectedFuturesAccount != null && SelectedContractCode != null && obj.Exch_group_No == SelectedFuturesAccount.Exch_group_No && obj.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo
                && obj.Product_No == SelectedFuturesAccount.Product_No && obj.Contract_code == SelectedContractCode.Contract_code
                   && obj.Exchange_no == SelectedContractCode.Exchange_no)
            {

                if (obj.Longshort_type == (IsOpenPosition ? 1 : 2) && obj.HedgeFlag == (SelectedHedgeTypeFlag == null ? 2 : SelectedHedgeTypeFlag.PriceTypeNo))
                {
                    FreeMargin = obj == null ? 0 : new TradingInfo.PositionInfo(obj).CanCloseVolume;
                }
            }
        }

        /// <summary>
        /// Batch form of the same rule. When several entries match, the last one wins. CalcFutuAmt
        /// then refreshes the futures account figures whenever closing is active with an account
        /// and contract selected.
        /// </summary>
        private void InFutuTradingDataCenter_OnPositionUpdated(string arg1, List<PositionInfoModel> arg2)
        {
            if (IsEveningUp && arg2 != null && SelectedFuturesAccount != null && SelectedContractCode != null)
            {
                foreach (var item in arg2)
                {
                    if (item.Exch_group_No == SelectedFuturesAccount.Exch_group_No && item.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo
                         && item.Product_No == SelectedFuturesAccount.Product_No && item.Contract_code == SelectedContractCode.Contract_code
                        && item.Exchange_no == SelectedContractCode.Exchange_no)
                    {
                        if (item.Longshort_type == (IsOpenPosition ? 1 : 2) && item.HedgeFlag == (SelectedHedgeTypeFlag == null ? 2 : SelectedHedgeTypeFlag.PriceTypeNo))
                        {
                            FreeMargin = item == null ? 0 : new TradingInfo.PositionInfo(item).CanCloseVolume;
                        }
                    }
                }
                SelectedFuturesAccount.CalcFutuAmt();
            }
        }

        /// <summary>
        /// Copies current and available quantity into the matching basket row. While closing,
        /// OrderQty is lowered to AvailableQty so the pending sell quantity does not exceed what
        /// can be sold.
        /// </summary>
        private void InStockTradingDataCenter_OnStockPositionUpdate(StockPositionInfoModel obj)
        {
            if (obj != null && SelectedSpotAccount != null && BasketStockList.Count > 0)
            {
                if (obj.Exch_group_No == SelectedSpotAccount.Exch_group_No && obj.AssetAccoNo == SelectedSpotAccount.AssetAccoNo && obj.Product_No == SelectedSpotAccount.Product_No)
                {
                    foreach (var item in BasketStockList)
                    {
                        if (item.StockCode == obj.Stock_code && item.ExchangeNo == obj.Exchange_no)
                        {
                            item.HoldQty = obj.Current_qty;
                            item.AvailableQty = obj.Order_available_qty;
                            if (IsEveningUp && item.OrderQty > item.AvailableQty)
                            {
                                item.OrderQty = item.AvailableQty;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Batch form for spot positions. Unlike the single-position handler, it also requires a
        /// selected futures account and contract before it updates rows.
        /// </summary>
        private void InStockTradingDataCenter_OnStockPositionRecevied(string arg1, List<StockPositionInfoModel> arg2)
        {
            if (arg2 != null && SelectedFuturesAccount != null && SelectedContractCode != null && SelectedSpotAccount != null)
            {
                foreach (var item in arg2)
                {
                    if (item.Exch_group_No == SelectedSpotAccount.Exch_group_No && item.AssetAccoNo == SelectedSpotAccount.AssetAccoNo && item.Product_No == SelectedSpotAccount.Product_No)
                    {
                        foreach (var its in BasketStockList)
                        {
                            if (its.StockCode == item.Stock_code && its.ExchangeNo == item.Exchange_no)
                            {
                                its.HoldQty = item.Current_qty;
                                its.AvailableQty = item.Order_available_qty;
                                if (IsEveningUp && its.OrderQty > its.AvailableQty)
                                {
                                    its.OrderQty = its.AvailableQty;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Position profit changes the futures account's funds, so PositionProfit is copied into
        /// the selected account and CalcFutuAmt is rerun. FreeMargin follows only while opening,
        /// because closing measures lots.
        /// </summary>
        private void FutuPositionHelper_PositionProfitUpdate(List<PositionAmtHelper> obj)
        {
            if (SelectedFuturesAccount != null)
            {
                foreach (var item in obj)
                {
                    if (item.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo)
                    {
                        if (item.Exch_group_No == SelectedFuturesAccount.Exch_group_No)
                        {
                            if (item.Product_No == SelectedFuturesAccount.Product_No)
                            {
                                SelectedFuturesAccount.PositionProfit = item.PositionProfit;
                                SelectedFuturesAccount.CalcFutuAmt();
                                if (IsOpenPosition)
                                {
                                    FreeMargin = SelectedFuturesAccount == null ? 0 : SelectedFuturesAccount.Available;
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region 对冲组合维护
        private ICommand _HedgingCombinationMaintainCommand;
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

        /// <summary>
        /// Opens the combination maintenance dialog, then queries the combinations again. The
        /// reload keeps the current selection if it still exists.
        /// </summary>
        private void DoHedgingCombinationMaintain()
        {
            var dialogViewModel = new HedgingCombinationManageDlgViewModel(false);
            base.ShowDialog<HedgingCombinationManageDlgView>(dialogViewModel);

            GetHedgingCombinationList();

        }
        #endregion

        #region 参数设置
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

        /// <summary>
        /// Opens the parameter dialog for the same configtype under which this screen's settings
        /// are stored.
        /// </summary>
        private void DoSetParam()
        {
            var dialogViewModel = new FutuSpotSyncParamDlgViewModel(configtype);
            base.ShowDialog<FutuSpotSyncParamDlgView>(dialogViewModel);
        }
        #endregion
        /// <summary>
        /// Core sizing. From Volume and the plan it derives FutuQty, MarginDeposit and the futures
        /// value in spot terms. It then computes the target basket value futuHold and spreads the
        /// gap between futuHold and the current basket value across rows by weight, in board lots.
        /// It returns FrozenFunds, or 0 on any early exit, and the order commands use that figure
        /// for the plan amount check.
        /// </summary>
        private double DoCalcOrderQty()
        {
            // Without a plan or a contract nothing is changed, including the rows' existing
            // OrderQty.
            if (projectMonitor == null || SelectedContractCode == null)
            {
                return 0;
            }
            // Both estimates are cleared first, so an early return below leaves 0 rather than a
            // stale figure.
            MarginDeposit = 0;
            FrozenFunds = 0;
            double futuPrice = 0;
            var futuQuota = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
            var funcLst = BasketStockList.ToList();
            // Without a futures quote, the futures lots and every row's OrderQty are zeroed.
            if (futuQuota == null)
            {
                FutuQty = 0;
                foreach (var item in funcLst)
                {
                    item.OrderQty = 0;
                }
                return 0;
            }

            QuotationData quot = null;
            // The reference price comes from the quote for 000300, 000016 or 000905, chosen by the
            // IF, IH or IC letters and scaled by PriceUnit. When it is below 0.000001, the futures
            // last price is used, or the previous settlement price when the last price is 0.
            if (SelectedContractCode.Contract_code.Contains("IF") || SelectedContractCode.Contract_code.Contains("if"))
            {
                quot = QuotationDataCenter.Instance.GetLastQuotation(DataToNoMap.Instance.GetStockCodeByStr(1, "000300") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000300").StockCodeNo, 1, "000300");
            }
            else if (SelectedContractCode.Contract_code.Contains("IH") || SelectedContractCode.Contract_code.Contains("ih"))
            {
                quot = QuotationDataCenter.Instance.GetLastQuotation(DataToNoMap.Instance.GetStockCodeByStr(1, "000016") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000016").StockCodeNo, 1, "000016");
            }
            else if (SelectedContractCode.Contract_code.Contains("IC") || SelectedContractCode.Contract_code.Contains("ic"))
            {
                quot = QuotationDataCenter.Instance.GetLastQuotation(DataToNoMap.Instance.GetStockCodeByStr(1, "000905") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000905").StockCodeNo, 1, "000905");
            }
            double price = 0;
            if (quot != null)
            {
                price = (double)(quot.stockData.NewPrice) / (quot.stockData.PriceUnit == 0 ? 1000 : quot.stockData.PriceUnit);
            }
            if (price < 0.000001)
            {
                price = futuQuota.futuData.LastPrice < 0.000001 ? futuQuota.futuData.PreSettlementPrice : futuQuota.futuData.LastPrice;
            }
            // HedgingType 2 sizes in lots. Volume is either the lot count or a percent of
            // HedgingValue, and fractions are truncated. Example: Volume 25 with HedgingValue 40
            // gives 10 lots. A null or unknown quantity type returns 0 with FutuQty unchanged.
            if (projectMonitor.HedgingType == 2)
            {
                if (QtyTypeInfo != null && QtyTypeInfo.PriceTypeNo == 1)
                {
                    FutuQty = (long)Volume;
                }
                else if (QtyTypeInfo != null && QtyTypeInfo.PriceTypeNo == 2)
                {
                    FutuQty = (long)(Volume * projectMonitor.HedgingValue / 100);
                }
                else
                {
                    return 0;
                }
                if (futuQuota != null)
                {

                    double opPrice = GetFutuPrice(futuQuota.futuData);
                    if (opPrice > 0.000001)
                    {
                        // MarginDeposit is lots × order price × MarginLevel × contract unit, and
                        // futuPrice is the same lots valued at the reference price. Example: 10 ×
                        // 4000 × 0.12 × 300 = 1,440,000.
                        MarginDeposit = FutuQty * opPrice * MarginLevel * SelectedContractCode.Contract_unit;
                        futuPrice = FutuQty * price * SelectedContractCode.Contract_unit;
                    }
                }
            }
            else
            {
                // Any other HedgingType reads Volume as money, either absolute or as a percent of
                // HedgingValue.
                if (QtyTypeInfo != null && QtyTypeInfo.PriceTypeNo == 1)
                {
                    futuPrice = Volume;
                }
                else if (QtyTypeInfo != null && QtyTypeInfo.PriceTypeNo == 2)
                {
                    futuPrice = Volume * projectMonitor.HedgingValue / 100;
                }
                else
                {
                    return 0;
                }

                if (futuQuota != null)
                {
                    var opPrice = GetFutuPrice(futuQuota.futuData);
                    if (opPrice > 0.000001)
                    {
                        // Lots are the amount divided by the order price and the contract unit,
                        // truncated. futuPrice is then revalued at the reference price, so it no
                        // longer equals Volume. Example: 5,000,000 ÷ 4000 ÷ 300 = 4.17, giving 4
                        // lots.
                        FutuQty = (long)(futuPrice / opPrice / SelectedContractCode.Contract_unit);
                        MarginDeposit = FutuQty * opPrice * MarginLevel * SelectedContractCode.Contract_unit;
                        futuPrice = FutuQty * price * SelectedContractCode.Contract_unit;
                    }
                }
            }
            // With an empty basket only the futures figures are produced.
            if (funcLst.Count == 0)
            {
                return 0;
            }
            // Positions and pending orders are gathered as in UpdateBasketQout. Here a missing
            // futures account makes them match nothing.
            var poss = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo().Where(o => SelectedFuturesAccount != null && o.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo && o.Product_No == SelectedFuturesAccount.Product_No
                && o.Exch_group_No == SelectedFuturesAccount.Exch_group_No && o.Contract_code_no == SelectedContractCode.Contrc_code_no && o.Longshort_type == 2).ToList();
            var orders = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel().Where(o =>
            {
                if (SelectedFuturesAccount != null && o.Asset_account_No == SelectedFuturesAccount.AssetAccoNo && o.Exch_group_No == SelectedFuturesAccount.Exch_group_No &&
                     o.Product_No == SelectedFuturesAccount.Product_No && o.InstrumentID == SelectedContractCode.Contract_code && o.Exchange_no == SelectedContractCode.Exchange_no)
                {
                    if ((o.CombOffsetFlag == 1 && o.Direction == 2) || (o.CombOffsetFlag == 2 && o.Direction == 1))
                    {
                        return o.OrderStatus == "a" || o.OrderStatus == "b" || o.OrderStatus == "1" || o.OrderStatus == "2" || o.OrderStatus == "5";
                    }
                }
                return false;
            }).ToList();
            double futureHoldAmt = 0;
            // Pending futures orders are valued at the reference price, or each at its own
            // LimitPrice when there is no reference price.
            if (price > 0.000001)
            {
                futureHoldAmt = orders.Sum(o => (o.VolumeTotalOriginal - o.VolumeTraded - o.CancelAmount) * (o.CombOffsetFlag == 1 ? 1 : -1)) * SelectedContractCode.Contract_unit * price;
            }
            else
            {
                futureHoldAmt = orders.Sum(o => o.LimitPrice * (o.VolumeTotalOriginal - o.VolumeTraded - o.CancelAmount) * (o.CombOffsetFlag == 1 ? 1 : -1)) * SelectedContractCode.Contract_unit;
            }
            double spotOrderSum = funcLst.Sum(o => o.LastPrice < 0.000001 ? o.OrderAmt : o.OrderTotalQty * o.LastPrice);
            var futuHold = 0d;
            // Value of the held lots at the reference price.
            var futuRevenue = poss.Sum(o => o.Current_qty + o.Execution_release_qty - o.Pre_execution_capture_qty - o.Cur_execution_capture_qty) * price * SelectedContractCode.Contract_unit;
            // Target basket value: closing subtracts the new lots' value and opening adds it, and
            // pending futures orders are added in both cases. The result is divided by
            // HedgingRatio unless that ratio is below 0.000001. Example when opening: 2,400,000
            // held plus 1,200,000 new plus 0 pending, with ratio 1.2, gives 3,000,000.
            if (IsEveningUp)
            {
                futuHold = projectMonitor.HedgingRatio < 0.000001 ? futuRevenue - futuPrice : (futuRevenue - futuPrice) / projectMonitor.HedgingRatio;
                futuHold += projectMonitor.HedgingRatio < 0.000001 ? futureHoldAmt : futureHoldAmt / projectMonitor.HedgingRatio;
            }
            else
            {
                futuHold = projectMonitor.HedgingRatio < 0.000001 ? futuRevenue + futuPrice : (futuRevenue + futuPrice) / projectMonitor.HedgingRatio;
                futuHold += projectMonitor.HedgingRatio < 0.000001 ? futureHoldAmt : futureHoldAmt / projectMonitor.HedgingRatio;
            }
            // Current basket value: holdings plus pending spot orders, each valued at LastPrice
            // or, without a price, by its OrderAmt.
            double spotHoldSum = funcLst.Sum(o => o.HoldingAmt + (o.LastPrice < 0.000001 ? o.OrderAmt : o.LastPrice * o.OrderTotalQty));
            // If the target already lies past the current value (above it when closing, below it
            // when opening), no spot order is needed and every OrderQty becomes 0.
            if (IsEveningUp)
            {
                if (futuHold > spotHoldSum)
                {
                    foreach (var item in funcLst)
                    {
                        item.OrderQty = 0;
                    }
                    return 0;
                }
            }
            else
            {
                if (futuHold < spotHoldSum)
                {
                    foreach (var item in funcLst)
                    {
                        item.OrderQty = 0;
                    }
                    return 0;
                }
            }
            // ExchangeAmt is each row's own gap to its weighted share of futuHold, measured in the
            // trade direction.
            foreach (var item in funcLst)
            {
                if (IsEveningUp)
                {
                    item.ExchangeAmt = item.HoldingAmt + (item.LastPrice < 0.000001 ? item.OrderAmt : item.LastPrice * item.OrderTotalQty) - futuHold * item.BasketWeight;
                }
                else
                {
                    item.ExchangeAmt = futuHold * item.BasketWeight - item.HoldingAmt - (item.LastPrice < 0.000001 ? item.OrderAmt : item.LastPrice * item.OrderTotalQty);
                }
                // Rows already past their own target get 0 rather than a negative amount, so they
                // receive no order and do not lower the sum used below.
                if (item.ExchangeAmt < 0.000001)
                {
                    item.ExchangeAmt = 0;
                }
            }
            // Scaling factor that makes the row gaps together equal the net gap. Example: gaps of
            // 60,000 and 40,000 against a net gap of 80,000 give 0.8, so 48,000 and 32,000 are
            // ordered. A zero sum gives 0.
            double xs = funcLst.Sum(o => o.ExchangeAmt) < 0.000001 ? 0 : Math.Abs(futuHold - spotHoldSum) / funcLst.Sum(o => o.ExchangeAmt);
            foreach (var item in funcLst)
            {
                if (item.ExchangeAmt < 0.000001)
                {
                    item.OrderQty = 0;
                }
                else
                {
                    var data = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.ExchangeNo, item.StockCode);
                    if (data != null)
                    {
                        // GetSpotPrice supplies the price used to value the order. A result below
                        // 0.000001 leaves this row as it is.
                        var priceUnit = data.stockData.PriceUnit == 0 ? 1000 : data.stockData.PriceUnit;
                        var newPrice = GetSpotPrice(data.stockData, item.StepPrice);
                        if (newPrice >= 0.000001)
                        {
                            // Quantity is the scaled gap divided by LastPrice, or by the computed
                            // order price when there is none, truncated to whole board lots.
                            // Example: 0.8 × 25,000 ÷ 12.5 = 1600 shares, or 16 lots of 100.
                            // OrderTmpPrice keeps the computed order price for value estimates.
                            item.OrderQty = (long)(xs * item.ExchangeAmt / (item.LastPrice < 0.000001 ? newPrice : item.LastPrice) / item.UnitQty) * item.UnitQty;
                            item.OrderTmpPrice = newPrice;
                            // While closing, a row never asks for more than AvailableQty, even if
                            // that leaves a partial lot.
                            if (IsEveningUp && item.OrderQty > item.AvailableQty)
                            {
                                item.OrderQty = item.AvailableQty;
                            }
                        }
                    }
                }
            }
            // Truncation leaves the basket short of the target. While the target still exceeds
            // holdings plus orders, a greedy loop adds one board lot at a time to the most
            // under-weighted row, measured as (ordered value + holding) ÷ weight.
            if (!IsEveningUp)
            {
                while (futuHold > spotHoldSum + funcLst.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice)))
                {
                    var old = funcLst.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice));
                    var item = funcLst.OrderBy(o => (o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice) + o.HoldingAmt) / (o.BasketWeight < 0.000001 ? 1 : o.BasketWeight)).FirstOrDefault();
                    item.OrderQty += item.UnitQty;
                    // If a lot raises the ordered value by less than 0.000001, because the row has
                    // no price, the lot is undone and the loop stops rather than spinning.
                    if (funcLst.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice)) - old < 0.000001)
                    {
                        item.OrderQty -= item.UnitQty;
                        break;
                    }
                    var now = funcLst.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice));
                    // A lot that overshoots the target by more than the shortfall that existed
                    // before it is undone, so the result lands nearer the target. Example: a
                    // shortfall of 400 before and an overshoot of 900 after removes the lot.
                    if (futuHold > spotHoldSum - now && (spotHoldSum + now - futuHold) > (futuHold - (spotHoldSum + old)))
                    {
                        item.OrderQty -= item.UnitQty;
                        break;
                    }
                }
            }
            else
            {
                // Closing counterpart. The loop adds a board lot to the row ranked first by the
                // descending key below while holdings minus orders still exceed the target.
                while (futuHold < spotHoldSum - funcLst.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice)))
                {
                    var old = funcLst.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice));
                    var item = funcLst.OrderByDescending(o => o.HoldingAmt - o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice) / (o.BasketWeight < 0.000001 ? 1 : o.BasketWeight)).FirstOrDefault();
                    // Stops when the chosen row has nothing more available. Capping at
                    // AvailableQty below can leave a partial lot.
                    if (Math.Round(item.AvailableQty - item.OrderQty, 0) == 0)
                    {
                        break;
                    }
                    item.OrderQty += item.UnitQty;
                    if (item.OrderQty > item.AvailableQty)
                    {
                        item.OrderQty = item.AvailableQty;
                    }
                    // A step that adds no value is undone and ends the loop. A quantity pushed
                    // below zero by the undo is reset to 0.
                    if (funcLst.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice)) - old < 0.000001)
                    {
                        item.OrderQty -= item.UnitQty;
                        if (item.OrderQty < 0.000001)
                        {
                            item.OrderQty = 0;
                            break;
                        }
                        break;
                    }
                    var now = funcLst.Sum(o => o.OrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice));
                    // Stops after the lot that leaves the basket further under the target than it
                    // was over it before, and undoes that lot.
                    if (futuHold > spotHoldSum - now && (futuHold - (spotHoldSum - now)) > (spotHoldSum - old - futuHold))
                    {
                        item.OrderQty -= item.UnitQty;
                        break;
                    }
                }
            }
            // The estimate uses the order prices from GetSpotPrice, not LastPrice.
            FrozenFunds = funcLst.Sum(o => o.OrderQty * o.OrderTmpPrice);
            return FrozenFunds;
        }

        #region 双向方法
        /// <summary>
        /// Command for the paired futures-and-spot order, created on first read like the other
        /// order commands.
        /// </summary>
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
        /// Common preconditions for a futures order: a plan is loaded, the plan has not expired, a
        /// combination, futures account and contract are selected, and FutuQty is positive. Each
        /// failed check shows an alert and returns false.
        /// </summary>
        private bool FutuCheckData()
        {
            if (projectMonitor == null)
            {
                Alert("请双击要下单的对冲方案");
                return false;
            }
            // Date and time are compared as integers built from yyyyMMdd and HHmmss, whose numeric
            // order equals calendar order. Example: 14:30:05 becomes 143005. A plan expires after
            // its EndDate, or on its EndDate after its EndTime.
            int nowDate = Int32.Parse(DateTime.Now.ToString("yyyyMMdd"));
            int nowTime = Int32.Parse(DateTime.Now.ToString("HHmmss"));
            if (nowDate > projectMonitor.EndDate)
            {
                Alert("当前对冲方案已过期");
                return false;
            }
            else if (nowDate == projectMonitor.EndDate)
            {
                if (nowTime > projectMonitor.EndTime)
                {
                    Alert("当前对冲方案已过期");
                    return false;
                }
            }
            if (SelectedHedgingCombination == null)
            {
                Alert("请选择对冲组合");
                return false;
            }

            if (SelectedFuturesAccount == null)
            {
                Alert("请选择期货账户");
                return false;
            }

            if (SelectedContractCode == null)
            {
                Alert("请填写合约代码");
                return false;
            }

            if (FutuQty <= 0)
            {
                Alert("期货手数不能为0");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Spot counterpart: plan, expiry, combination and spot account, plus at least one row with
        /// OrderQty above 0.000001. It reads OrderQty as it stands, so sizing must already have
        /// run.
        /// </summary>
        private bool SpotCheckData()
        {
            if (projectMonitor == null)
            {
                Alert("请双击要下单的对冲方案");
                return false;
            }
            int nowDate = Int32.Parse(DateTime.Now.ToString("yyyyMMdd"));
            int nowTime = Int32.Parse(DateTime.Now.ToString("HHmmss"));
            if (nowDate > projectMonitor.EndDate)
            {
                Alert("当前对冲方案已过期");
                return false;
            }
            else if (nowDate == projectMonitor.EndDate)
            {
                if (nowTime > projectMonitor.EndTime)
                {
                    Alert("当前对冲方案已过期");
                    return false;
                }
            }
            if (SelectedHedgingCombination == null)
            {
                Alert("请选择对冲组合");
                return false;
            }

            if (SelectedSpotAccount == null)
            {
                Alert("请选择现货账户");
                return false;
            }

            if (BasketStockList.FirstOrDefault(o => o.OrderQty > 0.000001) == null)
            {
                Alert("现货数量不能全部为零");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Places the paired orders. The sequence is futures checks, premium confirmation, fresh
        /// sizing, plan-limit confirmation, close-volume and margin checks, spot checks, batch
        /// number, order models, spot amount and suspension or limit confirmations, and finally the
        /// confirmation dialog or the direct path.
        /// </summary>
        private void DoOKDouble()
        {
            if (!FutuCheckData())
            {
                return;
            }
            // Both directions ask the same question when PremiumDiscountPrice is below
            // PremiumDiscountControlValue. Confirm may return null, and only an explicit false
            // cancels, so a null answer continues.
            if (IsOpenPosition && projectMonitor.PremiumDiscountPrice < projectMonitor.PremiumDiscountControlValue)
            {
                var ret = base.Confirm("当前升贴水小于预设升贴水值，是否继续下单？当前升贴水：" + projectMonitor.PremiumDiscountPrice);
                if (ret != null && !(bool)ret)
                {
                    return;
                }
            }
            else if (IsEveningUp && projectMonitor.PremiumDiscountPrice < projectMonitor.PremiumDiscountControlValue)
            {
                var ret = base.Confirm("当前升贴水小于预设升贴水值，是否继续下单？当前升贴水：" + projectMonitor.PremiumDiscountPrice);
                if (ret != null && !(bool)ret)
                {
                    return;
                }
            }
            // A futures quote is required, because the futures order price comes from it through
            // GetFutuPrice.
            var futuQuota = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
            if (futuQuota == null)
            {
                Alert("未获取到期货行情");
                return;
            }
            // Sizing runs again from current quotes, so the checks and orders below use fresh
            // OrderQty, FutuQty and MarginDeposit.
            double orderAmt = DoCalcOrderQty();
            // Plans with MonitorType 1 carry a limit. HedgingType 1 compares this spot amount plus
            // SpotStrikeAmt and HisSpotStrikeAmt with HedgingValue. HedgingType 2 compares new
            // lots plus held lots with HedgingValue. Going over only asks for confirmation.
            if (projectMonitor.MonitorType == 1 && projectMonitor.HedgingType == 1)
            {
                if ((orderAmt + projectMonitor.SpotStrikeAmt + projectMonitor.HisSpotStrikeAmt) > projectMonitor.HedgingValue)
                {
                    var ret = base.Confirm("下达本次订单后可能会超过预设的方案金额，是否继续下单？");
                    if (ret != null && !(bool)ret)
                    {
                        return;
                    }
                }
            }
            else if (projectMonitor.MonitorType == 1 && projectMonitor.HedgingType == 2)
            {
                var poss = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo().Where(o => o.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo && o.Product_No == SelectedFuturesAccount.Product_No
                    && o.Exch_group_No == SelectedFuturesAccount.Exch_group_No && o.Contract_code_no == SelectedContractCode.Contrc_code_no && o.Longshort_type == 2).ToList();
                if ((FutuQty + poss.Sum(o => o.Current_qty + o.Execution_release_qty - o.Pre_execution_capture_qty - o.Cur_execution_capture_qty)) > projectMonitor.HedgingValue)
                {
                    var ret = base.Confirm("下达本次订单后可能会超过预设的方案数量，是否继续下单？");
                    if (ret != null && !(bool)ret)
                    {
                        return;
                    }
                }
            }
            // While closing, FreeMargin holds closeable lots and must cover FutuQty. The position
            // test then asks for confirmation when execution-released quantity exceeds the current
            // and previous capture quantities, the case the prompt describes as a possible close
            // of today's position with higher fees.
            if (IsEveningUp)
            {
                if (FreeMargin < FutuQty)
                {
                    Alert("期货委托数量不能大于可平数量");
                    return;
                }
                var position = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo,
                            SelectedFuturesAccount.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? 1 : 2, SelectedHedgeTypeFlag == null ? 2 : SelectedHedgeTypeFlag.PriceTypeNo);
                if (position.Execution_release_qty - position.Cur_execution_capture_qty - position.Cur_order_capture_qty - position.Pre_execution_capture_qty - position.Pre_order_capture_qty > 0)
                {
                    var ret = base.Confirm("该合约与方向存在平今仓可能，平仓将产生较高的费用，是否继续下单？");
                    if (ret != null && !(bool)ret)
                    {
                        return;
                    }
                }
            }
            // While opening, the margin estimate is compared with the futures account's Available.
            if (IsOpenPosition && MarginDeposit > SelectedFuturesAccount.Available)
            {
                var ret = base.ConfirmObject("期货订单金额大于可用保证金，是否继续下单？");
                if (ret != null && !(bool)ret)
                {
                    return;
                }
            }
            if (!SpotCheckData())
            {
                return;
            }
            // All orders of one action share a batch number, and 0 means the number could not be
            // obtained.
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            int batchNo = 0;
            if (op != null)
            {
                batchNo = op.GetOrderBatchNo();
                if (batchNo == 0)
                {
                    Alert("获取订单批号失败");
                    return;
                }
            }
            // Opening sends OpenClose 1 with Order_dir 2, and closing sends OpenClose 2 with
            // Order_dir 1. The price is GetFutuPrice rounded to 2 decimals, and the margin is
            // recorded only when opening.
            var futuOrder = new FutuSpotOrderConfirmModel()
            {
                BatchNo = batchNo,
                Product_No = SelectedFuturesAccount.Product_No,
                AssetAccoNo = SelectedFuturesAccount.AssetAccoNo,
                Exch_group_No = SelectedFuturesAccount.Exch_group_No,
                PriceTypeNo = SelectedHedgeTypeFlag.PriceTypeNo,
                StockCode = SelectedContractCode.Contract_code,
                StockName = SelectedContractCode.Contract_name,
                Exchange_no = SelectedContractCode.Exchange_no,
                OpenClose = IsOpenPosition ? 1 : 2,
                Order_dir = IsOpenPosition ? 2 : 1,
                Order_qty = FutuQty,
                Order_price = Math.Round(GetFutuPrice(futuQuota.futuData), 2),
                MarginFee = IsEveningUp ? 0 : MarginDeposit,
                OrderMsg = "待确认订单"
            };

            var sendId = 0;
            var spotOrders = new List<FutuSpotOrderConfirmModel>();
            var warningMsg = "";
            // Opening rounds down to whole board lots of UnitQty, or 100 when UnitQty is 0.
            // Closing keeps an odd lot only when it equals the odd remainder of AvailableQty.
            // Example: OrderQty 250 with UnitQty 100 is kept when AvailableQty is 350 and cut to
            // 200 when AvailableQty is 400.
            foreach (var item in BasketStockList.Where(o => o.OrderQty > 0))
            {
                var qty = item.OrderQty;
                var mins = item.UnitQty == 0 ? 100 : item.UnitQty;
                if (qty % mins > 0)
                {
                    if (IsOpenPosition)
                    {
                        qty = (long)qty / mins * mins;
                    }
                    else if (qty % mins != item.AvailableQty % mins)
                    {
                        qty = (long)qty / mins * mins;
                    }
                }
                if (qty != 0)
                {
                    var data = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.ExchangeNo, item.StockCode);
                    if (data != null)
                    {
                        // Suspended and limit-hit stocks are still ordered, but their codes are
                        // collected into one warning for confirmation. Stocks without a quote are
                        // dropped.
                        if (item.IsUp || item.IsDown || item.IsStop)
                        {
                            warningMsg += item.StockCode + (item.IsStop ? "已停牌" : item.IsUp ? "已涨停" : "已跌停");
                        }
                        // Spot orders use Order_dir 1 when opening and 2 when closing. SendId
                        // numbers them 0, 1, 2 in the order of the basket.
                        spotOrders.Add(new FutuSpotOrderConfirmModel()
                        {
                            BatchNo = batchNo,
                            Product_No = SelectedSpotAccount.Product_No,
                            AssetAccoNo = SelectedSpotAccount.AssetAccoNo,
                            Exch_group_No = SelectedSpotAccount.Exch_group_No,
                            StockCode = item.StockCode,
                            StockName = item.StockName,
                            Exchange_no = item.ExchangeNo,
                            Order_dir = IsOpenPosition ? 1 : 2,
                            Order_qty = qty,
                            Order_price = GetSpotPrice(data.stockData, item.StepPrice),
                            SendId = (sendId++).ToString(),
                            OrderMsg = "待确认订单"
                        });
                    }
                }
            }
            if (spotOrders.Count == 0)
            {
                Alert("没有可下达的现货订单");
                return;
            }
            if (IsOpenPosition)
            {
                // While opening, the total spot order value is compared with ReferAvailable of the
                // spot account.
                if (spotOrders.Sum(o => o.Order_price * o.Order_qty) > SelectedSpotAccount.ReferAvailable)
                {
                    var ret = base.ConfirmObject("现货订单金额大于可用金额，是否继续下单？");
                    if (ret != null && !(bool)ret)
                    {
                        return;
                    }
                }
            }
            if (warningMsg != "")
            {
                var ret = base.ConfirmObject(warningMsg + "是否继续下单？");
                if (ret != null && !(bool)ret)
                {
                    return;
                }
            }
            // befor_confirm defaults to true. In that case the dialog receives both legs and a
            // prepared execution-record request carrying the same fields DoAddProjectMonitorOrder
            // sends. When it is false, the current premium is shown and the execution record is
            // sent with the batch number.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                var reqOp = OperatorManager.Instance.GetOperatorInfo();
                var monitorReq = new ReqFuncpubL_19_409DTO(reqOp.CommonDTO);
                monitorReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(monitorReq.CommonDTO.function_code);
                monitorReq.co_no = reqOp.CommonDTO.opor_co_no;
                monitorReq.hedg_plan_no = (int)projectMonitor.ProjectMonitorNo;
                monitorReq.order_batch_no = batchNo;
                monitorReq.order_qty = FutuQty;
                monitorReq.futu_qty = 0;
                monitorReq.spot_qty = 0;
                monitorReq.futu_price_type = FutuPriceType.PriceTypeNo;
                monitorReq.futu_offset_change = FutuPriceDeviation;
                monitorReq.hedge_type = SelectedHedgeTypeFlag.PriceTypeNo;
                monitorReq.spot_price_type = SpotPriceType.PriceTypeNo;
                monitorReq.spot_offset_change = SpotPriceDeviation;
                var viewModel = new FutuSpotOrderConfirmDlgViewModel(futuOrder, spotOrders, SelectedFuturesAccount.Product_Name, SelectedFuturesAccount.AssetAccoName,
                    SelectedFuturesAccount.ExchGroupName, SelectedSpotAccount.Product_Name, SelectedSpotAccount.AssetAccoName, SelectedSpotAccount.ExchGroupName, batchNo, projectMonitor.ProjectMonitorNo, configtype,
                    monitorReq, Math.Round(projectMonitor.PremiumDiscountPrice, 2));
                base.ShowDialog<FutuSpotOrderConfirmDlgView>(viewModel);
            }
            else
            {
                Alert("当前升贴水：" + Math.Round(projectMonitor.PremiumDiscountPrice, 2));
                DoAddProjectMonitorOrder(batchNo);
            }
        }

        /// <summary>
        /// Price for the futures leg: ask, bid or last according to FutuPriceType, moved by
        /// FutuPriceDeviation steps, then pulled into the limit band when the limits are positive.
        /// Example: ask 4000.2 with step 0.2 and deviation 2 gives 4000.6, and an upper limit of
        /// 4000.4 lowers it to 4000.4.
        /// </summary>
        private double GetFutuPrice(LDsdkDefineEx.FutuLevelRealTimeData futuData)
        {
            double strPrice = 0;
            if (FutuPriceType.PriceTypeNo == 1)
            {
                strPrice = futuData.AskPrice1 + SelectedContractCode.Step_price * FutuPriceDeviation;
            }
            else if (FutuPriceType.PriceTypeNo == 3)
            {
                strPrice = futuData.BidPrice1 + SelectedContractCode.Step_price * FutuPriceDeviation;
            }
            else
            {
                strPrice = futuData.LastPrice + SelectedContractCode.Step_price * FutuPriceDeviation;
            }
            if (strPrice > futuData.UpperLimitPrice && futuData.UpperLimitPrice > 0.000001)
            {
                strPrice = futuData.UpperLimitPrice;
            }
            if (strPrice < futuData.LowerLimitPrice && futuData.LowerLimitPrice > 0)
            {
                strPrice = futuData.LowerLimitPrice;
            }
            return strPrice;
        }

        /// <summary>
        /// Price for one stock, kept in raw quote units until the final division. Whenever the
        /// chosen level is 0, it falls back through the nearer levels to the latest price and then
        /// the previous close. Example: type 3 with SellPrice3 0 and SellPrice2 12350 uses 12350.
        /// </summary>
        private double GetSpotPrice(LDsdkDefineEx.StockLevelRealTimeData stockData, double unitPrice)
        {
            double strPrice = 0;
            double priceUnit = stockData.PriceUnit == 0 ? 1000 : stockData.PriceUnit;
            if (SpotPriceType.PriceTypeNo == 1)
            {
                strPrice = stockData.SellPrice5 != 0 ? stockData.SellPrice5 : stockData.SellPrice4 != 0 ? stockData.SellPrice4 : stockData.SellPrice3 != 0 ? stockData.SellPrice3 :
                    stockData.SellPrice2 != 0 ? stockData.SellPrice2 : stockData.SellPrice1 != 0 ? stockData.SellPrice1 : stockData.NewPrice != 0 ? (double)stockData.NewPrice : (double)stockData.PrevClose;
            }
            else if (SpotPriceType.PriceTypeNo == 2)
            {
                strPrice = stockData.SellPrice4 != 0 ? stockData.SellPrice4 : stockData.SellPrice3 != 0 ? stockData.SellPrice3 :
                    stockData.SellPrice2 != 0 ? stockData.SellPrice2 : stockData.SellPrice1 != 0 ? stockData.SellPrice1 : stockData.NewPrice != 0 ? (double)stockData.NewPrice : (double)stockData.PrevClose;
            }
            else if (SpotPriceType.PriceTypeNo == 3)
            {
                strPrice = stockData.SellPrice3 != 0 ? stockData.SellPrice3 :
                    stockData.SellPrice2 != 0 ? stockData.SellPrice2 : stockData.SellPrice1 != 0 ? stockData.SellPrice1 : stockData.NewPrice != 0 ? (double)stockData.NewPrice : (double)stockData.PrevClose;
            }
            else if (SpotPriceType.PriceTypeNo == 4)
            {
                strPrice = stockData.SellPrice2 != 0 ? stockData.SellPrice2 : stockData.SellPrice1 != 0 ? stockData.SellPrice1 : stockData.NewPrice != 0 ? (double)stockData.NewPrice : (double)stockData.PrevClose;
            }
            else if (SpotPriceType.PriceTypeNo == 5)
            {
                strPrice = stockData.SellPrice1 != 0 ? stockData.SellPrice1 : stockData.NewPrice != 0 ? (double)stockData.NewPrice : (double)stockData.PrevClose;
            }
            else if (SpotPriceType.PriceTypeNo == 6)
            {
                strPrice = stockData.NewPrice != 0 ? (double)stockData.NewPrice : (double)stockData.PrevClose;
            }
            else if (SpotPriceType.PriceTypeNo == 7)
            {
                strPrice = stockData.BuyPrice1 != 0 ? stockData.BuyPrice1 : stockData.NewPrice != 0 ? (double)stockData.NewPrice : (double)stockData.PrevClose;
            }
            else if (SpotPriceType.PriceTypeNo == 8)
            {
                strPrice = stockData.BuyPrice2 != 0 ? stockData.BuyPrice2 : stockData.BuyPrice1 != 0 ? stockData.BuyPrice1 : stockData.NewPrice != 0 ? (double)stockData.NewPrice : (double)stockData.PrevClose;
            }
            else if (SpotPriceType.PriceTypeNo == 9)
            {
                strPrice = stockData.BuyPrice3 != 0 ? stockData.BuyPrice3 : stockData.BuyPrice2 != 0 ? stockData.BuyPrice2 : stockData.BuyPrice1 != 0 ? stockData.BuyPrice1 : stockData.NewPrice != 0 ? (double)stockData.NewPrice : (double)stockData.PrevClose;
            }
            else if (SpotPriceType.PriceTypeNo == 10)
            {
                strPrice = stockData.BuyPrice4 != 0 ? stockData.BuyPrice4 : stockData.BuyPrice3 != 0 ? stockData.BuyPrice3 : stockData.BuyPrice2 != 0 ? stockData.BuyPrice2 : stockData.BuyPrice1 != 0 ? stockData.BuyPrice1 :stockData.NewPrice != 0 ? (double)stockData.NewPrice : (double)stockData.PrevClose;
            }
            else if (SpotPriceType.PriceTypeNo == 11)
            {
                strPrice = stockData.BuyPrice5 != 0 ? stockData.BuyPrice5 : stockData.BuyPrice4 != 0 ? stockData.BuyPrice4 : stockData.BuyPrice3 != 0 ? stockData.BuyPrice3 : stockData.BuyPrice2 != 0 ? stockData.BuyPrice2 : stockData.BuyPrice1 != 0 ? stockData.BuyPrice1 :
                    stockData.NewPrice != 0 ? (double)stockData.NewPrice : (double)stockData.PrevClose;
            }
            // With no price at all it returns 0, which callers treat as no price.
            if (strPrice < 0.000001)
            {
                return 0;
            }
            // The deviation is converted to raw units as step × deviation × PriceUnit. Example:
            // 12340 + 0.01 × 3 × 1000 = 12370, which divided by 1000 gives 12.37. The up and down
            // limits are applied in raw units before scaling.
            strPrice += (unitPrice * SpotPriceDeviation * priceUnit);
            if (strPrice > stockData.UpPrice && stockData.UpPrice > 0)
            {
                strPrice = stockData.UpPrice;
            }
            if (strPrice < stockData.DownPrice && stockData.DownPrice > 0)
            {
                strPrice = stockData.DownPrice;
            }
            strPrice = strPrice / priceUnit;
            return strPrice;
        }

        #endregion

        #region 期货单独下单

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
        /// Futures-only form of DoOKDouble, with the same plan, limit and close-volume checks and
        /// no spot legs. Its opening margin check compares with ReferAvailable. Without the
        /// confirmation dialog it sends the execution record and the single futures order with
        /// TotalCount 1.
        /// </summary>
        private void DoOKFutu()
        {
            if (!FutuCheckData())
            {
                return;
            }
            var futuQuota = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
            if (futuQuota == null)
            {
                Alert("未获取到期货行情");
                return;
            }
            double orderAmt = DoCalcOrderQty();
            if (projectMonitor.MonitorType == 1 && projectMonitor.HedgingType == 1)
            {
                if ((orderAmt + projectMonitor.SpotStrikeAmt + projectMonitor.HisSpotStrikeAmt) > projectMonitor.HedgingValue)
                {
                    var ret = base.Confirm("下达本次订单后可能会超过预设的方案金额，是否继续下单？");
                    if (ret != null && !(bool)ret)
                    {
                        return;
                    }
                }
            }
            else if (projectMonitor.MonitorType == 1 && projectMonitor.HedgingType == 2)
            {
                var poss = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo().Where(o => o.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo && o.Product_No == SelectedFuturesAccount.Product_No
                    && o.Exch_group_No == SelectedFuturesAccount.Exch_group_No && o.Contract_code_no == SelectedContractCode.Contrc_code_no && o.Longshort_type == 2).ToList();
                if ((FutuQty + poss.Sum(o => o.Current_qty + o.Execution_release_qty - o.Pre_execution_capture_qty - o.Cur_execution_capture_qty)) > projectMonitor.HedgingValue)
                {
                    var ret = base.Confirm("下达本次订单后可能会超过预设的方案数量，是否继续下单？");
                    if (ret != null && !(bool)ret)
                    {
                        return;
                    }
                }
            }
            if(IsEveningUp)
            {
                if (FreeMargin < FutuQty)
                {
                    Alert("期货委托数量不能大于可平数量");
                    return;
                }
                var position = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo,
                            SelectedFuturesAccount.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? 1 : 2, SelectedHedgeTypeFlag == null ? 2 : SelectedHedgeTypeFlag.PriceTypeNo);
                if (position.Execution_release_qty - position.Cur_execution_capture_qty - position.Cur_order_capture_qty - position.Pre_execution_capture_qty - position.Pre_order_capture_qty > 0)
                {
                    var ret = base.Confirm("该合约与方向存在平今仓可能，平仓将产生较高的费用，是否继续下单？");
                    if (ret != null && !(bool)ret)
                    {
                        return;
                    }
                }
            }
            if (IsOpenPosition && MarginDeposit > SelectedFuturesAccount.ReferAvailable)
            {
                var ret = base.ConfirmObject("期货订单金额大于可用保证金，是否继续下单？");
                if (ret != null && !(bool)ret)
                {
                    return;
                }
            }
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            int batchNo = 0;
            if (op != null)
            {
                batchNo = op.GetOrderBatchNo();
                if (batchNo == 0)
                {
                    Alert("获取订单批号失败");
                    return;
                }
            }
            var futuOrder = new FutuSpotOrderConfirmModel()
            {
                BatchNo = batchNo,
                Product_No = SelectedFuturesAccount.Product_No,
                AssetAccoNo = SelectedFuturesAccount.AssetAccoNo,
                Exch_group_No = SelectedFuturesAccount.Exch_group_No,
                PriceTypeNo = SelectedHedgeTypeFlag.PriceTypeNo,
                StockCode = SelectedContractCode.Contract_code,
                StockName = SelectedContractCode.Contract_name,
                Exchange_no = SelectedContractCode.Exchange_no,
                OpenClose = IsOpenPosition ? 1 : 2,
                Order_dir = IsOpenPosition ? 2 : 1,
                Order_qty = FutuQty,
                Order_price = Math.Round(GetFutuPrice(futuQuota.futuData), 2),
                MarginFee = IsEveningUp ? 0 : MarginDeposit,
                OrderMsg = "待确认订单",
            };

            if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                var viewModel = new FutuSpotOrderConfirmDlgViewModel(futuOrder, new List<FutuSpotOrderConfirmModel>() { }, SelectedFuturesAccount.Product_Name, SelectedFuturesAccount.AssetAccoName,
                        SelectedFuturesAccount.ExchGroupName, "", "", "", batchNo, projectMonitor.ProjectMonitorNo, configtype);
                base.ShowDialog<FutuSpotOrderConfirmDlgView>(viewModel);
            }
            else
            {
                TotalCount = 1;
                SucessCount = 0;
                FailCount = 0;
                ErrorMsg = "";
                DoAddProjectMonitorOrder(batchNo);
                DoFutuOrder(futuOrder);
            }

        }

        /// <summary>
        /// Builds the futures request from the model, logs its fields and sends it asynchronously.
        /// order_oper_way is the fixed text "42" for every order from this screen. A send refused
        /// locally counts as a failure at once.
        /// </summary>
        private void DoFutuOrder(FutuSpotOrderConfirmModel futuOrder)
        {
            var futuQuota = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            var req = new ReqFunctdfutuL_4_11DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.order_oper_way = "42";
            req.hedge_type = futuOrder.PriceTypeNo;
            req.exch_group_no = futuOrder.Exch_group_No;
            req.asset_acco_no = futuOrder.AssetAccoNo;
            req.exch_no = futuOrder.Exchange_no;
            req.contrc_code = futuOrder.StockCode;
            req.contrc_name = futuOrder.StockName;
            req.contrc_dir = futuOrder.OpenClose;
            req.order_dir = futuOrder.Order_dir;
            req.order_qty = futuOrder.Order_qty;
            req.order_price = futuOrder.Order_price;
            req.order_batch_no = futuOrder.BatchNo;
            LogHelper.Logger.Info("期现对冲期货订单记录，订单批号：" + req.order_batch_no + "，合约代码：" + req.contrc_code + "交易市场：" + req.exch_no +
                "，订单方向：" + req.order_dir + "开平方向" + req.contrc_dir + "，订单价格：" + req.order_price + "，订单数量："
                + req.order_qty + "，资产账户：" + req.asset_acco_no + "，交易组：" + req.exch_group_no + "，套保标志：" + req.hedge_type);
            string error;
            if (!op.TradeLogic.AsyncSend(req, out error, req_OnFutuOrderReceviedCallBack))
            {
                FailCount++;
                ErrorMsg += "期货订单下达失败" + error + Environment.NewLine;
                LogHelper.Logger.Info("期现对冲期货订单下达失败" + error);
            }
            // Checked here as well, because a locally refused send gets no reply and would
            // otherwise never complete the tally.
            if (FailCount > 0 && TotalCount == (SucessCount + FailCount))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert(ErrorMsg);
                }));
            }
        }

        /// <summary>
        /// Counts the reply. Once every order of the batch is accounted for and any failed, the
        /// collected errors are shown through the dispatcher.
        /// </summary>
        private void req_OnFutuOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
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
                LogHelper.Logger.Info("期现对冲期货订单下达失败" + req.ErrorInfo);
            }
            if (FailCount > 0 && TotalCount == (SucessCount + FailCount))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert(ErrorMsg);
                }));
            }
        }
        #endregion

        #region 现货单独下单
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
        /// Spot-only ordering. It skips the futures checks, applies only the amount-based plan
        /// limit, and builds and rounds spot orders the same way as DoOKDouble.
        /// </summary>
        private void DoOKSpot()
        {
            if (!SpotCheckData())
            {
                return;
            }
            double orderAmt = DoCalcOrderQty();
            if (projectMonitor.MonitorType == 1 && projectMonitor.HedgingType == 1)
            {
                if ((orderAmt + projectMonitor.SpotStrikeAmt + projectMonitor.HisSpotStrikeAmt) > projectMonitor.HedgingValue)
                {
                    var ret = base.Confirm("下达本次订单后可能会超过预设的方案金额，是否继续下单？");
                    if (ret != null && !(bool)ret)
                    {
                        return;
                    }
                }
            }
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            int batchNo = 0;
            if (op != null)
            {
                batchNo = op.GetOrderBatchNo();
                if (batchNo == 0)
                {
                    Alert("获取订单批号失败");
                    return;
                }
            }
            var sendId = 0;
            var spotOrders = new List<FutuSpotOrderConfirmModel>();
            var warningMsg = "";
            foreach (var item in BasketStockList.Where(o => o.OrderQty > 0))
            {
                var qty = item.OrderQty;
                var mins = item.UnitQty == 0 ? 100 : item.UnitQty;
                if (qty % mins > 0)
                {
                    if (IsOpenPosition)
                    {
                        qty = (long)qty / mins * mins;
                    }
                    else if (qty % mins != item.AvailableQty % mins)
                    {
                        qty = (long)qty / mins * mins;
                    }
                }
                if (qty != 0)
                {
                    var data = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.ExchangeNo, item.StockCode);
                    if (data != null)
                    {
                        if (item.IsUp || item.IsDown || item.IsStop)
                        {
                            warningMsg += item.StockCode + (item.IsStop ? "已停牌" : item.IsUp ? "已涨停" : "已跌停");
                        }
                        spotOrders.Add(new FutuSpotOrderConfirmModel()
                        {
                            BatchNo = batchNo,
                            Product_No = SelectedSpotAccount.Product_No,
                            AssetAccoNo = SelectedSpotAccount.AssetAccoNo,
                            Exch_group_No = SelectedSpotAccount.Exch_group_No,
                            StockCode = item.StockCode,
                            StockName = item.StockName,
                            Exchange_no = item.ExchangeNo,
                            Order_dir = IsOpenPosition ? 1 : 2,
                            Order_qty = qty,
                            Order_price = GetSpotPrice(data.stockData, item.StepPrice),
                            SendId = (sendId++).ToString(),
                            OrderMsg = "待确认订单"
                        });
                    }
                }
            }
            if (spotOrders.Count == 0)
            {
                Alert("没有可下达的订单");
                return;
            }
            if (IsOpenPosition)
            {
                if (spotOrders.Sum(o => o.Order_price * o.Order_qty) > SelectedSpotAccount.ReferAvailable)
                {
                    var ret = base.ConfirmObject("现货补仓金额大于可用金额，是否继续下单？");
                    if (ret != null && !(bool)ret)
                    {
                        return;
                    }
                }
            }
            if (warningMsg != "")
            {
                var ret = base.ConfirmObject(warningMsg + "是否继续下单？");
                if (ret != null && !(bool)ret)
                {
                    return;
                }
            }
            if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                var viewModel = new FutuSpotOrderConfirmDlgViewModel(null, spotOrders, "", "", "", SelectedSpotAccount.Product_Name, SelectedSpotAccount.AssetAccoName,
                        SelectedSpotAccount.ExchGroupName, batchNo, projectMonitor.ProjectMonitorNo, configtype);
                base.ShowDialog<FutuSpotOrderConfirmDlgView>(viewModel);
            }
            else
            {
                // TotalCount equals the number of spot orders so that the reply tally knows when
                // the batch is complete.
                TotalCount = spotOrders.Count();
                SucessCount = 0;
                FailCount = 0;
                ErrorMsg = "";
                DoAddProjectMonitorOrder(batchNo);
                DoSpotOrder(spotOrders);
            }
        }

        /// <summary>
        /// Sends one asynchronous request per spot order with a positive quantity, all under the
        /// model's batch number. Locally refused sends count as failures, and the final check
        /// covers the case where every send failed locally.
        /// </summary>
        private void DoSpotOrder(List<FutuSpotOrderConfirmModel> spotOrders)
        {
            var op = OperatorManager.Instance.GetOperatorInfo();
            foreach (var item in spotOrders.Where(o => o.Order_qty > 0.000001))
            {
                var req = new ReqFunctdsecuL_4_11DTO(op.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.order_oper_way = "42";
                req.exch_group_no = item.Exch_group_No;
                req.asset_acco_no = item.AssetAccoNo;
                req.exch_no = item.Exchange_no;
                req.stock_code = item.StockCode;
                req.order_dir = item.Order_dir;
                req.order_qty = item.Order_qty;
                req.order_price = item.Order_price;
                req.order_batch_no = item.BatchNo;
                req.IntTag = (int)item.Order_qty;
                LogHelper.Logger.Info("期现对冲现货订单记录，订单批号：" + req.order_batch_no + "，证券代码：" + req.stock_code + "交易市场：" + req.exch_no +
                    "，订单方向：" + req.order_dir + "，订单价格：" + req.order_price + "，订单数量：" + req.order_qty + "，资产账户：" + req.asset_acco_no + "，交易组：" + req.exch_group_no);
                string error;
                if (!op.TradeLogic.AsyncSend(req, out error, req_OnSpotOrderReceviedCallBack))
                {
                    FailCount++;
                    ErrorMsg += "现货订单下达失败" + error + Environment.NewLine;
                    LogHelper.Logger.Info("期现对冲现货订单下达失败" + error);
                }
            }
            if (FailCount > 0 && TotalCount == (SucessCount + FailCount))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert(ErrorMsg);
                }));
            }
        }

        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
            if (req.IsSuccess)
            {
                SucessCount++;
            }
            else
            {
                FailCount++;
                ErrorMsg += "现货订单下达失败" + req.ErrorInfo + Environment.NewLine;
                LogHelper.Logger.Info("期现对冲现货订单下达失败" + req.ErrorInfo);
            }
            if (FailCount > 0 && TotalCount == (SucessCount + FailCount))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert(ErrorMsg);
                }));
            }
        }
        #endregion
        /// <summary>
        /// Registers the batch as an execution of the plan, sending FutuQty, the price types, the
        /// deviations and the hedge flag, with futu_qty and spot_qty as 0. The reply handler
        /// announces the result with an alert. projectMonitor and the three selections it reads
        /// must be set.
        /// </summary>
        private void DoAddProjectMonitorOrder(int nBatchNo)
        {
            var op = OperatorManager.Instance.GetOperatorInfo();
            var req = new ReqFuncpubL_19_409DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.co_no = op.CommonDTO.opor_co_no;
            req.hedg_plan_no =(int)projectMonitor.ProjectMonitorNo;
            req.order_batch_no = nBatchNo;
            req.order_qty = FutuQty;
            req.futu_qty = 0;
            req.spot_qty = 0;
            req.futu_price_type = FutuPriceType.PriceTypeNo;
            req.futu_offset_change = FutuPriceDeviation;
            req.hedge_type = SelectedHedgeTypeFlag.PriceTypeNo;
            req.spot_price_type = SpotPriceType.PriceTypeNo;
            req.spot_offset_change = SpotPriceDeviation;
            string error = null;
            if (!op.TradeLogic.AsyncSend(req, out error, req_OnAddProjectMonitorOrderReceviedCallBack))
            {
                LogHelper.Logger.Error("新增期现同步对冲执行订单失败" + error);
                Alert("新增期现同步对冲执行订单失败" + error);
            }
        }

        private void req_OnAddProjectMonitorOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnAddProjectMonitorOrderReceviedCallBack;
            if (req.IsSuccess)
            {
                Alert("新增期现同步对冲执行订单成功");
            }
            else
            {
                LogHelper.Logger.Error("新增期现同步对冲执行订单失败" + req.ErrorInfo);
                Alert("新增期现同步对冲执行订单失败" + req.ErrorInfo);
            }
        }

        #region 平齐现货期货有敞口
        private ICommand _CloseOpenCommand;
        public ICommand CloseOpenCommand
        {
            get
            {
                if (_CloseOpenCommand == null)
                {
                    _CloseOpenCommand = new DelegateCommand(DoCloseOpen);
                }
                return _CloseOpenCommand;
            }
        }

        /// <summary>
        /// Closes the plan's remaining exposure. It derives the exposure from CurrentOpen and
        /// pending orders, sizes futures lots to cover it, then sizes basket quantities into
        /// CloseOrderQty with the same gap-and-greedy method as DoCalcOrderQty. Both legs are
        /// ordered under one batch.
        /// </summary>
        private void DoCloseOpen()
        {
            if (projectMonitor == null)
            {
                Alert("请双击要下单的对冲方案");
                return;
            }
            int nowDate = Int32.Parse(DateTime.Now.ToString("yyyyMMdd"));
            int nowTime = Int32.Parse(DateTime.Now.ToString("HHmmss"));
            if (nowDate > projectMonitor.EndDate)
            {
                Alert("当前对冲方案已过期");
                return;
            }
            else if (nowDate == projectMonitor.EndDate)
            {
                if (nowTime > projectMonitor.EndTime)
                {
                    Alert("当前对冲方案已过期");
                    return;
                }
            }
            var futuQuota = QuotationDataCenter.Instance.GetLastQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
            if (futuQuota == null)
            {
                Alert("未获取到期货行情");
                return;
            }
            QuotationData quot = null;
            if (SelectedContractCode.Contract_code.Contains("IF") || SelectedContractCode.Contract_code.Contains("if"))
            {
                quot = QuotationDataCenter.Instance.GetLastQuotation(DataToNoMap.Instance.GetStockCodeByStr(1, "000300") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000300").StockCodeNo, 1, "000300");
            }
            else if (SelectedContractCode.Contract_code.Contains("IH") || SelectedContractCode.Contract_code.Contains("ih"))
            {
                quot = QuotationDataCenter.Instance.GetLastQuotation(DataToNoMap.Instance.GetStockCodeByStr(1, "000016") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000016").StockCodeNo, 1, "000016");
            }
            else if (SelectedContractCode.Contract_code.Contains("IC") || SelectedContractCode.Contract_code.Contains("ic"))
            {
                quot = QuotationDataCenter.Instance.GetLastQuotation(DataToNoMap.Instance.GetStockCodeByStr(1, "000905") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000905").StockCodeNo, 1, "000905");
            }
            // The reference price is chosen as in DoCalcOrderQty, by contract letters, with the
            // same futures-price fallback.
            double price = 0;
            if (quot != null)
            {
                price = (double)(quot.stockData.NewPrice) / (quot.stockData.PriceUnit == 0 ? 1000 : quot.stockData.PriceUnit);
            }
            if (price < 0.000001)
            {
                price = futuQuota.futuData.LastPrice < 0.000001 ? futuQuota.futuData.PreSettlementPrice : futuQuota.futuData.LastPrice;
            }
            var funcLst = BasketStockList.ToList();
            var orders = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetOrderInfoModel().Where(o =>
               {
                   if (o.Asset_account_No == SelectedFuturesAccount.AssetAccoNo && o.Exch_group_No == SelectedFuturesAccount.Exch_group_No &&
                        o.Product_No == SelectedFuturesAccount.Product_No && o.InstrumentID == SelectedContractCode.Contract_code && o.Exchange_no == SelectedContractCode.Exchange_no)
                   {
                       if ((o.CombOffsetFlag == 1 && o.Direction == 2) || (o.CombOffsetFlag == 2 && o.Direction == 1))
                       {
                           return o.OrderStatus == "a" || o.OrderStatus == "b" || o.OrderStatus == "1" || o.OrderStatus == "2" || o.OrderStatus == "5";
                       }
                   }
                   return false;
               }).ToList();
            // futureHoldAmt values pending futures orders at the reference price for the basket
            // target. futureOrderSum below values the same orders at the futures last price for
            // the exposure.
            double futureHoldAmt = 0;
            if (price > 0.000001)
            {
                futureHoldAmt = orders.Sum(o => (o.VolumeTotalOriginal - o.VolumeTraded - o.CancelAmount) * (o.CombOffsetFlag == 1 ? 1 : -1)) * SelectedContractCode.Contract_unit * price;
            }
            else
            {
                futureHoldAmt = orders.Sum(o => o.LimitPrice * (o.VolumeTotalOriginal - o.VolumeTraded - o.CancelAmount) * (o.CombOffsetFlag == 1 ? 1 : -1)) * SelectedContractCode.Contract_unit;
            }
            double futureOrderSum = 0;
            if (futuQuota != null)
            {
                futureOrderSum = orders.Sum(o => (o.VolumeTotalOriginal - o.VolumeTraded - o.CancelAmount) * (o.CombOffsetFlag == 1 ? 1 : -1)) * SelectedContractCode.Contract_unit * futuQuota.futuData.LastPrice;
            }
            else
            {
                futureOrderSum = orders.Sum(o => o.LimitPrice * (o.VolumeTotalOriginal - o.VolumeTraded - o.CancelAmount) * (o.CombOffsetFlag == 1 ? 1 : -1)) * SelectedContractCode.Contract_unit;
            }
            double spotOrderSum = funcLst.Sum(o => o.LastPrice < 0.000001 ? o.OrderAmt : o.OrderTotalQty * o.LastPrice);
            // Exposure is CurrentOpen plus pending futures value minus pending spot value ×
            // HedgingRatio, with a ratio below 0.000001 read as 1. A value within ±0.000001 means
            // there is nothing to close.
            var futuRevenue = projectMonitor.CurrentOpen + futureOrderSum - (projectMonitor.HedgingRatio < 0.000001 ? spotOrderSum : spotOrderSum * projectMonitor.HedgingRatio);
            if (futuRevenue < 0.000001 && futuRevenue > -0.000001)
            {
                Alert("该方案当前无敞口");
                return;
            }
            var orderDeviation = 0d;
            long orderFutuQty = 0;
            // Closing acts only on positive exposure and opening only on negative. Otherwise
            // orderFutuQty stays 0 and only spot orders can result.
            if (IsEveningUp)
            {
                if (futuRevenue > 0)
                {
                    orderDeviation = futuRevenue;
                    var futuPrice = GetFutuPrice(futuQuota.futuData);
                    if (futuPrice > 0.000001)
                    {
                        // Lots are exposure ÷ order price ÷ contract unit, truncated plus one, so
                        // a part lot rounds up. Example: 1,000,000 ÷ 4000 ÷ 300 = 0.83 gives 1
                        // lot. When closing, the count is capped at FreeMargin rounded.
                        orderFutuQty = (long)(orderDeviation / futuPrice / SelectedContractCode.Contract_unit) + 1;
                        if (orderFutuQty > (long)Math.Round(FreeMargin, 0))
                        {
                            orderFutuQty = (long)Math.Round(FreeMargin, 0);
                        }
                        MarginDeposit = orderFutuQty * futuPrice * MarginLevel * SelectedContractCode.Contract_unit;
                        // orderDeviation becomes the value of these lots at the reference price,
                        // which feeds the basket target below.
                        orderDeviation = orderFutuQty * price * SelectedContractCode.Contract_unit;
                    }
                }
            }
            else
            {
                if (futuRevenue < 0)
                {
                    orderDeviation = Math.Abs(futuRevenue);
                    var futuPrice = GetFutuPrice(futuQuota.futuData);
                    if (futuPrice > 0.000001)
                    {
                        orderFutuQty = (long)(orderDeviation / futuPrice / SelectedContractCode.Contract_unit) + 1;
                        MarginDeposit = orderFutuQty * futuPrice * MarginLevel * SelectedContractCode.Contract_unit;
                        orderDeviation = orderFutuQty * price * SelectedContractCode.Contract_unit;
                    }
                }
            }
            var poss = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo().Where(o => o.AssetAccoNo == SelectedFuturesAccount.AssetAccoNo && o.Product_No == SelectedFuturesAccount.Product_No
                && o.Exch_group_No == SelectedFuturesAccount.Exch_group_No && o.Contract_code_no == SelectedContractCode.Contrc_code_no && o.Longshort_type == 2).ToList();
            // Held lots with Longshort_type 2, valued at the reference price.
            var futuHoldSum = poss.Sum(o => o.Current_qty + o.Execution_release_qty - o.Pre_execution_capture_qty - o.Cur_execution_capture_qty) * price * SelectedContractCode.Contract_unit;
            double xs = 0;
            double spotHoldSum = funcLst.Sum(o => o.HoldingAmt + (o.LastPrice < 0.000001 ? o.OrderAmt : o.LastPrice * o.OrderTotalQty));
            // The basket target xs is the held value minus (when closing) or plus (when opening)
            // the new futures value, plus pending futures value, all divided by HedgingRatio. It
            // plays the part of futuHold in DoCalcOrderQty.
            if (IsEveningUp)
            {
                xs = projectMonitor.HedgingRatio < 0.000001 ? futuHoldSum - orderDeviation : (futuHoldSum - orderDeviation) / projectMonitor.HedgingRatio;
                xs += projectMonitor.HedgingRatio < 0.000001 ? futureHoldAmt : futureHoldAmt / projectMonitor.HedgingRatio;
            }
            else
            {
                xs = projectMonitor.HedgingRatio < 0.000001 ? futuHoldSum + orderDeviation : (futuHoldSum + orderDeviation) / projectMonitor.HedgingRatio;
                xs += projectMonitor.HedgingRatio < 0.000001 ? futureHoldAmt : futureHoldAmt / projectMonitor.HedgingRatio;
            }
            foreach (var item in funcLst)
            {
                if (IsEveningUp)
                {
                    item.ExchangeAmt = (item.HoldingAmt + (item.LastPrice < 0.000001 ? item.OrderAmt : item.LastPrice * item.OrderTotalQty) - xs * item.BasketWeight);
                }
                else
                {
                    item.ExchangeAmt = (xs * item.BasketWeight - item.HoldingAmt - (item.LastPrice < 0.000001 ? item.OrderAmt : item.LastPrice * item.OrderTotalQty));
                }
                if (item.ExchangeAmt < 0.000001)
                {
                    item.ExchangeAmt = 0;
                }
            }
            // Same scaling as in DoCalcOrderQty: the row gaps are scaled so that together they
            // equal the net gap between xs and the current basket value.
            double ratio = funcLst.Sum(o => o.ExchangeAmt) < 0.000001 ? 0 : Math.Abs(xs - spotHoldSum) / funcLst.Sum(o => o.ExchangeAmt);
            foreach (var item in funcLst)
            {
                // Reset first, so rows without a gap or a quote end at 0.
                item.CloseOrderQty = 0;
                if (item.ExchangeAmt < 0.000001)
                {
                    continue;
                }
                var data = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.ExchangeNo, item.StockCode);
                if (data != null)
                {
                    var priceUnit = data.stockData.PriceUnit == 0 ? 1000 : data.stockData.PriceUnit;
                    var newPrice = GetSpotPrice(data.stockData, item.StepPrice);
                    if (newPrice >= 0.000001)
                    {
                        item.CloseOrderQty = (long)(ratio * item.ExchangeAmt / (item.LastPrice < 0.000001 ? newPrice : item.LastPrice) / item.UnitQty) * item.UnitQty;
                        item.OrderTmpPrice = newPrice;
                        if (IsEveningUp && item.CloseOrderQty > item.AvailableQty)
                        {
                            item.CloseOrderQty = item.AvailableQty;
                        }
                    }
                }
            }
            // The greedy lot-by-lot adjustment of DoCalcOrderQty, here applied to CloseOrderQty
            // with xs as the target.
            if (funcLst.Count > 0)
            {
                if (!IsEveningUp)
                {
                    while (xs > spotHoldSum + funcLst.Sum(o => o.CloseOrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice)))
                    {
                        var old = funcLst.Sum(o => o.CloseOrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice));
                        var item = funcLst.OrderBy(o => (o.CloseOrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice) + o.HoldingAmt) / (o.BasketWeight < 0.000001 ? 1 : o.BasketWeight)).FirstOrDefault();
                        item.CloseOrderQty += item.UnitQty;
                        if (funcLst.Sum(o => o.CloseOrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice)) - old < 0.000001)
                        {
                            item.CloseOrderQty -= item.UnitQty;
                            break;
                        }
                        var now = funcLst.Sum(o => o.CloseOrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice));
                        if (xs > spotHoldSum - now && (spotHoldSum + now - xs) > (xs - (spotHoldSum + old)))
                        {
                            item.CloseOrderQty -= item.UnitQty;
                            break;
                        }
                    }
                }
                else
                {
                    while (xs < spotHoldSum - funcLst.Sum(o => o.CloseOrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice)))
                    {
                        var old = funcLst.Sum(o => o.CloseOrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice));
                        var item = funcLst.OrderByDescending(o => o.HoldingAmt - o.CloseOrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice) / (o.BasketWeight < 0.000001 ? 1 : o.BasketWeight)).FirstOrDefault();
                        if (Math.Round(item.AvailableQty - item.CloseOrderQty, 0) == 0)
                        {
                            break;
                        }
                        item.CloseOrderQty += item.UnitQty;
                        if (item.CloseOrderQty > item.AvailableQty)
                        {
                            item.CloseOrderQty = item.AvailableQty;
                        }
                        if (funcLst.Sum(o => o.CloseOrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice)) - old < 0.000001)
                        {
                            item.CloseOrderQty -= item.UnitQty;
                            if (item.CloseOrderQty < 0.000001)
                            {
                                item.CloseOrderQty = 0;
                                break;
                            }
                            break;
                        }
                        var now = funcLst.Sum(o => o.CloseOrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice));
                        if (xs > spotHoldSum - now && (xs - (spotHoldSum - now)) > (spotHoldSum - old - xs))
                        {
                            item.CloseOrderQty -= item.UnitQty;
                            break;
                        }
                    }
                }
            }
            // This estimate uses LastPrice where there is one, otherwise the computed order price.
            FrozenFunds = funcLst.Sum(o => o.CloseOrderQty * (o.LastPrice < 0.000001 ? o.OrderTmpPrice : o.LastPrice));
            // Same plan-limit confirmations as the other commands, with this method's spot value
            // as the amount.
            if (projectMonitor.MonitorType == 1 && projectMonitor.HedgingType == 1)
            {
                if ((FrozenFunds + projectMonitor.SpotStrikeAmt + projectMonitor.HisSpotStrikeAmt) > projectMonitor.HedgingValue)
                {
                    var ret = base.Confirm("下达本次订单后可能会超过预设的方案金额，是否继续下单？");
                    if (ret != null && !(bool)ret)
                    {
                        return;
                    }
                }
            }
            else if (projectMonitor.MonitorType == 1 && projectMonitor.HedgingType == 2)
            {
                if ((FutuQty + poss.Sum(o => o.Current_qty + o.Execution_release_qty - o.Pre_execution_capture_qty - o.Cur_execution_capture_qty)) > projectMonitor.HedgingValue)
                {
                    var ret = base.Confirm("下达本次订单后可能会超过预设的方案数量，是否继续下单？");
                    if (ret != null && !(bool)ret)
                    {
                        return;
                    }
                }
            }
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            int batchNo = 0;
            if (op != null)
            {
                batchNo = op.GetOrderBatchNo();
                if (batchNo == 0)
                {
                    Alert("获取订单批号失败");
                    return;
                }
            }
            // futuOrder is passed to the dialog or sent only when orderFutuQty is positive.
            var futuOrder = new FutuSpotOrderConfirmModel()
            {
                BatchNo = batchNo,
                Product_No = SelectedFuturesAccount.Product_No,
                AssetAccoNo = SelectedFuturesAccount.AssetAccoNo,
                Exch_group_No = SelectedFuturesAccount.Exch_group_No,
                PriceTypeNo = SelectedHedgeTypeFlag.PriceTypeNo,
                StockCode = SelectedContractCode.Contract_code,
                StockName = SelectedContractCode.Contract_name,
                Exchange_no = SelectedContractCode.Exchange_no,
                OpenClose = IsOpenPosition ? 1 : 2,
                Order_dir = IsOpenPosition ? 2 : 1,
                Order_qty = orderFutuQty,
                Order_price = Math.Round(GetFutuPrice(futuQuota.futuData), 2),
                MarginFee = IsEveningUp ? 0 : MarginDeposit,
                OrderMsg = "待确认订单"
            };
            var sendId = 0;
            var spotOrders = new List<FutuSpotOrderConfirmModel>();
            var warningMsg = "";
            // Rounding to board lots follows the same odd-lot rule as DoOKDouble.
            foreach (var item in BasketStockList.Where(o => o.CloseOrderQty > 0))
            {
                var qty = item.CloseOrderQty;
                var mins = item.UnitQty == 0 ? 100 : item.UnitQty;
                if (qty % mins > 0)
                {
                    if (IsOpenPosition)
                    {
                        qty = (long)qty / mins * mins;
                    }
                    else if (qty % mins != item.AvailableQty % mins)
                    {
                        qty = (long)qty / mins * mins;
                    }
                }
                if (qty != 0)
                {
                    var data = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.ExchangeNo, item.StockCode);
                    if (data != null)
                    {
                        if (item.IsUp || item.IsDown || item.IsStop)
                        {
                            warningMsg += item.StockCode + (item.IsStop ? "已停牌" : item.IsUp ? "已涨停" : "已跌停");
                        }
                        spotOrders.Add(new FutuSpotOrderConfirmModel()
                        {
                            BatchNo = batchNo,
                            Product_No = SelectedSpotAccount.Product_No,
                            AssetAccoNo = SelectedSpotAccount.AssetAccoNo,
                            Exch_group_No = SelectedSpotAccount.Exch_group_No,
                            StockCode = item.StockCode,
                            StockName = item.StockName,
                            Exchange_no = item.ExchangeNo,
                            Order_dir = IsOpenPosition ? 1 : 2,
                            Order_qty = qty,
                            Order_price = GetSpotPrice(data.stockData, item.StepPrice),
                            SendId = (sendId++).ToString(),
                            OrderMsg = "待确认订单"
                        });
                    }
                }
            }
            // Stops only when neither leg has anything to order.
            if (spotOrders.Count == 0 && orderFutuQty == 0)
            {
                Alert("没有可下达的订单");
                return;
            }
            if (IsEveningUp && orderFutuQty > 0)
            {
                var position = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo(SelectedFuturesAccount.AssetAccoNo,
                            SelectedFuturesAccount.Exch_group_No, SelectedContractCode.Contract_code, SelectedContractCode.Exchange_no, IsOpenPosition ? 1 : 2, SelectedHedgeTypeFlag == null ? 2 : SelectedHedgeTypeFlag.PriceTypeNo);
                if (position.Execution_release_qty - position.Cur_execution_capture_qty - position.Cur_order_capture_qty - position.Pre_execution_capture_qty - position.Pre_order_capture_qty > 0)
                {
                    var ret = base.Confirm("该合约与方向存在平今仓可能，平仓将产生较高的费用，是否继续下单？");
                    if (ret != null && !(bool)ret)
                    {
                        return;
                    }
                }
            }
            // While opening, the futures margin and the spot order value are each compared with
            // the respective account's ReferAvailable.
            if (IsOpenPosition)
            {
                if (MarginDeposit > SelectedFuturesAccount.ReferAvailable)
                {
                    var ret = base.ConfirmObject("期货补仓金额大于可用保证金，是否继续下单？");
                    if (ret != null && !(bool)ret)
                    {
                        return;
                    }
                }
                if (spotOrders.Sum(o => o.Order_price * o.Order_qty) > SelectedSpotAccount.ReferAvailable)
                {
                    var ret = base.ConfirmObject("现货补仓金额大于可用金额，是否继续下单？");
                    if (ret != null && !(bool)ret)
                    {
                        return;
                    }
                }
            }
            if (warningMsg != "")
            {
                var ret = base.ConfirmObject(warningMsg + "是否继续下单？");
                if (ret != null && !(bool)ret)
                {
                    return;
                }
            }
            if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                var viewModel = new FutuSpotOrderConfirmDlgViewModel(orderFutuQty > 0 ? futuOrder : null, spotOrders, SelectedFuturesAccount.Product_Name, SelectedFuturesAccount.AssetAccoName,
                     SelectedFuturesAccount.ExchGroupName, SelectedSpotAccount.Product_Name, SelectedSpotAccount.AssetAccoName, SelectedSpotAccount.ExchGroupName, batchNo, projectMonitor.ProjectMonitorNo, configtype);
                base.ShowDialog<FutuSpotOrderConfirmDlgView>(viewModel);
            }
            else
            {
                // TotalCount counts the spot orders, plus one when a futures order is also sent,
                // matching the replies the handlers will tally.
                TotalCount = spotOrders.Count();
                SucessCount = 0;
                FailCount = 0;
                ErrorMsg = "";
                DoAddProjectMonitorOrder(batchNo);
                if (orderFutuQty > 0)
                {
                    TotalCount++;
                    DoFutuOrder(futuOrder);
                }
                DoSpotOrder(spotOrders);
            }
        }
        #endregion

        #region 按计算出的篮子数量补差价
        private ICommand _CloseBasketOpenCommand;
        public ICommand CloseBasketOpenCommand
        {
            get
            {
                if (_CloseBasketOpenCommand == null)
                {
                    _CloseBasketOpenCommand = new DelegateCommand(DoCloseBasketOpen);
                }
                return _CloseBasketOpenCommand;
            }
        }

        /// <summary>
        /// Orders each row's OpenQty from the timer calculation, spot side only. Quantities are
        /// rounded to whole shares and, while closing, capped at AvailableQty, without board-lot
        /// rounding. Rows whose OpenQty is not above 0.000001 are skipped.
        /// </summary>
        private void DoCloseBasketOpen()
        {
            if (projectMonitor == null)
            {
                Alert("请双击要下单的对冲方案");
                return;
            }
            int nowDate = Int32.Parse(DateTime.Now.ToString("yyyyMMdd"));
            int nowTime = Int32.Parse(DateTime.Now.ToString("HHmmss"));
            if (nowDate > projectMonitor.EndDate)
            {
                Alert("当前对冲方案已过期");
                return;
            }
            else if (nowDate == projectMonitor.EndDate)
            {
                if (nowTime > projectMonitor.EndTime)
                {
                    Alert("当前对冲方案已过期");
                    return;
                }
            }
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            int batchNo = 0;
            if (op != null)
            {
                batchNo = op.GetOrderBatchNo();
                if (batchNo == 0)
                {
                    Alert("获取订单批号失败");
                    return;
                }
            }
            var sendId = 0;
            var spotOrders = new List<FutuSpotOrderConfirmModel>();
            var warningMsg = "";
            foreach (var item in BasketStockList.Where(o => o.OpenQty > 0.000001))
            {
                var qty = (long)Math.Round(item.OpenQty, 0);
                if (IsEveningUp && qty > item.AvailableQty)
                {
                    qty = (long)item.AvailableQty;
                }
                if (qty != 0)
                {
                    var data = QuotationDataCenter.Instance.GetLastQuotation(item.StockCodeNo, item.ExchangeNo, item.StockCode);
                    if (data != null)
                    {
                        if (item.IsUp || item.IsDown || item.IsStop)
                        {
                            warningMsg += item.StockCode + (item.IsStop ? "已停牌" : item.IsUp ? "已涨停" : "已跌停");
                        }
                        spotOrders.Add(new FutuSpotOrderConfirmModel()
                        {
                            BatchNo = batchNo,
                            Product_No = SelectedSpotAccount.Product_No,
                            AssetAccoNo = SelectedSpotAccount.AssetAccoNo,
                            Exch_group_No = SelectedSpotAccount.Exch_group_No,
                            StockCode = item.StockCode,
                            StockName = item.StockName,
                            Exchange_no = item.ExchangeNo,
                            Order_dir = IsOpenPosition ? 1 : 2,
                            Order_qty = qty,
                            Order_price = GetSpotPrice(data.stockData, item.StepPrice),
                            SendId = (sendId++).ToString(),
                            OrderMsg = "待确认订单"
                        });
                    }
                }
            }
            if (spotOrders.Count == 0)
            {
                Alert("没有可下达的现货订单");
                return;
            }
            if (IsOpenPosition)
            {
                if (spotOrders.Sum(o => o.Order_price * o.Order_qty) > SelectedSpotAccount.ReferAvailable)
                {
                    var ret = base.ConfirmObject("现货补仓金额大于可用金额，是否继续下单？");
                    if (ret != null && !(bool)ret)
                    {
                        return;
                    }
                }
            }
            if (warningMsg != "")
            {
                var ret = base.ConfirmObject(warningMsg + "是否继续下单？");
                if (ret != null && !(bool)ret)
                {
                    return;
                }
            }
            // With the dialog disabled, the execution record and the spot orders are sent directly
            // under the same batch.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))

            {
                var viewModel = new FutuSpotOrderConfirmDlgViewModel(null, spotOrders, "","","", SelectedSpotAccount.Product_Name, SelectedSpotAccount.AssetAccoName,
                        SelectedSpotAccount.ExchGroupName, batchNo, projectMonitor.ProjectMonitorNo, configtype);
                base.ShowDialog<FutuSpotOrderConfirmDlgView>(viewModel);
            }
            else
            {
                TotalCount = spotOrders.Count();
                SucessCount = 0;
                FailCount = 0;
                ErrorMsg = "";
                DoAddProjectMonitorOrder(batchNo);
                DoSpotOrder(spotOrders);
            }
        }
        #endregion

        #region 行情
        /// <summary>
        /// Quote callback for every subscription of this instance. Each quote refreshes the futures
        /// account figures. For the three reference codes on exchange 1, the scaled latest price is
        /// stored into prices. A zero NewPrice stores 0, which UpdateBasketQout treats as no price.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if(SelectedFuturesAccount != null)
            {
                SelectedFuturesAccount.CalcFutuAmt();
            }
            if (obj.Code == "000300" && obj.ExchangeNo == 1)
            {
                prices[0] = (double)(obj.stockData.NewPrice) / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
            }
            if (obj.Code == "000016" && obj.ExchangeNo == 1)
            {
                prices[1] = (double)(obj.stockData.NewPrice) / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
            }
            if (obj.Code == "000905" && obj.ExchangeNo == 1)
            {
                prices[2] = (double)(obj.stockData.NewPrice) / (obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
            }
        }
        #endregion
    }
}
