/*
 * Drives an order ticket for trading against a selected T0 source. The user picks a security
 * through the code box or a source-selection event, and the view model subscribes to its quotes
 * and keeps up to ten recent ticks. It fills buy and sell prices from the quote and derives
 * default volumes and buy and sell available quantities. It then validates and sends normal or
 * margin orders, splitting any quantity above the security's MaxQty. Source, SelectedContractCode,
 * the prices, the volumes and the auto flags are shared state that setters, quote callbacks and
 * data-center events all update. Init wires the subscriptions; UnInit removes them, saves the
 * configuration and disposes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.EventArgs;
using Telerik.Windows.Controls;
using WELVAVEX.Client.PanKou;
using WELVAVEX.ClientPlugin;
using System.Windows;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom.EventArgs;
using System.Windows.Input;
using WELVAVEX.Client.TradingInfo;
using System.Collections.ObjectModel;
using WELVAVEX.Client.Util.Converters;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Resources;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom;
using System.Windows.Controls;
using WELVAVEX.Client.Commom.Helper;
using System.Threading;
using LDsdkDefineEx;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using DictSubEntryConverter = WELVAVEX.Client.DataCenter.DictSubEntryConverter;
using RzrqAvailableMarginHelper = WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;

namespace WELVAVEX.Client.T0Order
{
    /// <summary>
    /// T0Basic窗口的ViewModel
    /// </summary>
    public class T0BasicDlgViewModel : LDWindowViewModel, IQuotaCallBack, IDisposable
    {

        /// <summary>
        /// 解决，由于卖出鼠标滚轮改变成交价时候，界面滚轮不起效问题
        /// </summary>
        RadNumericUpDown PriceRadNumericUpDown;
        /// <summary>
        /// 参数信息
        /// </summary>
        public T0BasicParamDlgViewModel ParamInfo;

        /// <summary>
        /// 券源改变通知买卖panel改变事件
        /// </summary>
        public Action<T0SourceSelectEventArg> OnT0SourceChanged;

        /// <summary>
        /// 加锁处理委托反馈
        /// </summary>
        static readonly object orderLock = new object();

        /// <summary>
        /// 下单等待回报中
        /// </summary>
        private bool OrderWaitCallBack;

        /// <summary>
        /// 记录转发委托成功笔数
        /// </summary>
        private int suceessCount;

        /// <summary>
        /// 记录转发委托失败笔数
        /// </summary>
        private int failCount;

        /// <summary>
        /// 记录转发委托总笔数
        /// </summary>
        private int totalSendCount;

        /// <summary>
        /// Order direction read from the first row of the last successful split-order reply; the
        /// clean_price and clean_qty steps treat 1 and 5 as the buy side and any other value as the
        /// sell side.
        /// </summary>
        private int _dir;

        /// <summary>
        /// 是否由代码框选择触发券源匹配
        /// </summary>
        private bool IsClassIn = true;

        /// <summary>
        /// 切换买卖方向时是否重新设置价格和数量
        /// </summary>
        public bool NeedDirSetPriceAndVoulme = true;

        public Collection<ResourceDictionary> MergedDicts;

        /// <summary>
        /// Warnings collected by DoOK and joined with "、". DoOK resets it on every attempt that has
        /// a direction. While it is non-empty, DoOK asks for confirmation, and OrderConfirm shows
        /// its dialog even when BeforConfirm is off.
        /// </summary>
        private string ErrorMsg = "";

        /// <summary>
        /// 记录转发委托成功笔数
        /// </summary>
        public int SuceessCount { get { return suceessCount; } set { suceessCount = value; } }

        /// <summary>
        /// 记录转发委托失败笔数
        /// </summary>
        public int FailCount { get { return failCount; } set { failCount = value; } }

        /// <summary>
        /// 记录转发委托总笔数
        /// </summary>
        public int TotalSendCount { get { return totalSendCount; } set { totalSendCount = value; } }

        /// <summary>
        /// All setup lives in Init, so constructing the view model already registers it with the
        /// event aggregator and the data centers; UnInit is the counterpart.
        /// </summary>
        public T0BasicDlgViewModel()
        {
            Init();
        }

        private void Init()
        {
            // isLoaded stays true for the whole of Init. DirSetPriceAndVoulme is reached through
            // the IsBuy assignment below, and this flag stops it from fetching prices from a quote
            // snapshot.
            isLoaded = true;
            ParamInfo = new T0BasicParamDlgViewModel();
            // Created before anything touches RealTimeData or IsBlackBackGroud, because both
            // setters write into this wrapper; IntSetConfig below sets IsBlackBackGroud and would
            // otherwise hit a null wrapper.
            RealTimeDataNew = new T0StockRealTimeBinding();
            // IsWithTheWindow comes from the parameter set, so ParamInfo must be built first. Its
            // setter runs SetStyle, which lays out the docks and visibilities for the initial
            // direction.
            IsWithTheWindow = ParamInfo.WithTheWindow;
            // _IsBuy starts false, so this goes through the full setter. IsSell is forced false
            // and SetStyle runs. DirSetPriceAndVoulme(true) also runs when
            // NeedDirSetPriceAndVoulme is set; with no Source yet, any Calculate inside it returns
            // at once.
            IsBuy = true;
            PKSkins = T0Uri_Type.Pop_One_Show;
            T0QueryOporTsholdSetDataCenter.Instance.OnFinancingBuySetAction += Instance_OnFinancingBuySetAction;
            // Sets FinancingBuy to true, which computes FinancingBuyVisibility from
            // IsWithTheWindow and IsBuy. It comes after those two are set so the visibility
            // matches the initial layout; the handler registered above runs it again on later
            // setting changes.
            CheckFinancingBuy();
            Quotations = new ObservableCollection<StockQuotationItem>();
            ClearSelectionCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(OnClearSelectionCommandExecuted);
            crossButtonVisibility = Visibility.Hidden;
            st = SetupTemplateHelper.LoadFromServer(configtype);
            // Reads IsShowPankou (default true) and IsBlackBackGroud (default false) from the
            // CS_T0_ORDER configuration section.
            IntSetConfig();
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            EventAggregator.GetEvent<PubSubEvent<T0BasicParamDlgViewModel>>().Subscribe(DoT0BasicParamDlgViewModelChanged);
            // Zeroing the last total and timestamp lets the first tick of any security pass the
            // duplicate and ordering filters in UpdateQuotation.
            LastTotal = 0;
            LastTime = 0;
            UpdateShortcutParamValue();
            // Same assignment as the last step of UpdateShortcutParamValue: the price spin step
            // follows the ChangePriceSmall parameter.
            PriceStepValue = (double)(ParamInfo.ChangePriceSmall.Value);
            // Fills the code drop-down from the current T0 source list, one entry per StockCodeNo;
            // SubT0SourceInfosChange keeps it in step afterwards.
            StockInfosInit();
            EventAggregator.GetEvent<PubSubEvent<T0SourceInfosChangeEventArg>>().Subscribe(SubT0SourceInfosChange);
            // Each handler registered from here on ends in CalcBuyAvailQty or in refreshing
            // Source, so available quantities follow account, position, margin and source updates.
            // UnInit removes exactly these six. The event-aggregator subscriptions above and the
            // financing-buy handler are removed in Dispose(true).
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0SourceInfoRecevied += InStockTradingDataCenter_OnT0SourceInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0SourceInfoUpdate += InStockTradingDataCenter_OnT0SourceInfoUpdate;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated += InAccountDataCenter_OnAccountUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += InStockTradingDataCenter_OnStockPositionUpdate;
            T0QueryOporTsholdSetDataCenter.Instance.OnT0OperateExchangeCapitalChangedAction += Instance_OnT0OperateExchangeCapitalChangedAction;
            RzrqAvailableMarginHelper.AvailableMarginHelper.AvailableMarginUpdate += AvailableMarginHelper_AvailableMarginUpdate;
            // From here on, direction changes may fill prices from the quote snapshot.
            isLoaded = false;
        }

        /// <summary>
        /// 上一次的行情信息
        /// </summary>
        private StockRealTime realTimeData;

        /// <summary>
        /// 上一次的行情信息
        /// </summary>
        public StockRealTime RealTimeData
        {
            get { return realTimeData; }
            // Stores the raw snapshot and then copies it into RealTimeDataNew through the
            // dispatcher. A null value is passed to Update as well; this is how ReqLastQuotation
            // and the post-order cleanup blank the bound quote.
            set
            {
                SetProperty(ref this.realTimeData, value, "RealTimeData");
                Dispatcher.Invoke(() =>
                           {
                               RealTimeDataNew.Update(realTimeData);
                           }, "RealTimeData");
            }
        }

        T0StockRealTimeBinding _RealTimeDataNew;
        /// <summary>
        /// 上一次的行情信息(封装之后，方便绑定和修改)
        /// </summary>
        public T0StockRealTimeBinding RealTimeDataNew
        {
            get { return _RealTimeDataNew; }
            set
            {
                SetProperty(ref this._RealTimeDataNew, value, "RealTimeDataNew");
            }
        }
        /// <summary>
        /// 上一次的成交量
        /// </summary>
        public uint LastTotal { get; set; }

        /// <summary>
        /// 上一次的行情时间戳
        /// </summary>
        public uint LastTime { get; set; }



        ObservableCollection<StockQuotationItem> _Quotations;
        /// <summary>
        /// 买卖盘口集合
        /// </summary>
        public ObservableCollection<StockQuotationItem> Quotations
        {
            get { return _Quotations; }
            set
            {
                SetProperty(ref this._Quotations, value, "Quotations");
            }
        }


        ObservableCollection<StockCodeInfo> _StockCodeInfos;
        /// <summary>
        /// 代码下拉选择框数据源
        /// </summary>
        public ObservableCollection<StockCodeInfo> StockCodeInfos
        {
            get { return _StockCodeInfos; }
            set
            {
                SetProperty(ref this._StockCodeInfos, value, "StockCodeInfos");
            }
        }



        /// <summary>
        /// Last trade price of the selected security, falling back to the previous close;
        /// CheckT0SetMaxPositionValue values positions with it. ReqLastQuotation zeroes it, so
        /// until the first quote arrives the projected position value is computed as 0.
        /// </summary>
        double LastPrice = 0;

        /// <summary>
        /// 刷新行情
        /// </summary>
        public void ReqLastQuotation()
        {
            LastPrice = 0;
            // A re-request for the security already held in the snapshot keeps the tick list and
            // LastTime. Every other case, including a first selection or a cleared one, starts
            // over.
            bool isNewStock = true;
            if (SelectedContractCode != null && realTimeData != null
                && SelectedContractCode.StockCode == realTimeData.StockCode)
            {
                isNewStock = false;
            }
            if (isNewStock)
            {
                // LastTime is cleared so the new security's ticks are not dropped for carrying
                // timestamps earlier than the previous security's last tick.
                LastTime = 0;
                Dispatcher.Invoke(() =>
                          {
                              Quotations.Clear();
                          }, "ReqLastQuotation");
            }
            // Dropping the snapshot blanks the bound quote panel. It also makes
            // UpdatePriceByConfig zero both prices if it runs before the first quote arrives.
            RealTimeData = null;

            if (SelectedContractCode != null)
            {
                // Removing first keeps this view model subscribed to one security at a time; with
                // no selection, nothing is re-subscribed.
                QuotationDataCenter.Instance.RemoveSubQuotation(this);
                QuotationDataCenter.Instance.SubQuotation(SelectedContractCode.StockCodeNo, SelectedContractCode.Exchange_no, SelectedContractCode.StockCode, this);
            }


        }

        /// <summary>
        /// Quote callback from QuotationDataCenter. It ignores quotes that carry no stock data or
        /// that arrive while no security is selected.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (obj == null || this.SelectedContractCode == null || obj.stockData == null)
            {
                return;
            }
            UpdateQuotation(obj.stockData);
        }

        /// <summary>
        /// 处理行情
        /// </summary>
        private void UpdateQuotation(StockLevelRealTimeData marketData)
        {
            // The quote's decimal count overrides the Precision copied from the selection, so the
            // price boxes follow the feed.
            this.PriceDecimal = marketData.Decimal;
            if (SelectedContractCode != null)
            {
                // Builds a fresh snapshot for each quote; assigning it pushes the data into the
                // bound RealTimeDataNew.
                RealTimeData = new StockRealTime(
                       SelectedContractCode.StockCodeNo,
                       SelectedContractCode.StockName,
                       marketData, null, 0, null);
            }
            else
            {
                this.Alert("无法获取证券信息!");
                return;
            }
            // When the last price is effectively zero (below 1e-06), the previous close is used
            // instead: LastPrice 0 with PrevClose 10.5 gives 10.5.
            LastPrice = RealTimeData == null ? LastPrice : RealTimeData.LastPrice;
            if (LastPrice < 1e-06)
            {
                LastPrice = RealTimeData == null ? LastPrice : RealTimeData.PrevClose;
            }
            LowerLimitPrice = RealTimeData == null ? LowerLimitPrice : RealTimeData.LowerLimitPrice;
            // && binds tighter than ||. The first quote after a selection therefore always
            // re-prices the auto sides and runs Calculate once. Later quotes re-price only when
            // the PriceLinkQuo config is on and at least one side is still automatic.
            if (isFirst || (this.autoBuyPrice || this.autoSellPrice) &&
                ConfigCenter.Instance.GetConfigBool(configtype, "PriceLinkQuo", false))
            {
                UpdatePriceByConfig();
                if (isFirst)
                {
                    Calculate();
                }
                isFirst = false;
            }

            // Prices are updated before these filters. A tick row is added only when the
            // cumulative volume moved and the timestamp did not go backwards. A Total of 0 passes
            // this test, but the check below adds nothing for it.
            if (marketData.Total == LastTotal && LastTotal > 0)
            {
                return;
            }
            if (marketData.TimeTick < LastTime)
            {
                return;
            }
            LastTime = marketData.TimeTick;
            LastTotal = marketData.Total;
            // The tick list is bound to the view, so it is changed only on the dispatcher, queued
            // at Normal priority.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    try
                    {
                        // The current head row (null when the list is empty) is handed to the new
                        // row, so StockQuotationItem can relate the new tick to the previous one.
                        StockQuotationItem stockQuotationItem =
                          new StockQuotationItem(marketData,
                              Quotations.FirstOrDefault(), IsBlackBackGroud);
                        if (marketData.Total > 0)
                        {
                            // Keeps at most ten rows, newest first: with ten rows, the oldest at
                            // index 9 is removed before the new one goes in at index 0.
                            if (Quotations.Count >= 10)
                            {
                                Quotations.RemoveAt(Quotations.Count - 1);
                            }
                            Quotations.Insert(0, stockQuotationItem);
                        }

                    }
                    catch (Exception ex)
                    {
                        // Failures while building a row are only logged at debug level, and that
                        // tick is not shown.
                        WELVAVEX.Client.Commom.LogHelper.Logger.Debug(ex.Message);
                    }
                }), "UpdateQuotation"); ;
        }


        /// <summary>
        /// Fills the automatic prices from the snapshot on the dispatcher. The four price-type
        /// parameters go through TryParse, so a blank or non-numeric value yields type 0. With
        /// IsPing set, the active side's price uses the Ping types and the other side the normal
        /// ones; otherwise both use the normal types. Only sides whose auto flag is on are
        /// overwritten, and OnUpdatePrice is raised afterwards. Without a snapshot, both prices
        /// become 0 whatever the flags say.
        /// </summary>
        private void UpdatePriceByConfig()
        {
            Dispatcher.Invoke(() =>
            {
                if (RealTimeData != null)
                {
                    int buyPingPriceType = 0;
                    int.TryParse(ParamInfo.BuyPingPriceType.ParamValue, out buyPingPriceType);
                    int sellPingPriceType = 0;
                    int.TryParse(ParamInfo.SellPingPriceType.ParamValue, out sellPingPriceType);

                    int buyPriceType = 0;
                    int sellPriceType = 0;
                    int.TryParse(ParamInfo.BuyPriceType.ParamValue, out buyPriceType);
                    int.TryParse(ParamInfo.SellPriceType.ParamValue, out sellPriceType);

                    if (IsPing)
                    {
                        if (IsBuy)
                        {
                            if (this.autoBuyPrice)
                                BuyPrice = RealTimeData.GetNotZeroPrice(true, false, buyPingPriceType, sellPingPriceType);
                            if (this.autoSellPrice)
                                SellPrice = RealTimeData.GetNotZeroPrice(false, true, buyPriceType, sellPriceType);
                            // The casts cannot meet null: both price setters store 0 in place of
                            // null.
                            if (OnUpdatePrice != null)
                                OnUpdatePrice((double)BuyPrice, (double)SellPrice, isFirst, IsBuy);
                        }
                        else
                        {
                            if (this.autoBuyPrice)
                                BuyPrice = RealTimeData.GetNotZeroPrice(true, false, buyPriceType, sellPriceType);
                            if (this.autoSellPrice)
                                SellPrice = RealTimeData.GetNotZeroPrice(false, true, buyPingPriceType, sellPingPriceType);
                            if (OnUpdatePrice != null)
                                OnUpdatePrice((double)BuyPrice, (double)SellPrice, isFirst, IsBuy);
                        }
                    }
                    else
                    {
                        if (this.autoBuyPrice)
                            BuyPrice = RealTimeData.GetNotZeroPrice(true, false, buyPriceType, sellPriceType);
                        if (this.autoSellPrice)
                            SellPrice = RealTimeData.GetNotZeroPrice(false, true, buyPriceType, sellPriceType);
                        if (OnUpdatePrice != null)
                            OnUpdatePrice((double)BuyPrice, (double)SellPrice, isFirst, IsBuy);
                    }

                }
                else
                {
                    BuyPrice = 0;
                    SellPrice = 0;
                }
            }, "UpdatePriceByConfig");
        }


        /// <summary>
        /// Raised after automatic price changes, with the buy price, the sell price, isFirst and
        /// IsBuy, so a subscriber can react to prices the user did not type.
        /// </summary>
        public Action<double, double, bool, bool> OnUpdatePrice;

        Visibility crossButtonVisibility;

        /// <summary>
        /// 代码后的清除按钮的显示状态
        /// </summary>
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set { SetProperty(ref crossButtonVisibility, value, "CrossButtonVisibility"); }
        }



        /// <summary>
        /// Clearing goes through the SelectedContractCode setter. That setter hides the clear
        /// button and, via ReqLastQuotation, empties the tick list and the snapshot.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            SelectedContractCode = null;
            CodeText = "";
        }

        public Microsoft.Practices.Prism.Commands.DelegateCommand<object> ClearSelectionCommand { get; private set; }

        /// <summary>
        /// Receives the name of the control to focus. The names used here are
        /// RadAutoCompleteBoxStock, txtEntrustBuyPrice, txtEntrustSellPrice, txtEntrustBuyVolume,
        /// txtEntrustSellVolume and DlgView.
        /// </summary>
        public delegate void ControlFocusHandler(string controlName);
        /// <summary>
        /// 控件焦点设置
        /// </summary>
        public event ControlFocusHandler ControlFocusEvent;

        private StockCodeInfo selectedContractCode;

        /// <summary>
        /// 选中的证券信息
        /// </summary>
        public StockCodeInfo SelectedContractCode
        {
            get { return selectedContractCode; }
            set
            {
                // Work tied to an actual change. The clear button is shown, and PriceDecimal and
                // CodeText follow the new security. The code goes to SendQuoQuestUtils.SendMessage
                // when link_market_software is on (default true), and a SubNewSelectedCodeT0Args
                // event is published. A null value only hides the clear button.
                if (selectedContractCode != value)
                {
                    if (value != null)
                    {
                        CrossButtonVisibility = Visibility.Visible;
                        PriceDecimal = value.Precision;
                        CodeText = value.StockCode;
                        if (ConfigCenter.Instance.GetConfigBool(ConfigType.CS_T0_ORDER, "link_market_software", true))
                        {
                            Commom.Utility.SendQuoQuestUtils.SendMessage(value.StockCode);
                        }
                        // The T0 quote panel follows the code picked here.
                        EventAggregator.GetEvent<PubSubEvent<SubNewSelectedCodeT0Args>>().Publish(new SubNewSelectedCodeT0Args { StockCodeNo = value.StockCodeNo, Stock_code = value.StockCode, Exchange_no = value.Exchange_no, Stock_name = value.StockName });
                    }
                    else
                    {
                        CrossButtonVisibility = Visibility.Hidden;
                    }
                    // The field is stored after the side effects above but before CalcBuyAvailQty,
                    // which reads SelectedContractCode to size lots by MinUnit and to find the
                    // position.
                    SetProperty<StockCodeInfo>(ref selectedContractCode, value, "SelectedContractCode");
                    CalcBuyAvailQty();
                }
                // This part runs even when the value is unchanged. SetWindowForSub turns IsClassIn
                // off while it assigns a security it has already paired with a source. The lookup
                // below is then skipped, and the chosen source is kept.
                if (IsClassIn)
                {
                    //券源就是选中了券源选择框传出来的。
                    if (value != null)
                    {
                        //主推的证券数据和现有提供的行情数据中，Code可能不一致，导致参数账户下匹配不到数据，现只匹配StockCodeNo。
                        Source = T0SourceInfoViewModel.Instance.T0SourceInfos.FirstOrDefault(o => o.stock_code_no == value.StockCodeNo);
                        // Also publishes the match as the shared current source of
                        // T0SourceInfoViewModel. A code with no matching source sets both to null.
                        T0SourceInfoViewModel.Instance.T0SourceInfo = Source;
                    }
                    else
                    {
                        Source = null;
                    }
                    // Replays the code-box choice through SetWindowForSub, so the financing flags,
                    // Source and OnT0SourceChanged listeners see it as a selection. IsClassIn true
                    // keeps that method from assigning SelectedContractCode again.
                    T0SourceSelectEventArg arg = new T0SourceSelectEventArg(Source, null);
                    arg.IsBuy = IsBuy;
                    arg.PKSkins = PKSkins;
                    arg.IsClassIn = true;
                    //代码框不能像券源选择框一样去更新参数框。
                    arg.IsWithTheWindow = IsWithTheWindow;
                    SetWindowForSub(arg);
                    lastArg = arg;

                }
                // Every assignment, changed or not, makes the next quote refill the auto prices
                // and run Calculate. It also lets computed volumes replace typed ones again.
                autoBuyPrice = true;
                autoSellPrice = true;
                isChangeVolume = false;
                isFirst = true;
                // Re-selecting the same security re-subscribes but keeps the tick list, since the
                // snapshot still matches.
                ReqLastQuotation();
            }
        }
        /// <summary>
        /// Amount of the order on the active side, price times volume: buying 300 at 10.5 gives
        /// 3150. It is null only when the active side's price or volume is null.
        /// </summary>
        public void CalculateOrderAvailable()
        {
            if (IsBuy && BuyPrice != null && BuyVolume != null)
            {
                OrderAvailable = BuyPrice.Value * BuyVolume.Value;
            }
            else if (!IsBuy && SellPrice != null && SellVolume != null)
            {
                OrderAvailable = SellPrice.Value * SellVolume.Value;
            }
            else
            {
                OrderAvailable = null;
            }

        }

        private double? _OrderAvailable;
        public double? OrderAvailable
        {
            get { return _OrderAvailable; }
            set
            {
                SetProperty(ref this._OrderAvailable, value, "OrderAvailable");
            }
        }



        /// <summary>
        /// Serialises CalcBuyAvailQty, which is reached from property setters and from the
        /// data-center event handlers at the end of the class.
        /// </summary>
        private readonly object CalcAviLock = new object();

        private double _BuyAvailable;
        public double BuyAvailable
        {
            get { return _BuyAvailable; }
            set
            {
                SetProperty(ref this._BuyAvailable, value, "BuyAvailable");
            }
        }

        private double _SellAvailable;
        public double SellAvailable
        {
            get { return _SellAvailable; }
            set
            {
                SetProperty(ref this._SellAvailable, value, "SellAvailable");
            }
        }

        private bool _FinancingBuy;
        public bool FinancingBuy
        {
            get { return _FinancingBuy; }
            set
            {
                SetProperty(ref this._FinancingBuy, value, "FinancingBuy");
                // The financing-buy box is shown when the feature is on and either both sides are
                // displayed (IsWithTheWindow) or the buy side is active; otherwise it is
                // collapsed. This block runs even when the value is unchanged, which is how
                // CheckFinancingBuy refreshes the visibility.
                if (FinancingBuy)
                {
                    if (IsWithTheWindow == true || (IsWithTheWindow == false && IsBuy == true))
                    {
                        FinancingBuyVisibility = Visibility.Visible;
                    }
                    else
                    {
                        FinancingBuyVisibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    FinancingBuyVisibility = Visibility.Collapsed;
                }
            }
        }

        Visibility _FinancingBuyVisibility;
        public Visibility FinancingBuyVisibility
        {
            get { return _FinancingBuyVisibility; }
            set
            {
                SetProperty(ref this._FinancingBuyVisibility, value, "FinancingBuyVisibility");
            }
        }

        private bool _FinancingBuyDir;
        public bool FinancingBuyDir
        {
            get { return _FinancingBuyDir; }
            set
            {
                // Only a real change does this work. It persists the choice under FinancingBuyDir
                // and switches CalcBuyAvailQty between its cash and margin formulas. It also
                // rebuilds the button text: 融资买入 with quick price type X becomes 融资买入（X）, and a
                // blank type adds nothing.
                if (_FinancingBuyDir != value)
                {
                    SetProperty(ref this._FinancingBuyDir, value, "FinancingBuyDir");

                    ConfigCenter.Instance.SetConfigBool(configtype, "FinancingBuyDir", _FinancingBuyDir);
                    CalcBuyAvailQty();
                    if (FinancingBuyDir)
                        BuyButtonContent = "融资买入";
                    else
                        BuyButtonContent = "买入";
                    if (ParamInfo.QuickBuyPriceType != null)
                        BuyButtonContent += (ParamInfo.QuickBuyPriceType.ParamValue.Trim().Length == 0 ? "" : ("（" + ParamInfo.QuickBuyPriceType.ParamValue + "）"));
                }
            }
        }

        private bool _FinancingBuyEnable;
        public bool FinancingBuyEnable
        {
            get { return _FinancingBuyEnable; }
            set
            {
                SetProperty(ref this._FinancingBuyEnable, value, "FinancingBuyEnable");
                // Disabling also clears the financing direction; enabling leaves FinancingBuyDir
                // as it was, and callers set it themselves.
                if (!FinancingBuyEnable)
                {
                    FinancingBuyDir = false;
                }
            }
        }

        private double? buyprice = 0;

        /// <summary>
        /// 买入价格
        /// </summary>
        public double? BuyPrice
        {
            get { return buyprice; }
            set
            {
                // BuyPrice is never null: null is stored as 0. Each assignment recomputes the buy
                // availability synchronously, because the price divides the funds: 100000 of funds
                // at 12.5 with MinUnit 100 gives 8000 shares.
                if (value == null)
                {
                    value = 0;
                }
                SetProperty(ref this.buyprice, value, "BuyPrice");
                CalcBuyAvailQty();
                CalculateOrderAvailable();
            }
        }
        private double? sellprice = 0;
        /// <summary>
        /// 卖出价格
        /// </summary>
        public double? SellPrice
        {
            get { return sellprice; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty(ref this.sellprice, value, "SellPrice");

                // Sell availability does not depend on price, so only the order amount is
                // refreshed, queued at Background priority.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
                {
                    CalculateOrderAvailable();
                }), "SellPrice");
            }
        }

        private T0SourceModel _Source;
        /// <summary>
        /// 券源
        /// </summary>
        public T0SourceModel Source
        {
            get { return _Source; }
            set
            {
                // Assigning the same instance does nothing; a new source recomputes the available
                // quantities for it.
                if (_Source != value)
                {
                    SetProperty(ref this._Source, value, "Source");
                    CalcBuyAvailQty();
                }
            }
        }


        private string _BuyButtonContent = "买入";
        /// <summary>
        /// 买入按钮显示内容
        /// </summary>
        public string BuyButtonContent
        {
            get { return _BuyButtonContent; }
            set
            {
                SetProperty(ref this._BuyButtonContent, value, "BuyButtonContent");
            }
        }



        private string _SellButtonContent = "卖出";
        /// <summary>
        /// 卖出按钮显示内容
        /// </summary>
        public string SellButtonContent
        {
            get { return _SellButtonContent; }
            set
            {
                SetProperty(ref this._SellButtonContent, value, "SellButtonContent");
            }
        }

        private ICommand buyBuyKJ1Command;
        /// <summary>
        /// 买入快捷1按钮命令
        /// </summary>
        public ICommand BuyKJ1Command
        {
            get
            {
                // Commands are created on first read and reused afterwards.
                if (buyBuyKJ1Command == null)
                {
                    buyBuyKJ1Command = new DelegateCommand(DoSetBuyKJ1Qty);
                }
                return buyBuyKJ1Command;
            }
        }

        private ICommand buyBuyKJ2Command;
        /// <summary>
        /// 买入快捷2按钮命令
        /// </summary>
        public ICommand BuyKJ2Command
        {
            get
            {
                if (buyBuyKJ2Command == null)
                {
                    buyBuyKJ2Command = new DelegateCommand(DoSetBuyKJ2Qty);
                }
                return buyBuyKJ2Command;
            }
        }

        private ICommand buyBuyKJ3Command;
        /// <summary>
        /// 买入快捷3按钮命令
        /// </summary>
        public ICommand BuyKJ3Command
        {
            get
            {
                if (buyBuyKJ3Command == null)
                {
                    buyBuyKJ3Command = new DelegateCommand(DoSetBuyKJ3Qty);
                }
                return buyBuyKJ3Command;
            }
        }

        /// <summary>
        /// 快捷1买入量
        /// </summary>
        public void DoSetBuyKJ1Qty()
        {
            // The assignment goes through the BuyVolume setter with autoVolume off, so it marks
            // the volume as user-set. In percent mode the base is BuyAvailable; without a source
            // the base is 0, so percent mode gives 0.
            if (Source != null)
            {
                BuyVolume = SetKJQty(this.BuyShortCutType1, this.BuyKJQty1, BuyAvailable);
            }
            else
            {
                BuyVolume = SetKJQty(this.BuyShortCutType1, this.BuyKJQty1, 0);
            }
        }

        /// <summary>
        /// 快捷2买入量
        /// </summary>
        public void DoSetBuyKJ2Qty()
        {
            // Same as shortcut 1, using slot 2's mode and value.
            if (Source != null)
            {
                BuyVolume = SetKJQty(this.BuyShortCutType2, this.BuyKJQty2, BuyAvailable);
            }
            else
            {
                BuyVolume = SetKJQty(this.BuyShortCutType2, this.BuyKJQty2, 0);
            }
        }

        /// <summary>
        /// 快捷3买入量
        /// </summary>
        public void DoSetBuyKJ3Qty()
        {
            // Same as shortcut 1, using slot 3's mode and value.
            if (Source != null)
            {
                BuyVolume = SetKJQty(this.BuyShortCutType3, this.BuyKJQty3, BuyAvailable);
            }
            else
            {
                BuyVolume = SetKJQty(this.BuyShortCutType3, this.BuyKJQty3, 0);
            }
        }

        private bool buyShortCutType1;
        /// <summary>
        /// True means slot 1 holds a fixed share count, false a percentage of the available
        /// quantity. UpdateShortcutParamValue sets BuyShortCutType11 to its negation at the same
        /// time, so the view can bind one option per state.
        /// </summary>
        public bool BuyShortCutType1
        {
            get { return buyShortCutType1; }
            set
            {
                SetProperty(ref this.buyShortCutType1, value, "BuyShortCutType1");
            }
        }

        private bool buyShortCutType2;
        public bool BuyShortCutType2
        {
            get { return buyShortCutType2; }
            set
            {
                SetProperty(ref this.buyShortCutType2, value, "BuyShortCutType2");
            }
        }

        private bool buyShortCutType3;
        public bool BuyShortCutType3
        {
            get { return buyShortCutType3; }
            set
            {
                SetProperty(ref this.buyShortCutType3, value, "BuyShortCutType3");
            }
        }

        private bool buyShortCutType11;
        public bool BuyShortCutType11
        {
            get { return buyShortCutType11; }
            set
            {
                SetProperty(ref this.buyShortCutType11, value, "BuyShortCutType11");
            }
        }

        private bool buyShortCutType21;
        public bool BuyShortCutType21
        {
            get { return buyShortCutType21; }
            set
            {
                SetProperty(ref this.buyShortCutType21, value, "BuyShortCutType21");
            }
        }

        private bool buyShortCutType31;
        public bool BuyShortCutType31
        {
            get { return buyShortCutType31; }
            set
            {
                SetProperty(ref this.buyShortCutType31, value, "BuyShortCutType31");
            }
        }

        private bool _BuyKJ1IsEnabled = true;
        public bool BuyKJ1IsEnabled
        {
            get { return _BuyKJ1IsEnabled; }
            set
            {
                SetProperty(ref this._BuyKJ1IsEnabled, value, "BuyKJ1IsEnabled");
            }
        }

        private bool _BuyKJ2IsEnabled = true;
        public bool BuyKJ2IsEnabled
        {
            get { return _BuyKJ2IsEnabled; }
            set
            {
                SetProperty(ref this._BuyKJ2IsEnabled, value, "BuyKJ2IsEnabled");
            }
        }

        private bool _BuyKJ3IsEnabled = true;
        public bool BuyKJ3IsEnabled
        {
            get { return _BuyKJ3IsEnabled; }
            set
            {
                SetProperty(ref this._BuyKJ3IsEnabled, value, "BuyKJ3IsEnabled");
            }
        }

        private double buyKJQty1;
        /// <summary>
        /// Slot 1 value from ShortcutValue1: shares in fixed mode, percent in percent mode;
        /// SetKJQty interprets it.
        /// </summary>
        public double BuyKJQty1
        {
            get { return buyKJQty1; }
            set
            {
                SetProperty(ref this.buyKJQty1, value, "BuyKJQty1");
            }
        }

        private double buyKJQty2;
        public double BuyKJQty2
        {
            get { return buyKJQty2; }
            set
            {
                SetProperty(ref this.buyKJQty2, value, "BuyKJQty2");
            }
        }

        private double buyKJQty3;
        public double BuyKJQty3
        {
            get { return buyKJQty3; }
            set
            {
                SetProperty(ref this.buyKJQty3, value, "BuyKJQty3");
            }
        }

        private string buyKJQty1_Content;
        /// <summary>
        /// Label for slot 1: the bare number in fixed mode, or the number with % in percent mode,
        /// for example 500 or 50%.
        /// </summary>
        public string BuyKJQty1_Content
        {
            get { return buyKJQty1_Content; }
            set
            {
                SetProperty(ref this.buyKJQty1_Content, value, "BuyKJQty1_Content");
            }
        }

        private string buyKJQty2_Content;
        public string BuyKJQty2_Content
        {
            get { return buyKJQty2_Content; }
            set
            {
                SetProperty(ref this.buyKJQty2_Content, value, "BuyKJQty2_Content");
            }
        }

        private string buyKJQty3_Content;
        public string BuyKJQty3_Content
        {
            get { return buyKJQty3_Content; }
            set
            {
                SetProperty(ref this.buyKJQty3_Content, value, "BuyKJQty3_Content");
            }
        }

        private ICommand sellKJ1Command;
        /// <summary>
        /// 卖出快捷1按钮命令
        /// </summary>
        public ICommand SellKJ1Command
        {
            get
            {
                if (sellKJ1Command == null)
                {
                    sellKJ1Command = new DelegateCommand(DoSetSellKJ1Qty);
                }
                return sellKJ1Command;
            }
        }

        private ICommand sellKJ2Command;
        /// <summary>
        /// 卖出快捷2按钮命令
        /// </summary>
        public ICommand SellKJ2Command
        {
            get
            {
                if (sellKJ2Command == null)
                {
                    sellKJ2Command = new DelegateCommand(DoSetSellKJ2Qty);
                }
                return sellKJ2Command;
            }
        }

        private ICommand sellKJ3Command;
        /// <summary>
        /// 卖出快捷3按钮命令
        /// </summary>
        public ICommand SellKJ3Command
        {
            get
            {
                if (sellKJ3Command == null)
                {
                    sellKJ3Command = new DelegateCommand(DoSetSellKJ3Qty);
                }
                return sellKJ3Command;
            }
        }

        /// <summary>
        /// 快捷1卖出量
        /// </summary>
        public void DoSetSellKJ1Qty()
        {
            // Sell shortcuts use Source.sell_avail_qty as the percent base rather than
            // SellAvailable, so the position cap applied in CalcBuyAvailQty does not enter here.
            if (Source != null)
            {
                SellVolume = SetKJQty(this.SellShortCutType1, this.SellKJQty1,
                    Source.sell_avail_qty);
            }
            else
            {
                SellVolume = SetKJQty(this.SellShortCutType1, this.SellKJQty1, 0);
            }
        }

        /// <summary>
        /// 快捷2卖出量
        /// </summary>
        public void DoSetSellKJ2Qty()
        {
            // Same as sell shortcut 1, using slot 2's mode and value.
            if (Source != null)
            {
                SellVolume = SetKJQty(this.SellShortCutType2, this.SellKJQty2,
                    Source.sell_avail_qty);
            }
            else
            {
                SellVolume = SetKJQty(this.SellShortCutType2, this.SellKJQty2, 0);
            }
        }

        /// <summary>
        /// 快捷3卖出量
        /// </summary>
        public void DoSetSellKJ3Qty()
        {
            // Same as sell shortcut 1, using slot 3's mode and value.
            if (Source != null)
            {
                SellVolume = SetKJQty(this.SellShortCutType3, this.SellKJQty3,
                    Source.sell_avail_qty);
            }
            else
            {
                SellVolume = SetKJQty(this.SellShortCutType3, this.SellKJQty3, 0);
            }
        }

        private bool sellShortCutType1;
        /// <summary>
        /// Sell slots mirror the buy slots: UpdateShortcutParamValue fills both from the same
        /// ShortcutType and ShortcutValue parameters, so their modes and values match.
        /// </summary>
        public bool SellShortCutType1
        {
            get { return sellShortCutType1; }
            set
            {
                SetProperty(ref this.sellShortCutType1, value, "SellShortCutType1");
            }
        }

        private bool sellShortCutType2;
        public bool SellShortCutType2
        {
            get { return sellShortCutType2; }
            set
            {
                SetProperty(ref this.sellShortCutType2, value, "SellShortCutType2");
            }
        }

        private bool sellShortCutType3;
        public bool SellShortCutType3
        {
            get { return sellShortCutType3; }
            set
            {
                SetProperty(ref this.sellShortCutType3, value, "SellShortCutType3");
            }
        }

        private bool sellShortCutType11;
        public bool SellShortCutType11
        {
            get { return sellShortCutType11; }
            set
            {
                SetProperty(ref this.sellShortCutType11, value, "SellShortCutType11");
            }
        }

        private bool sellShortCutType21;
        public bool SellShortCutType21
        {
            get { return sellShortCutType21; }
            set
            {
                SetProperty(ref this.sellShortCutType21, value, "SellShortCutType21");
            }
        }

        private bool sellShortCutType31;
        public bool SellShortCutType31
        {
            get { return sellShortCutType31; }
            set
            {
                SetProperty(ref this.sellShortCutType31, value, "SellShortCutType31");
            }
        }

        private bool _SellKJ1IsEnabled = true;
        public bool SellKJ1IsEnabled
        {
            get { return _SellKJ1IsEnabled; }
            set
            {
                SetProperty(ref this._SellKJ1IsEnabled, value, "SellKJ1IsEnabled");
            }
        }

        private bool _SellKJ2IsEnabled = true;
        public bool SellKJ2IsEnabled
        {
            get { return _SellKJ2IsEnabled; }
            set
            {
                SetProperty(ref this._SellKJ2IsEnabled, value, "SellKJ2IsEnabled");
            }
        }

        private bool _SellKJ3IsEnabled = true;
        public bool SellKJ3IsEnabled
        {
            get { return _SellKJ3IsEnabled; }
            set
            {
                SetProperty(ref this._SellKJ3IsEnabled, value, "SellKJ3IsEnabled");
            }
        }

        private double sellKJQty1;
        public double SellKJQty1
        {
            get { return sellKJQty1; }
            set
            {
                SetProperty(ref this.sellKJQty1, value, "SellKJQty1");
            }
        }

        private double sellKJQty2;
        public double SellKJQty2
        {
            get { return sellKJQty2; }
            set
            {
                SetProperty(ref this.sellKJQty2, value, "SellKJQty2");
            }
        }

        private double sellKJQty3;
        public double SellKJQty3
        {
            get { return sellKJQty3; }
            set
            {
                SetProperty(ref this.sellKJQty3, value, "SellKJQty3");
            }
        }

        private string sellKJQty1_Content;
        public string SellKJQty1_Content
        {
            get { return sellKJQty1_Content; }
            set
            {
                SetProperty(ref this.sellKJQty1_Content, value, "SellKJQty1_Content");
            }
        }

        private string sellKJQty2_Content;
        public string SellKJQty2_Content
        {
            get { return sellKJQty2_Content; }
            set
            {
                SetProperty(ref this.sellKJQty2_Content, value, "SellKJQty2_Content");
            }
        }

        private string sellKJQty3_Content;
        public string SellKJQty3_Content
        {
            get { return sellKJQty3_Content; }
            set
            {
                SetProperty(ref this.sellKJQty3_Content, value, "SellKJQty3_Content");
            }
        }

        /// <summary>
        /// 更新快捷设置部分的参数值
        /// </summary>
        private void UpdateShortcutParamValue()
        {
            // Re-fetches the source by security, product, asset account and trade group numbers,
            // so Source points at the instance now in T0SourceInfos. If none matches, Source
            // becomes null and its setter skips the availability calculation.
            if (Source != null)
            {
                Source = T0SourceInfoViewModel.Instance.T0SourceInfos.FirstOrDefault(o => o.stock_code_no == Source.stock_code_no
                    && o.pd_no == Source.pd_no && o.asset_acco_no == Source.asset_acco_no && o.exch_group_no == Source.exch_group_no);
            }
            if (FinancingBuyDir)
            {
                BuyButtonContent = "融资买入";
            }
            else
            {
                BuyButtonContent = "买入";
            }

            // The sell button reads 卖券还款 when the source has DefFinaSell, matching DoOK, which
            // then sends direction 7.
            if (Source != null && Source.DefFinaSell)
            {
                SellButtonContent = "卖券还款";
            }
            else
            {
                SellButtonContent = "卖出";
            }

            // The quick price types are appended in full-width brackets, and only when they are
            // not blank.
            if (ParamInfo.QuickBuyPriceType != null)
                BuyButtonContent += (ParamInfo.QuickBuyPriceType.ParamValue.Trim().Length == 0 ? "" : ("（" + ParamInfo.QuickBuyPriceType.ParamValue + "）"));
            if (ParamInfo.QuickSellPriceType != null)
                SellButtonContent += (ParamInfo.QuickSellPriceType.ParamValue.Trim().Length == 0 ? "" : ("（" + ParamInfo.QuickSellPriceType.ParamValue + "）"));

            // Fixed/percent flags and their negations are set in pairs so the view can bind one
            // option per state.
            BuyShortCutType1 = ParamInfo.ShortcutType1;
            BuyShortCutType11 = !BuyShortCutType1;
            BuyShortCutType2 = ParamInfo.ShortcutType2;
            BuyShortCutType21 = !BuyShortCutType2;
            BuyShortCutType3 = ParamInfo.ShortcutType3;
            BuyShortCutType31 = !BuyShortCutType3;

            BuyKJQty1 = ParamInfo.ShortcutValue1.Value;
            BuyKJQty2 = ParamInfo.ShortcutValue2.Value;
            BuyKJQty3 = ParamInfo.ShortcutValue3.Value;

            // In fixed mode the label is the number itself, otherwise the number with a percent
            // sign: 500 reads 500, and 50 in percent mode reads 50%.
            if (BuyShortCutType1)
            {
                BuyKJQty1_Content = BuyKJQty1.ToString();
            }
            else
            {
                BuyKJQty1_Content = BuyKJQty1 + "%";
            }

            if (BuyShortCutType2)
            {
                BuyKJQty2_Content = BuyKJQty2.ToString();
            }
            else
            {
                BuyKJQty2_Content = BuyKJQty2 + "%";
            }

            if (BuyShortCutType3)
            {
                BuyKJQty3_Content = BuyKJQty3.ToString();
            }
            else
            {
                BuyKJQty3_Content = BuyKJQty3 + "%";
            }

            SellShortCutType1 = ParamInfo.ShortcutType1;
            SellShortCutType11 = !SellShortCutType1;
            SellShortCutType2 = ParamInfo.ShortcutType2;
            SellShortCutType21 = !SellShortCutType2;
            SellShortCutType3 = ParamInfo.ShortcutType3;
            SellShortCutType31 = !SellShortCutType3;

            SellKJQty1 = ParamInfo.ShortcutValue1.Value;
            SellKJQty2 = ParamInfo.ShortcutValue2.Value;
            SellKJQty3 = ParamInfo.ShortcutValue3.Value;

            if (SellShortCutType1)
            {
                SellKJQty1_Content = SellKJQty1.ToString();
            }
            else
            {
                SellKJQty1_Content = SellKJQty1 + "%";
            }

            if (SellShortCutType2)
            {
                SellKJQty2_Content = SellKJQty2.ToString();
            }
            else
            {
                SellKJQty2_Content = SellKJQty2 + "%";
            }

            if (SellShortCutType3)
            {
                SellKJQty3_Content = SellKJQty3.ToString();
            }
            else
            {
                SellKJQty3_Content = SellKJQty3 + "%";
            }

            // The price spin step follows the ChangePriceSmall parameter.
            PriceStepValue = (double)(ParamInfo.ChangePriceSmall.Value);
        }


        private double? buyVolume = 0;
        /// <summary>
        /// 买入数量
        /// </summary>
        public double? BuyVolume
        {
            get { return buyVolume; }
            set
            {
                // Null becomes 0. When autoVolume is off (typed or shortcut values),
                // isChangeVolume is set. That stops Calculate from overwriting the volume after
                // orders and direction switches until the next SelectedContractCode assignment.
                if (value == null)
                {
                    value = 0;
                }
                if (!this.autoVolume)
                {
                    this.isChangeVolume = true;
                }
                SetProperty(ref this.buyVolume, value, "BuyVolume");
                // The amount and the fund check run later at Background priority, after the
                // binding has settled.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
                {
                    CalculateOrderAvailable();
                    BuyAmtErr();
                }), "BuyVolume");
            }
        }


        /// <summary>
        /// Shows 交易员可用资金不足 when price times volume exceeds avail_amt of the T0 source summary: 1000
        /// shares at 12 is 12000, above 10000. With no summary, or within the amount, the message
        /// is cleared.
        /// </summary>
        private void BuyAmtErr()
        {
            T0SourceSumModel sumInfo = T0SourceSumDataCenter.Instance.InfoData;
            if (sumInfo != null && BuyVolume * BuyPrice > sumInfo.avail_amt)
            {
                BuyErrInfo = "交易员可用资金不足";
            }
            else
            {
                BuyErrInfo = "";
            }            
        }





        private double? sellVolume = 0;
        /// <summary>
        /// 卖出数量
        /// </summary>
        public double? SellVolume
        {
            get { return sellVolume; }
            set
            {
                // Same null and isChangeVolume handling as BuyVolume; the sell side has no fund
                // check.
                if (value == null)
                {
                    value = 0;
                }
                if (!this.autoVolume)
                {
                    this.isChangeVolume = true;
                }
                SetProperty(ref this.sellVolume, value, "SellVolume");
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
                {
                    CalculateOrderAvailable();
                }), "SellVolume");
            }
        }

        private string _BuyErrInfo = "";
        /// <summary>
        /// 买入价格超出金额提示信息
        /// </summary>
        public string BuyErrInfo
        {
            get { return _BuyErrInfo; }
            set
            {
                SetProperty(ref this._BuyErrInfo, value, "BuyErrInfo");
            }
        }

        /// <summary>
        /// 设置快捷下单量
        /// </summary>
        private double SetKJQty(bool buyShortCutType, double KJQty_N, double available)
        {
            // Without a security there is no MinUnit, so every shortcut gives 0.
            if (SelectedContractCode == null)
            {
                return 0;
            }
            double KJQty = 0;
            // Fixed mode drops any fraction: 250.7 becomes 250.
            if (buyShortCutType)
            {
                KJQty = (long)KJQty_N;
            }
            else
            {
                // Percent mode takes the whole part of available times the percentage. If less
                // than one lot would be left over, all of the available quantity is used;
                // otherwise the result is cut down to whole lots. With MinUnit 100, 1050 at 97% is
                // 1018.5, leaving 31.5, so 1050. With the same MinUnit, 1000 at 50% is 500,
                // leaving 500, so 500.
                double oldKJQty = (long)available * KJQty_N / 100;
                if (available - oldKJQty < SelectedContractCode.MinUnit && available > oldKJQty)
                {
                    KJQty = (long)available;
                }
                else
                {
                    KJQty = (long)(oldKJQty / SelectedContractCode.MinUnit) * SelectedContractCode.MinUnit;
                }
            }
            return KJQty;
        }


        /// <summary>
        /// Child orders of the latest split, in send order. DoOKForMult and DoOKForMarginMult
        /// refill it, and the split-order callbacks look entries up by Str_Temp when after_confirm
        /// is off.
        /// </summary>
        private List<OrderInfoRsp> sendOrderInfos = new List<OrderInfoRsp>();

        private ICommand buyCommand;
        /// <summary>
        /// 买入命令执行
        /// </summary>
        public ICommand BuyCommand
        {
            get
            {
                if (buyCommand == null)
                {
                    buyCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(DoBuy);
                }
                return buyCommand;
            }
        }

        /// <summary>
        /// 买入
        /// </summary>
        public void DoBuy(object obj)
        {
            // The command parameter may be the price spin box. It is kept so the success callbacks
            // can return focus to it; any other parameter leaves it null and no focus is set.
            PriceRadNumericUpDown = obj as RadNumericUpDown;
            // 1 is the plain buy direction; DoOK turns it into 5 when financing buy is checked.
            DoOK(1);
        }

        private ICommand sellCommand;
        /// <summary>
        /// 卖出命令执行
        /// </summary>
        public ICommand SellCommand
        {
            get
            {
                if (sellCommand == null)
                {
                    sellCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(DoSell);
                }
                return sellCommand;
            }
        }

        /// <summary>
        /// 卖出
        /// </summary>
        public void DoSell(object obj)
        {
            PriceRadNumericUpDown = obj as RadNumericUpDown;
            // 2 is the plain sell direction; DoOK turns it into 7 when the source has DefFinaSell.
            DoOK(2);
        }

        private ICommand okCommand;
        /// <summary>
        /// 买卖确认命令执行
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    // The command parameter must carry the direction as a number or numeric text;
                    // DoOK reads it with int.Parse.
                    okCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(DoOK);
                }
                return okCommand;
            }
        }

        private ICommand _CommandLeftDoubleClick;
        public ICommand CommandLeftDoubleClick
        {
            get
            {
                if (_CommandLeftDoubleClick == null)
                {
                    _CommandLeftDoubleClick = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(DoCommandLeftDoubleClick);
                }
                return _CommandLeftDoubleClick;
            }
        }

        private void DoCommandLeftDoubleClick(object obj)
        {
            // Quote double-click ordering is opt-in through IsDobuleClickQuoDoOrder. Calculate
            // first re-applies the default volumes, which replaces a typed volume for most default
            // quantity types. The order then goes out in the active direction.
            if (!ParamInfo.IsDobuleClickQuoDoOrder)
            {
                return;
            }
            Calculate();
            Logger.Debug("快捷下单DoCommandLeftDoubleClick dook");
            if (IsBuy)
            {

                DoOK(1);
            }
            else if (!IsBuy)
            {
                DoOK(2);
            }
            else
            {
                AlertError("无法判断买卖方向!");
            }
        }
        /// <summary>
        /// 检查T0最大持仓市值
        /// </summary>
        /// <param name="isBuy">买卖方向</param>
        /// <param name="volume">下单量</param>
        /// <returns>检查通过返回true，不通过返回false</returns>
        private bool CheckT0SetMaxPositionValue(bool isBuy, double volume)
        {
            // No security, no maximum setting, or no source list means there is nothing to check,
            // and the order is allowed.
            if (this.SelectedContractCode == null)
            {
                return true;
            }
            if (T0QueryOporTsholdSetDataCenter.Instance.T0MAXPositionMarketValue == null)
            {
                return true;
            }
            ObservableCollection<T0SourceModel> t0Sources = T0SourceInfoViewModel.Instance.T0SourceInfos;
            List<T0PositionInfo> t0PositionInfo = T0SourceInfoViewModel.Instance.T0PositionInfos;
            if (t0Sources == null)
            {
                return true;
            }
            // Projected net quantity: T0 holdings of the security plus trade_releas_qty minus
            // trade_capt_qty over every source of the security. The order is then added for a buy
            // or subtracted for a sell: holdings 1000, net source quantity 0 and a buy of 500 give
            // 1500.
            double totalVolume = t0PositionInfo.Where(p => p.StockCodeNo == SelectedContractCode.StockCodeNo).Sum(o => o.Holding_qty) +
                t0Sources.Where(p => p.stock_code_no == SelectedContractCode.StockCodeNo).Sum(o => o.trade_releas_qty - o.trade_capt_qty); ;
            if (isBuy)
            {
                totalVolume += volume;
            }
            else
            {
                totalVolume -= volume;
            }

            // The position is valued as the absolute net quantity times LastPrice and compared
            // with max_posi_market_value: 1500 at 20 is 30000, allowed under a maximum of 50000. A
            // net of zero is valued at 0.
            if (totalVolume > 1e-06 && totalVolume * LastPrice < T0QueryOporTsholdSetDataCenter.Instance.T0MAXPositionMarketValue.max_posi_market_value)
            {
                return true;
            }
            if (totalVolume < 1e-06 && Math.Abs(totalVolume) * LastPrice < T0QueryOporTsholdSetDataCenter.Instance.T0MAXPositionMarketValue.max_posi_market_value)
            {
                return true;
            }
            // On refusal, the projected quantity is logged and the user alerted; DoOK then stops
            // without sending.
            Logger.Debug("单只标的的最大持仓金额不能超过设置的最大持仓市值，下单后市值：" + totalVolume);
            Alert("单只标的的最大持仓金额不能超过设置的最大持仓市值！");
            return false;
        }

        /// <summary>
        /// 买卖命令执行
        /// </summary>
        public void DoOK(object obj)
        {
            // No order without a source: it provides the product, trade group and asset account of
            // the request.
            if (this.Source == null)
            {
                AlertWarning("请选择一个券源!");
                return;
            }

            // Set only by the single normal-order path in DoOrder, and cleared by its reply or by
            // a refused send. A second click while that order is in flight is therefore ignored.
            if (OrderWaitCallBack) { Logger.Debug("T0下单OrderWaitCallBack"); return; }
            BuyErrInfo = "";
            if (obj != null)
            {
                int dir = int.Parse(obj.ToString());


                // The direction is rewritten before validation: 1 becomes 5 when FinancingBuyDir
                // is checked, and 2 becomes 7 when the source has DefFinaSell. Directions 1 and 2
                // go out as normal requests, 5 and 7 as margin requests.
                if (FinancingBuyDir == true && dir == 1)
                {
                    dir = 5;
                }
                //确定卖出调整为支取，即7
                else if (Source.DefFinaSell == true && dir == 2)
                {
                    dir = 7;
                }


                ErrorMsg = "";
                List<String> errinfoCat = new List<string>();

                double price = 0;
                double orderqty = 0;
                string typename = "";
                string usename = "";
                double avil = 0;
                // Buy orders take the buy-side price, volume and BuyAvailable. Sell orders take
                // the sell side, with the volume truncated to a whole number.
                if (dir == 1 || dir == 5)
                {
                    if (dir == 1)
                    {
                        typename = "买入";
                        usename = "可买";
                    }
                    else
                    {
                        typename = "融资买入";
                        usename = "可融资买入";
                    }

                    price = (double)BuyPrice;
                    orderqty = (double)BuyVolume;
                    avil = BuyAvailable;
                }
                else
                {
                    if (dir == 2)
                    {
                        typename = "卖出";
                        usename = "可卖";
                    }
                    else
                    {
                        typename = "卖券还款";
                        usename = "可卖券还款";
                    }
                    price = (double)SellPrice;
                    orderqty = (long)SellVolume.Value;
                    avil = SellAvailable;
                }

                // Checks run in order and stop at the first failure: security, price, quantity,
                // then quantity against the available amount. Each failure alerts the user and
                // then, at Background priority, focuses the matching box of the panel chosen by
                // IsBuy.
                if (SelectedContractCode == null)
                {
                    Alert("请输入证券代码！");
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
                    {
                        if (IsBuy)
                        {
                            if (null != ControlFocusEvent)
                                ControlFocusEvent("RadAutoCompleteBoxStock");
                        }
                        else
                        {
                            if (null != ControlFocusEvent)
                                ControlFocusEvent("RadAutoCompleteBoxStock");
                        }
                    }));
                }
                else if (price < 1e-06)
                {
                    Alert("请输入" + typename + "订单价格！");
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
                    {
                        if (IsBuy)
                        {
                            if (null != ControlFocusEvent)
                                ControlFocusEvent("txtEntrustBuyPrice");
                        }
                        else
                        {
                            if (null != ControlFocusEvent)
                                ControlFocusEvent("txtEntrustSellPrice");
                        }
                    }));
                }
                else if (orderqty <= 1e-06)
                {
                    Alert("请输入" + typename + "数量！");
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
                    {
                        if (IsBuy)
                        {
                            if (null != ControlFocusEvent)
                                ControlFocusEvent("txtEntrustBuyVolume");
                        }
                        else
                        {
                            if (null != ControlFocusEvent)
                                ControlFocusEvent("txtEntrustSellVolume");
                        }
                    }));
                }
                else if (orderqty > avil && orderqty > 0)
                {
                    string s = typename + "数量超过" + usename + "数量！";
                    Alert(s);
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
                    {
                        if (IsBuy)
                        {
                            if (null != ControlFocusEvent)
                                ControlFocusEvent("txtEntrustBuyVolume");
                        }
                        else
                        {
                            if (null != ControlFocusEvent)
                                ControlFocusEvent("txtEntrustSellVolume");
                        }
                    }));
                }
                else
                {

                    // STAR Market rules, keyed on IsBuy. A buy below MinQty is refused outright,
                    // while sell problems are only collected as warnings the user may override
                    // below.
                    if (IsBuy)
                    {
                        //买入
                        if (SelectedContractCode != null && ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.Exchange_no, SelectedContractCode.StockCode) && orderqty < SelectedContractCode.MinQty)
                        {
                            Alert("买入数量不符合科创板交易规则。");
                            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
                            {
                                if (null != ControlFocusEvent)
                                    ControlFocusEvent("txtEntrustBuyVolume");
                            }));
                            return;
                        }

                    }
                    else
                    {
                        //卖出
                        if (SelectedContractCode != null && ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.Exchange_no, SelectedContractCode.StockCode))
                        {
                            // The position is matched on the source's security, product, trade
                            // group and asset account. If it holds at least MinQty, the sale must
                            // be at least MinQty; otherwise it must be the whole position. With
                            // MinQty 200, a holding of 150 lets only 150 through without a
                            // warning, and with 1000 held a sale of 150 warns. No matching
                            // position means no check.
                            StockPositionInfoModel sinfo = WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo()
                                .FirstOrDefault(p => p.StockCodeNo == Source.stock_code_no && p.Product_No == Source.pd_no && p.Exch_group_No == Source.exch_group_no
                                    && p.AssetAccoNo == Source.asset_acco_no);
                            if (sinfo != null)
                            {
                                if (sinfo.Current_qty >= SelectedContractCode.MinQty)
                                {
                                    if (orderqty < SelectedContractCode.MinQty)
                                    {
                                        string err = "卖出数量不符合科创板交易规则";
                                        errinfoCat.Add(err);
                                    }

                                }
                                else
                                {
                                    if (orderqty != sinfo.Current_qty)
                                    {
                                        string err = "卖出数量不符合科创板交易规则";
                                        errinfoCat.Add(err);
                                    }
                                }
                            }


                        }
                    }

                    // A missing snapshot is reported, but it does not stop the order.
                    if (RealTimeData == null)
                    {
                        this.Alert("无法获取当前行情");
                    }

                    // The position limit is checked after the STAR buy rule but before any
                    // confirmation dialog.
                    if (!CheckT0SetMaxPositionValue(IsBuy, orderqty))
                    {
                        return;
                    }

                    if (errinfoCat.Count > 0)
                    {
                        ErrorMsg = string.Join("、", errinfoCat.ToArray());
                    }

                    // Warnings require an explicit yes, with Cancel focused by default. Any other
                    // answer, including closing the box, aborts and returns focus to the price
                    // box.
                    if (!ErrorMsg.Equals(""))
                    {
                        var confirm = this.Confirm(ErrorMsg, CreateMessageBoxEventArg.DefaultButtonFocus.Cancel);
                        if (confirm != true)
                        {
                            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
                            {
                                if (IsBuy)
                                {
                                    if (null != ControlFocusEvent)
                                        ControlFocusEvent("txtEntrustBuyPrice");
                                }
                                else
                                {
                                    if (null != ControlFocusEvent)
                                        ControlFocusEvent("txtEntrustSellPrice");
                                }
                            }));
                            return;
                        }

                    }

                    if (dir == 1 || dir == 2)
                    {
                        //普通买卖路线
                        //超过最大委托量时拆分下单
                        if (orderqty > SelectedContractCode.MaxQty)
                        {
                            price = Math.Round(price, SelectedContractCode.Precision);
                            DoOKForMult(orderqty, dir, price);
                            return;
                        }


                        // Operator info supplies the common request header; single orders carry
                        // batch number 0.
                        var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                        int batchNo = 0;
                        //构建下单请求
                        ReqFunctdsecuL_4_11DTO order = new ReqFunctdsecuL_4_11DTO(operatorInfo.CommonDTO)
                        {
                            order_oper_way = "14",

                            exch_group_no = Source.exch_group_no,
                            asset_acco_no = Source.asset_acco_no,
                            exch_no = SelectedContractCode.Exchange_no,
                            stock_code = SelectedContractCode.StockCode,
                            order_dir = dir,
                            order_qty = orderqty,
                            order_price = price,
                            IntTag = Source.pd_no,
                            order_batch_no = batchNo
                        };
                        // menu_no is looked up from the request's function code.
                        order.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(order.CommonDTO.function_code);
                        // Requests for exchange numbers 3 and 4 get price_type 9; other exchanges
                        // keep the request's default.
                        if (order.exch_no == 3 || order.exch_no == 4)
                        {
                            order.price_type = 9;
                        }

                        ConfigCenter.Instance.GetConfigInt(configtype, "focus_type", 1);

                        // OrderConfirm returns true without a dialog when BeforConfirm is off and
                        // there are no warnings. A null or false result from the dialog means
                        // nothing is sent.
                        if (OrderConfirm(order, dir) == true)
                        {
                            DoOrder(order, operatorInfo);
                        }


                    }
                    else
                    {
                        //融资买卖方向路线

                        //超过最大委托量时拆分下单
                        if (orderqty > SelectedContractCode.MaxQty)
                        {
                            // Same split rule as the normal path, but the children go out as
                            // margin requests.
                            price = Math.Round(price, SelectedContractCode.Precision);
                            DoOKForMarginMult(orderqty, dir, price);
                            return;
                        }

                        var operatorInfo = OperatorManager.Instance.GetOperatorInfo();

                        //构建下单请求
                        ReqFunctdsecuL_4_130DTO order = new ReqFunctdsecuL_4_130DTO(operatorInfo.CommonDTO)
                        {
                            order_oper_way = "14",

                            exch_group_no = Source.exch_group_no,
                            asset_acco_no = Source.asset_acco_no,
                            exch_no = SelectedContractCode.Exchange_no,
                            stock_code = SelectedContractCode.StockCode,
                            order_dir = dir,
                            order_qty = orderqty,
                            order_price = price,
                        };
                        order.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(order.CommonDTO.function_code);

                        if (order.exch_no == 3 || order.exch_no == 4)
                        {
                            order.price_type = 9;
                        }
                        int batchNo = 0;
                        order.order_batch_no = batchNo;

                        ConfigCenter.Instance.GetConfigInt(configtype, "focus_type", 1);

                        // Margin orders use the same confirmation rule, labelled 融资买入 for
                        // direction 5 and 卖券还款 otherwise.
                        var confirmResult = OrderConfirm(order, dir);
                        if (confirmResult == true)
                        {
                            DoOrder(order, operatorInfo);
                        }
                    }
                }
            }
            else
            {
                this.AlertError("无法确认买卖方向", 13);
            }
        }

        /// <summary>
        /// 拆分普通买卖订单
        /// </summary>
        private void DoOKForMult(double orderqty, int orderdir, double price, bool isRisk = false)
        {
            // Splits orderqty into child orders of at most MaxQty. Each pass takes leftQty modulo
            // MaxQty, or a full MaxQty when that is 0, and continues while at least MaxQty is
            // left, so the remainder comes first. With MaxQty 100000, 250000 gives 50000, 100000
            // and 100000, and 200000 gives two orders of 100000.
            long totalQty = 0;
            List<OrderInfoRsp> splitOrders = new List<OrderInfoRsp>();
            int sendId = 0;
            int batchNo = 0;
            OperatorManager.Instance.GetOperatorInfo();
            double leftQty = orderqty;
            long maxQty = SelectedContractCode.MaxQty;
            do
            {
                sendId++;
                OrderInfoRsp info = new OrderInfoRsp();
                info.SendID = sendId;
                info.Product_No = Source.pd_no;
                info.Exch_group_No = Source.exch_group_no;
                info.Asset_account_No = Source.asset_acco_no;
                info.Exchange_no = SelectedContractCode.Exchange_no;
                info.StockCode = SelectedContractCode.StockCode;
                info.Direction = orderdir;
                info.Batch_no = batchNo;
                info.VolumeTotalOriginal = (long)(leftQty % maxQty == 0 ? maxQty : leftQty % maxQty);
                info.LimitPrice = price;
                info.Execution_amt = price * info.VolumeTotalOriginal;
                info.Product_Name = Source.Product_Name;
                info.Exch_Group_Name = Source.Exch_group_name;
                info.StockName = SelectedContractCode.StockName;
                // Each child starts with status 下单中。。。; Str_Temp carries its send id so replies
                // can be matched back to it.
                info.OrderMsg = "下单中。。。";
                info.Str_Temp = sendId.ToString();
                totalQty += info.VolumeTotalOriginal;
                splitOrders.Add(info);
                leftQty -= info.VolumeTotalOriginal;
            } while (leftQty >= maxQty);

            // With BeforConfirm on, one dialog lists all children with their total quantity and
            // amount; any answer other than yes cancels the whole split.
            if (!isRisk && ParamInfo.BeforConfirm)
            {
                OrderConfirmViewModel confirmModel = new OrderConfirmViewModel(false);
                confirmModel.OrderPrice = price.ToString();
                confirmModel.StockCode = SelectedContractCode.StockCode;
                confirmModel.StockName = SelectedContractCode.StockName;
                confirmModel.OrderQty = totalQty;
                confirmModel.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", SelectedContractCode.Exchange_no.ToString());
                confirmModel.OrderAmt = price * totalQty;
                confirmModel.CallType = configtype;
                confirmModel.ShowOrderInfoRsps(splitOrders, 0, 0);
                bool? confirmResult = ShowDialog<OrderConfirmView>(confirmModel);
                if (confirmResult != true)
                {
                    return;
                }
            }

            // Each child is inserted at a random position of the growing list, which gives a
            // random permutation, so the send order does not follow the split order. The generator
            // is seeded from the clock ticks cut to int.
            Random random = new Random((int)DateTime.Now.Ticks);
            sendOrderInfos.Clear();
            foreach (var item in splitOrders)
            {
                sendOrderInfos.Insert(random.Next(sendOrderInfos.Count + 1), item);
            }
            // Counters restart for this batch; the callbacks detect completion when successes plus
            // failures equal TotalSendCount.
            TotalSendCount = 0;
            FailCount = 0;
            SuceessCount = 0;
            // With AfterConfirm, the feedback dialog receives the children, and SendOrderInfo is
            // attached to its OnSendOrderInfo event, so sending happens when the dialog raises it.
            // The handler is detached once ShowDialog returns. Otherwise the children are sent at
            // once without a feedback dialog.
            if (ParamInfo.AfterConfirm)
            {
                NewStockOrderHintViewModel hintModel = new NewStockOrderHintViewModel(false);
                hintModel.OnSendOrderInfo += SendOrderInfo;
                hintModel.TitilText = "订单下达反馈";
                hintModel.ShowOrderInfoRsps(sendOrderInfos, SuceessCount, FailCount, hintModel);
                ShowDialog<NewStockOrderHintView>(hintModel);
                hintModel.OnSendOrderInfo -= SendOrderInfo;
                return;
            }
            SendOrderInfo(sendOrderInfos, null);
        }

        /// <summary>
        /// 拆分融资融券订单
        /// </summary>
        private void DoOKForMarginMult(double orderqty, int orderdir, double price, bool isRisk = false)
        {
            // Mirror of DoOKForMult for directions 5 and 7: the same splitting, confirmation and
            // shuffling, with SendMarginOrderInfo as the sender.
            long totalQty = 0;
            List<OrderInfoRsp> splitOrders = new List<OrderInfoRsp>();
            int sendId = 0;
            int batchNo = 0;
            OperatorManager.Instance.GetOperatorInfo();
            double leftQty = orderqty;
            long maxQty = SelectedContractCode.MaxQty;
            do
            {
                sendId++;
                OrderInfoRsp info = new OrderInfoRsp();
                info.SendID = sendId;
                info.Product_No = Source.pd_no;
                info.Exch_group_No = Source.exch_group_no;
                info.Asset_account_No = Source.asset_acco_no;
                info.Exchange_no = SelectedContractCode.Exchange_no;
                info.StockCode = SelectedContractCode.StockCode;
                info.Direction = orderdir;
                info.Batch_no = batchNo;
                info.VolumeTotalOriginal = (long)(leftQty % maxQty == 0 ? maxQty : leftQty % maxQty);
                info.LimitPrice = price;
                info.Execution_amt = price * info.VolumeTotalOriginal;
                info.Product_Name = Source.Product_Name;
                info.Exch_Group_Name = Source.Exch_group_name;
                info.StockName = SelectedContractCode.StockName;
                info.OrderMsg = "下单中。。。";
                info.Str_Temp = sendId.ToString();
                totalQty += info.VolumeTotalOriginal;
                splitOrders.Add(info);
                leftQty -= info.VolumeTotalOriginal;
            } while (leftQty >= maxQty);

            if (!isRisk && ParamInfo.BeforConfirm)
            {
                OrderConfirmViewModel confirmModel = new OrderConfirmViewModel(false);
                confirmModel.OrderPrice = price.ToString();
                confirmModel.StockCode = SelectedContractCode.StockCode;
                confirmModel.StockName = SelectedContractCode.StockName;
                confirmModel.OrderQty = totalQty;
                confirmModel.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", SelectedContractCode.Exchange_no.ToString());
                confirmModel.OrderAmt = price * totalQty;
                confirmModel.CallType = configtype;
                confirmModel.ShowOrderInfoRsps(splitOrders, 0, 0);
                bool? confirmResult = ShowDialog<OrderConfirmView>(confirmModel);
                if (confirmResult != true)
                {
                    return;
                }
            }

            Random random = new Random((int)DateTime.Now.Ticks);
            sendOrderInfos.Clear();
            foreach (var item in splitOrders)
            {
                sendOrderInfos.Insert(random.Next(sendOrderInfos.Count + 1), item);
            }
            TotalSendCount = 0;
            FailCount = 0;
            SuceessCount = 0;
            if (ParamInfo.AfterConfirm)
            {
                NewStockOrderHintViewModel hintModel = new NewStockOrderHintViewModel(false);
                hintModel.OnSendOrderInfo += SendMarginOrderInfo;
                hintModel.TitilText = "订单下达反馈";
                hintModel.ShowOrderInfoRsps(sendOrderInfos, SuceessCount, FailCount, hintModel);
                ShowDialog<NewStockOrderHintView>(hintModel);
                hintModel.OnSendOrderInfo -= SendMarginOrderInfo;
                return;
            }
            SendMarginOrderInfo(sendOrderInfos, null);
        }

        /// <summary>
        /// 发送普通买卖订单
        /// </summary>
        private void DoOrder(ReqFunctdsecuL_4_11DTO order, Operator operatorInfo)
        {
            // The wait flag goes up before sending. It comes down here only if AsyncSend refuses
            // the request at once; otherwise Instance_OnReceviedCallBack clears it.
            OrderWaitCallBack = true;
            string errorMessage;
            if (!operatorInfo.TradeLogic.AsyncSend(order, out errorMessage, Instance_OnReceviedCallBack, 5000))
            {
                OrderWaitCallBack = false;
                MessageLogCenter.Instance.AddErrorMessage(errorMessage);
            }
        }

        /// <summary>
        /// Reply to a single normal order; the flag is cleared and the handler detached first. On
        /// success, the dispatcher announces the order number when AfterConfirm is on and
        /// re-applies default volumes unless the user set one. It also returns focus to the
        /// remembered price box. On failure, the request's error is shown.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            OrderWaitCallBack = false;
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FunctdsecuL_4_11Model> result = TrdSecuTrd.GetFunctdsecuL_4_11Models(req, unpacker);
                Dispatcher.Invoke(() =>
                {
                    if (ParamInfo.AfterConfirm)
                    {
                        // The success alert is queued rather than shown inline, so the volume
                        // recalculation and refocus below run first.
                        Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            AlertSucceed("下单成功！\n订单编号：" + result[0].order_id, 13);
                        }));
                    }
                    if (!isChangeVolume)
                    {
                        Calculate();
                    }
                    if (PriceRadNumericUpDown != null)
                    {
                        PriceRadNumericUpDown.Focus();
                    }
                });
                return;
            }
            Dispatcher.Invoke(() =>
            {
                AlertError(req.ErrorMessage, 13);
            });
        }

        /// <summary>
        /// 发送融资融券订单
        /// </summary>
        private void DoOrder(ReqFunctdsecuL_4_130DTO order, Operator operatorInfo)
        {
            // Margin orders do not raise OrderWaitCallBack, so DoOK's in-flight guard does not
            // cover them; a refused send is only logged.
            string errorMessage;
            if (!operatorInfo.TradeLogic.AsyncSend(order, out errorMessage, Instance_OnMarginReceviedCallBack, 5000))
            {
                MessageLogCenter.Instance.AddErrorMessage(errorMessage);
            }
        }

        /// <summary>
        /// Same handling as the normal reply, except that the success alert is shown directly
        /// inside the dispatcher call.
        /// </summary>
        private void Instance_OnMarginReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnMarginReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FunctdsecuL_4_130Model> result = TrdSecuTrd.GetFunctdsecuL_4_130Models(req, unpacker);
                Dispatcher.Invoke(() =>
                {
                    if (ParamInfo.AfterConfirm)
                    {
                        AlertSucceed("下单成功！\n订单编号：" + result[0].order_id, 13);
                    }
                    if (!isChangeVolume)
                    {
                        Calculate();
                    }
                    if (PriceRadNumericUpDown != null)
                    {
                        PriceRadNumericUpDown.Focus();
                    }
                });
                return;
            }
            Dispatcher.Invoke(() =>
            {
                AlertError(req.ErrorMessage, 13);
            });
        }

        /// <summary>
        /// 发送订单
        /// </summary>
        private void SendOrderInfo(List<OrderInfoRsp> sendOrderInfos, object HintViewModel = null)
        {
            // Sends each child as a normal request built from its account fields, direction,
            // quantity, price and batch, with the exchange and code taken from the current
            // selection. StrTag carries Str_Temp and HintViewModel carries the feedback dialog, so
            // the reply can be routed. Only sends accepted by AsyncSend count toward
            // TotalSendCount, so a refused one does not hold back batch completion.
            if (sendOrderInfos != null && sendOrderInfos.Count > 0)
            {
                foreach (var item in sendOrderInfos)
                {
                    var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                    ReqFunctdsecuL_4_11DTO order = new ReqFunctdsecuL_4_11DTO(operatorInfo.CommonDTO);
                    order.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(order.CommonDTO.function_code);
                    order.order_oper_way = "14";

                    order.exch_group_no = item.Exch_group_No;
                    order.asset_acco_no = item.Asset_account_No;
                    order.exch_no = SelectedContractCode.Exchange_no;

                    order.stock_code = SelectedContractCode.StockCode;
                    order.order_dir = item.Direction;
                    order.order_qty = ((double)item.VolumeTotalOriginal);
                    order.order_price = item.LimitPrice;
                    order.order_batch_no = item.Batch_no;
                    if (order.exch_no == 3 || order.exch_no == 4)
                    {
                        order.price_type = 9;
                    }
                    order.StrTag = item.Str_Temp;
                    order.HintViewModel = HintViewModel;
                    string errormassage = null;
                    var ret = operatorInfo.TradeLogic.AsyncSend(order, out errormassage, Instance_OnReceviedCallBackForMult, 5000);
                    if (ret == true)
                    {
                        TotalSendCount++;
                    }
                }
            }
        }



        /// <summary>
        /// Reply to one child order. With after_confirm on (default true), the reply goes to the
        /// feedback dialog carried by the request. Otherwise the matching entry of sendOrderInfos
        /// gets its status, and failures go to the message log. Successes and failures are counted,
        /// and once they add up to TotalSendCount the batch-end cleanup runs.
        /// </summary>
        private void Instance_OnReceviedCallBackForMult(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            var hintWindow = req.HintViewModel as NewStockOrderHintViewModel;
            req.OnReceviedCallBack -= Instance_OnReceviedCallBackForMult;
            if (ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true))
            {
                if (null != hintWindow)
                {
                    hintWindow.Instance_OnReceviedCallBack(req, unpacker);
                }
            }
            else
            {
                var info = sendOrderInfos.FirstOrDefault(p => p.Str_Temp == req.StrTag);
                if (info != null)
                {
                    info.ReturnFlag = req.IsSuccess;
                    info.OrderMsg = req.ErrorMessage;
                    if (req.IsSuccess)
                    {
                        info.OrderMsg = "订单下达成功";
                    }
                    else
                    {
                        MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
                    }
                }
            }
            if (req.IsSuccess)
            {
                SuceessCount++;
                List<FunctdsecuL_4_11Model> order_model = TrdSecuTrd.GetFunctdsecuL_4_11Models(req, unpacker);
                // The last successful reply's direction decides which side the cleanup below
                // resets.
                _dir = order_model[0].order_dir;
            }
            else
            {
                FailCount++;
            }
            if ((FailCount + SuceessCount) == TotalSendCount)
            {
                // Batch-end cleanup, each step on the dispatcher. clean_code (default false)
                // clears the code, snapshot and selection. clean_price (default false) zeroes the
                // price of the side just traded. clean_qty (default true) zeroes its volume.
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
                {
                    Dispatcher.Invoke(() =>
                    {
                        CodeText = "";
                        RealTimeData = null;
                        SelectedContractCode = null;
                    }, "Instance_OnReceviedCallBackForMult");
                }
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_price", false))
                {
                    Dispatcher.Invoke(() =>
                    {
                        if (_dir == 1 || _dir == 5)
                        {
                            // The auto flag goes off before the price is zeroed, so the next quote
                            // does not fill it back in.
                            autoBuyPrice = false;
                            BuyPrice = 0;
                        }
                        else
                        {
                            autoSellPrice = false;
                            SellPrice = 0;
                        }

                    }, "Instance_OnReceviedCallBackForMult");
                }
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
                {
                    Dispatcher.Invoke(() =>
                    {
                        if (_dir == 1 || _dir == 5)
                        {
                            // Zeroing goes through the setter with autoVolume off, so
                            // isChangeVolume is set and the 0 stays through direction switches
                            // until the next SelectedContractCode assignment.
                            BuyVolume = 0;
                        }
                        else
                        {
                            SellVolume = 0;
                        }

                    }, "Instance_OnReceviedCallBackForMult");
                }
            }
        }

        /// <summary>
        /// 发送订单
        /// </summary>
        private void SendMarginOrderInfo(List<OrderInfoRsp> sendOrderInfos, object HintViewModel = null)
        {
            // Margin counterpart of SendOrderInfo: the same per-child request, routing tags and
            // counting, with Instance_OnMarginReceviedCallBackForMult as the reply handler.
            if (sendOrderInfos != null && sendOrderInfos.Count > 0)
            {
                foreach (var item in sendOrderInfos)
                {
                    var operatorInfo = OperatorManager.Instance.GetOperatorInfo();

                    //构建下单请求
                    ReqFunctdsecuL_4_130DTO order = new ReqFunctdsecuL_4_130DTO(operatorInfo.CommonDTO);
                    order.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(order.CommonDTO.function_code);
                    order.order_oper_way = "14";

                    order.exch_group_no = item.Exch_group_No;
                    order.asset_acco_no = item.Asset_account_No;
                    order.exch_no = SelectedContractCode.Exchange_no;
                    order.stock_code = SelectedContractCode.StockCode;
                    order.order_dir = item.Direction;
                    order.order_qty = ((double)item.VolumeTotalOriginal);
                    order.order_price = item.LimitPrice;

                    if (order.exch_no == 3 || order.exch_no == 4)
                    {
                        order.price_type = 9;
                    }
                    order.order_batch_no = item.Batch_no;
                    order.StrTag = item.Str_Temp;
                    order.HintViewModel = HintViewModel;
                    string errormassage = null;
                    var ret = operatorInfo.TradeLogic.AsyncSend(order, out errormassage, Instance_OnMarginReceviedCallBackForMult, 5000);
                    if (ret == true)
                    {
                        TotalSendCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Margin counterpart of Instance_OnReceviedCallBackForMult, with the same routing,
        /// counting and batch-end cleanup; the direction is read from the margin reply rows.
        /// </summary>
        private void Instance_OnMarginReceviedCallBackForMult(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnMarginReceviedCallBackForMult;
            if (ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true))
            {
                var hintWindow = req.HintViewModel as NewStockOrderHintViewModel;
                if (null != hintWindow)
                {
                    hintWindow.Instance_OnReceviedCallBack(req, unpacker);
                }
            }
            else
            {

                var info = sendOrderInfos.FirstOrDefault(p => p.Str_Temp == req.StrTag);
                if (info != null)
                {
                    info.ReturnFlag = req.IsSuccess;
                    info.OrderMsg = req.ErrorMessage;
                    if (req.IsSuccess)
                    {
                        info.OrderMsg = "订单下达成功";
                    }
                    else
                    {
                        MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
                    }
                }
            }


            if (req.IsSuccess)
            {
                SuceessCount++;
                List<FunctdsecuL_4_130Model> order_model = TrdSecuTrd.GetFunctdsecuL_4_130Models(req, unpacker);
                _dir = order_model[0].order_dir;
            }
            else
            {
                FailCount++;
            }
            if ((FailCount + SuceessCount) == TotalSendCount)
            {
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
                {
                    Dispatcher.Invoke(() =>
                    {
                        CodeText = "";
                        RealTimeData = null;
                        SelectedContractCode = null;
                    }, "Instance_OnMarginReceviedCallBackForMult");
                }
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_price", false))
                {
                    Dispatcher.Invoke(() =>
                    {
                        if (_dir == 1 || _dir == 5)
                        {
                            autoBuyPrice = false;
                            BuyPrice = 0;
                        }
                        else
                        {
                            autoSellPrice = false;
                            SellPrice = 0;
                        }

                    }, "Instance_OnMarginReceviedCallBackForMult");
                }
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true))
                {
                    Dispatcher.Invoke(() =>
                    {
                        if (_dir == 1 || _dir == 5)
                        {
                            BuyVolume = 0;
                        }
                        else
                        {
                            SellVolume = 0;
                        }

                    }, "Instance_OnMarginReceviedCallBackForMult");
                }

            }
        }

        /// <summary>
        /// Last selection applied through SetWindowForSub or SetWindow; reLoadWindow replays it.
        /// </summary>
        private T0SourceSelectEventArg lastArg = null;

        /// <summary>
        /// Applies a source selection. Financing buy is enabled and checked when the source's
        /// account has AssetAccoType 5 and the source has t0_buy_type 1; otherwise it is disabled
        /// and cleared. A null source leaves those flags as they were. A source with a security
        /// number then sets the layout, direction and zero volumes, and, when the event came from
        /// the source picker, also selects its security.
        /// </summary>
        public void SetWindowForSub(T0SourceSelectEventArg s)
        {
            lastArg = s;
            if (s.T0Source != null)
            {
                AccountModel accinfo = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccount(s.T0Source.asset_acco_no);

                if (accinfo != null && accinfo.AssetAccoType == 5
                    && s.T0Source.t0_buy_type == 1)
                {
                    FinancingBuyEnable = true;
                    FinancingBuyDir = true;
                }
                else
                {
                    FinancingBuyEnable = false;
                    FinancingBuyDir = false;
                }
            }

            // Source is assigned even when null, which clears it.
            Source = s.T0Source;

            IsPing = s.IsPing;


            if (Source != null && Source.stock_code_no != 0)
            {
                Commom.LogHelper.Logger.Debug("券源选中事件" + s.IsClassIn + s.T0Source.StockName);
                IsWithTheWindow = s.IsWithTheWindow;
                PKSkins = (T0Uri_Type)s.PKSkins;
                IsBuy = s.IsBuy;
                // Both volumes go through their setters with autoVolume off, which marks them
                // user-set. The SelectedContractCode assignment below resets isChangeVolume when
                // it runs.
                BuyVolume = 0;
                SellVolume = 0;
                //s.IsClassIn :true:外面
                //:false:里面
                if (s.IsClassIn == false)
                {
                    // IsClassIn false keeps the SelectedContractCode setter from looking the
                    // source up again and replaying this method; it is restored right after.
                    IsClassIn = false;
                    if (Source.StockInfo != null)
                    {
                        Commom.LogHelper.Logger.Debug("券源选中事件stock名称" + Source.StockName);
                        SelectedContractCode = Source.StockInfo;
                    }
                    else
                    {
                        // Sources without a StockInfo are resolved through DataToNoMap by security
                        // number.
                        StockCodeInfo codeInfos = DataToNoMap.Instance.GetStockCodeByNo(Source.stock_code_no);
                        SelectedContractCode = codeInfos;
                    }
                }
                IsClassIn = true;
            }

            // Listeners are told about every selection, including one without a source.
            if (OnT0SourceChanged != null)
                OnT0SourceChanged(s);
        }

        /// <summary>
        /// 重新加载窗口
        /// </summary>
        public void reLoadWindow()
        {
            // Reapplies the last selection; nothing happens before the first one.
            if (lastArg != null)
                SetWindowForSub(lastArg);
        }

        /// <summary>
        /// ChangeToNewT0Order标签下的代码框选中事件received之后调用,返回bool提示是否进行快捷下单
        /// </summary>
        public bool SetWindow(T0SourceSelectEventArg s)
        {
            // Same flag and source handling as SetWindowForSub, but it does not raise
            // OnT0SourceChanged and has no DataToNoMap fallback. It runs Calculate to apply
            // default volumes. With IsDobuleClickSourceDoOrder on, it also places an order in the
            // active direction and returns true; otherwise it returns false.
            lastArg = s;
            bool returnFlag = false;
            if (s.T0Source != null)
            {
                AccountModel accinfo = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccount(s.T0Source.asset_acco_no);

                if (accinfo != null && accinfo.AssetAccoType == 5
                    && s.T0Source.t0_buy_type == 1)
                {
                    FinancingBuyEnable = true;
                    FinancingBuyDir = true;
                }
                else
                {
                    FinancingBuyEnable = false;
                    FinancingBuyDir = false;
                }
            }

            Source = s.T0Source;

            IsPing = s.IsPing;

            if (Source != null && Source.stock_code_no != 0)
            {
                IsWithTheWindow = s.IsWithTheWindow;
                PKSkins = (T0Uri_Type)s.PKSkins;
                IsBuy = s.IsBuy;
                BuyVolume = 0;
                SellVolume = 0;
                //s.IsClassIn :true:外面
                //:false:里面
                if (s.IsClassIn == false)
                {
                    IsClassIn = false;
                    SelectedContractCode = Source.StockInfo;
                }

                IsClassIn = true;
                
                Calculate();
            }
            if (ParamInfo.IsDobuleClickSourceDoOrder)
            {
                Logger.Debug("快捷下单IsDobuleClickSourceDoOrder dook");
                returnFlag = true;
                // DoOK receives the plain direction and itself maps it to 5 or 7 where the
                // financing settings apply.
                DoOK(IsBuy ? 1 : 2);
            }
            return returnFlag;
        }

        /// <summary>
        /// Applies default volumes and button texts for the current source. The default quantity is
        /// the source's DefOrderQty when positive, else the OrderDefQty parameter. The volume spin
        /// step is DefQtyUnit when positive, else 100.
        /// </summary>
        private void Calculate()
        {
            if (Source == null)
                return;
            int DefQtyType = 0;
            // DefaultQtyType goes through TryParse, so a blank or invalid value is 0 and lands in
            // the default branch, which zeroes both volumes.
            int.TryParse(ParamInfo.DefaultQtyType.ParamValue, out DefQtyType);
            long Qty = 0;
            if (Source.DefOrderQty > 0)
            {
                Qty = Source.DefOrderQty;
            }
            else
            {
                Qty = ParamInfo.OrderDefQty.Value;
            }

            if (Source.DefQtyUnit > 0)
            {
                this.VolumeStepValue = Source.DefQtyUnit;
            }
            else
            {
                this.VolumeStepValue = 100;
            }

            if (FinancingBuyDir)
            {
                BuyButtonContent = "融资买入";
            }
            else
            {
                BuyButtonContent = "买入";
            }

            if (Source.DefFinaSell)
            {
                SellButtonContent = "卖券还款";
            }
            else
            {
                SellButtonContent = "卖出";
            }

            if (ParamInfo.QuickBuyPriceType != null)
                BuyButtonContent += (ParamInfo.QuickBuyPriceType.ParamValue.Trim().Length == 0 ? "" : ("（" + ParamInfo.QuickBuyPriceType.ParamValue + "）"));
            if (ParamInfo.QuickSellPriceType != null)
                SellButtonContent += (ParamInfo.QuickSellPriceType.ParamValue.Trim().Length == 0 ? "" : ("（" + ParamInfo.QuickSellPriceType.ParamValue + "）"));

            // autoVolume is on while Calculate writes volumes, so the setters do not mark them as
            // user-set; it is switched off at the end.
            autoVolume = true;
            // Type 1 keeps the current volumes, and 3 uses the default quantity. Type 4 caps the
            // default by each side's available, and 5 uses the full available. Types 6 and 7 use a
            // half and a third of it, rounded down to hundreds. Type 6 with BuyAvailable 1250
            // gives 625, rounded down to 600; type 4 with default 500 and sell_avail_qty 300 gives
            // a sell volume of 300.
            switch (DefQtyType)
            {
                case 1:
                    break;
                case 3:
                    BuyVolume = (double)Qty;
                    SellVolume = (double)Qty;
                    break;
                case 4:
                    if (Qty > Source.sell_avail_qty)
                        SellVolume = Source.sell_avail_qty;
                    else
                        SellVolume = (double)Qty;
                    if (Qty > BuyAvailable)
                        BuyVolume = BuyAvailable;
                    else
                        BuyVolume = (double)Qty; ;
                    break;
                case 5:

                    BuyVolume = BuyAvailable;
                    SellVolume = (double)(Source.sell_avail_qty);
                    break;
                case 6:
                    BuyVolume = ((long)(BuyAvailable / 2) / 100) * 100;
                    SellVolume = ((long)(Source.sell_avail_qty / 2) / 100) * 100;
                    break;
                case 7:
                    BuyVolume = ((long)(BuyAvailable / 3) / 100) * 100;
                    SellVolume = ((long)(Source.sell_avail_qty / 3) / 100) * 100;
                    break;
                default:
                    BuyVolume = 0;
                    SellVolume = 0;
                    break;
            }
            // With PosiPriorit, a non-zero openinterest_qty overrides one side with its absolute
            // value: a negative value sets the buy volume, a positive one the sell volume.
            if (ParamInfo.PosiPriorit)
            {
                if (Source.openinterest_qty < 0)
                {

                    BuyVolume = Math.Abs(Source.openinterest_qty);
                }
                else if (Source.openinterest_qty > 0)
                {
                    SellVolume = Math.Abs(Source.openinterest_qty);
                }
            }

            if (IsPing)
            {
                if (IsBuy)
                {
                    // For IsPing buys, the volume is the absolute openinterest_qty rounded up to a
                    // whole lot: 250 with MinUnit 100 becomes 300.
                    long yuliang = (long)(Math.Abs(Source.openinterest_qty));
                    if (SelectedContractCode != null)
                    {
                        if (yuliang % SelectedContractCode.MinUnit != 0)
                        {
                            yuliang = (yuliang / SelectedContractCode.MinUnit) * SelectedContractCode.MinUnit + SelectedContractCode.MinUnit;
                        }
                    }
                    BuyVolume = yuliang;
                }
                else
                {
                    long yuliang = (long)(Math.Abs(Source.openinterest_qty));
                    if (SelectedContractCode != null)
                    {
                        if (yuliang % SelectedContractCode.MinUnit != 0)
                        {
                            yuliang = (yuliang / SelectedContractCode.MinUnit) * SelectedContractCode.MinUnit;
                        }
                    }
                    SellVolume = Math.Abs(Source.openinterest_qty);
                }
            }
            autoVolume = false;
        }

        /// <summary>
        /// 检查融资买入复选框
        /// </summary>
        private void CheckFinancingBuy()
        {
            // Re-running the FinancingBuy setter recomputes FinancingBuyVisibility for the current
            // layout and direction; the flag itself stays true.
            FinancingBuy = true;
        }


        public void SetViewFocuse()
        {
            // Asks the view, through ControlFocusEvent, to focus the control named DlgView.
            ControlFocusEvent("DlgView");
        }

        bool isBlackBackGroud;
        public bool IsBlackBackGroud
        {
            get { return isBlackBackGroud; }
            set
            {
                // Pushes the colour scheme into the bound wrapper and redraws the current
                // snapshot; UpdateQuotation also builds new tick rows with it.
                SetProperty(ref this.isBlackBackGroud, value, "IsBlackBackGroud");
                RealTimeDataNew.IsBlackBackGroud = IsBlackBackGroud;
                Dispatcher.Invoke(() =>
                           {
                               RealTimeDataNew.Update(realTimeData);
                           }, "IsBlackBackGroud");
            }
        }


        Visibility _BuyVisibility;
        public Visibility BuyVisibility
        {
            get { return _BuyVisibility; }
            set
            {
                SetProperty(ref this._BuyVisibility, value, "BuyVisibility");
            }
        }


        Visibility _SellVisibility;
        public Visibility SellVisibility
        {
            get { return _SellVisibility; }
            set
            {
                SetProperty(ref this._SellVisibility, value, "SellVisibility");
            }
        }



        bool _IsBuy;
        public bool IsBuy
        {
            get { return _IsBuy; }
            set
            {
                // IsBuy and IsSell are kept opposite: each setter sets the other, and the change
                // checks end the loop. SetStyle and the optional DirSetPriceAndVoulme run in the
                // setter of the flag that becomes true. Setting IsBuy false therefore runs them
                // through IsSell, before CalculateOrderAvailable here.
                if (_IsBuy != value)
                {
                    SetProperty(ref this._IsBuy, value, "IsBuy");
                    if (value)
                    {
                        IsSell = false;
                        SetStyle();
                        if (NeedDirSetPriceAndVoulme)
                        {
                            DirSetPriceAndVoulme(true);
                        }
                    }
                    else
                    {
                        IsSell = true;
                    }
                    CalculateOrderAvailable();
                }
            }
        }

        bool _IsSell;
        public bool IsSell
        {
            get { return _IsSell; }
            set
            {
                if (_IsSell != value)
                {
                    SetProperty(ref this._IsSell, value, "IsSell");
                    if (value)
                    {
                        IsBuy = false;
                        SetStyle();
                        if (NeedDirSetPriceAndVoulme)
                        {
                            DirSetPriceAndVoulme(false);
                        }
                    }
                    else
                    {
                        IsBuy = true;
                    }
                }
            }
        }

        public void SetDirAndSetPrice(bool isbuy)
        {
            // Writes both backing fields directly, so neither paired setter nor SetStyle runs.
            // DirSetPriceAndVoulme runs even when the direction is unchanged or
            // NeedDirSetPriceAndVoulme is off.
            if (isbuy)
            {
                SetProperty(ref this._IsBuy, true, "IsBuy");
                SetProperty(ref this._IsSell, false, "IsSell");
                DirSetPriceAndVoulme(true);
            }
            else
            {
                SetProperty(ref this._IsBuy, false, "IsBuy");
                SetProperty(ref this._IsSell, true, "IsSell");
                DirSetPriceAndVoulme(false);
            }
            CalculateOrderAvailable();
        }

        Dock _InputDock;
        public Dock InputDock
        {
            get { return _InputDock; }
            set
            {
                SetProperty(ref this._InputDock, value, "InputDock");
            }
        }

        Dock _PanKouDock;
        public Dock PanKouDock
        {
            get { return _PanKouDock; }
            set
            {
                SetProperty(ref this._PanKouDock, value, "PanKouDock");
            }
        }

        Visibility _VerticalInnerlineVisibility;
        public Visibility VerticalInnerlineVisibility
        {
            get { return _VerticalInnerlineVisibility; }
            set
            {
                SetProperty(ref this._VerticalInnerlineVisibility, value, "VerticalInnerlineVisibility");
            }
        }

        bool _IsWithTheWindow; //外面
        public bool IsWithTheWindow
        {
            get { return _IsWithTheWindow; }
            set
            {
                // Every assignment restyles, even when the value is unchanged.
                SetProperty(ref this._IsWithTheWindow, value, "IsWithTheWindow");

                SetStyle();
            }
        }

        private void SetStyle()
        {

            // The side-by-side layout (IsWithTheWindow) docks both parts left and shows both
            // panels, with the inner line only while the quote panel is shown. The stacked layout
            // docks them on top and shows only the active side; the other is Hidden, so it keeps
            // its space. The financing-buy visibility is refreshed afterwards.
            if (IsWithTheWindow)
            {
                PanKouDock = Dock.Left;
                InputDock = Dock.Left;
                VerticalInnerlineVisibility = IsShowPankou ? Visibility.Visible : Visibility.Collapsed;
                BuyVisibility = Visibility.Visible;
                SellVisibility = Visibility.Visible;
            }
            else
            {
                PanKouDock = Dock.Top;
                InputDock = Dock.Top;
                VerticalInnerlineVisibility = Visibility.Collapsed;
                if (IsBuy)
                {
                    SellVisibility = Visibility.Hidden;
                    BuyVisibility = Visibility.Visible;

                }
                else
                {
                    BuyVisibility = Visibility.Hidden;
                    SellVisibility = Visibility.Visible;
                }
            }
            CheckFinancingBuy();
        }

        private void DirSetPriceAndVoulme(bool isbuy)
        {
            // Prepares prices and volumes after a direction switch. keepprice (default false)
            // turns both auto flags off, otherwise on. Everything below runs only when the
            // WithTheWindow config entry is false; the IsWithTheWindow property is not consulted.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "keepprice", false))
            {
                autoSellPrice = autoBuyPrice = false;
            }
            else
            {
                autoSellPrice = autoBuyPrice = true;
            }
            if (!ConfigCenter.Instance.GetConfigBool(configtype, "WithTheWindow", true))
            {
                // With auto prices off, the price carries over from the side just left, so a sell
                // at 10.2 becomes a buy at 10.2. With them on, the new side's price comes from the
                // snapshot via GetPrice, using the Ping types when IsPing is set. That lookup is
                // skipped during Init and when there is no snapshot.
                if (isbuy && !autoSellPrice)
                {

                    autoBuyPrice = false;
                    BuyPrice = SellPrice;
                    if (OnUpdatePrice != null)
                        OnUpdatePrice((double)BuyPrice, (double)SellPrice, isFirst, IsBuy);
                }
                else if (isbuy && autoSellPrice)
                {
                    if (RealTimeData != null && !isLoaded)
                    {
                        int buyPingPriceType = 0;
                        int.TryParse(ParamInfo.BuyPingPriceType.ParamValue, out buyPingPriceType);
                        int sellPingPriceType = 0;
                        int.TryParse(ParamInfo.SellPingPriceType.ParamValue, out sellPingPriceType);

                        int buyPriceType = 0;
                        int sellPriceType = 0;
                        int.TryParse(ParamInfo.BuyPriceType.ParamValue, out buyPriceType);
                        int.TryParse(ParamInfo.SellPriceType.ParamValue, out sellPriceType);

                        if (IsPing)
                        {
                            this.BuyPrice = RealTimeData.GetPrice(true, false, buyPingPriceType, sellPingPriceType);
                        }
                        else
                        {
                            this.BuyPrice = RealTimeData.GetPrice(true, false, buyPriceType, sellPriceType);
                        }
                        if (OnUpdatePrice != null)
                            OnUpdatePrice((double)BuyPrice, (double)SellPrice, isFirst, IsBuy);
                    }
                }
                else if (!isbuy && !autoBuyPrice)
                {
                    autoSellPrice = false;
                    SellPrice = BuyPrice;
                    if (OnUpdatePrice != null)
                        OnUpdatePrice((double)BuyPrice, (double)SellPrice, isFirst, IsBuy);
                }
                else if (!isbuy && autoBuyPrice)
                {
                    if (RealTimeData != null && !isLoaded)
                    {
                        int buyPingPriceType = 0;
                        int.TryParse(ParamInfo.BuyPingPriceType.ParamValue, out buyPingPriceType);
                        int sellPingPriceType = 0;
                        int.TryParse(ParamInfo.SellPingPriceType.ParamValue, out sellPingPriceType);

                        int buyPriceType = 0;
                        int sellPriceType = 0;
                        int.TryParse(ParamInfo.BuyPriceType.ParamValue, out buyPriceType);
                        int.TryParse(ParamInfo.SellPriceType.ParamValue, out sellPriceType);
                        if (IsPing)
                        {
                            this.SellPrice = RealTimeData.GetPrice(false, true, buyPingPriceType, sellPingPriceType);
                        }
                        else
                        {
                            this.SellPrice = RealTimeData.GetPrice(false, true, buyPriceType, sellPriceType);
                        }
                        if (OnUpdatePrice != null)
                            OnUpdatePrice((double)BuyPrice, (double)SellPrice, isFirst, IsBuy);
                    }
                }
                // With PosiPriorit, an open interest beyond ±0.00001 sets the volume of the
                // matching side; otherwise Calculate runs unless the user set a volume. Without
                // PosiPriorit, a user-set volume carries over to the new side, so a typed sell of
                // 800 becomes a buy of 800. Otherwise Calculate applies the defaults.
                if (ParamInfo.PosiPriorit)
                {
                    autoVolume = true;
                    if (Source != null)
                    {
                        if (Source.openinterest_qty > 0.00001 && !IsBuy)
                        {
                            SellVolume = Math.Abs(Source.openinterest_qty);
                        }
                        else if (Source.openinterest_qty < -0.00001 && IsBuy)
                        {
                            BuyVolume = Math.Abs(Source.openinterest_qty);
                        }
                        else
                        {
                            if (!isChangeVolume)
                            {
                                Calculate();
                            }
                        }
                    }
                    autoVolume = false;
                }
                else
                {
                    if (isChangeVolume)
                    {
                        if (isbuy)
                        {
                            BuyVolume = SellVolume;
                        }
                        else
                        {
                            SellVolume = BuyVolume;
                        }
                    }
                    else
                    {
                        Calculate();
                    }
                }
            }

        }

        T0Uri_Type _PKSkins = T0Uri_Type.Pop_One_Show;
        public T0Uri_Type PKSkins
        {
            get { return _PKSkins; }
            set
            {
                SetProperty(ref this._PKSkins, value, "PKSkins");
            }
        }

        /// <summary>
        /// Set only from selection arguments; while it is on, the active side's price uses the Ping
        /// price-type parameters.
        /// </summary>
        bool IsPing { get; set; }


        Uri _InputWindowSource = T0Uri.T0_Input_Pop_One_Show;
        public Uri InputWindowSource
        {
            get { return _InputWindowSource; }
            set
            {
                SetProperty(ref this._InputWindowSource, value, "InputWindowSource");
            }
        }

        public static readonly object T0SourceInfosLock = new object();


        SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Configuration section for every ConfigCenter call that uses configtype; other calls name
        /// CS_T0_ORDER directly, which is the same section.
        /// </summary>
        ConfigType configtype = ConfigType.CS_T0_ORDER;
        private void SubT0SourceInfosChange(T0SourceInfosChangeEventArg e)
        {
            // Keeps the code drop-down in step with the source list on the dispatcher. Add appends
            // the ContractCodeCenter entry for the number when one exists, and Remove drops the
            // first entry with that number. All rebuilds the list from StockCodeNoList, keeping
            // one entry per number in first-seen order.
            Dispatcher.Invoke(() =>
            {
                if (e.ChangeType == ChangeType.Add)
                {
                    if (StockCodeInfos == null)
                    {
                        StockCodeInfos = new ObservableCollection<StockCodeInfo>();
                    }
                    var additem = ContractCodeCenter.StockCodeInfos.FirstOrDefault(o => o.StockCodeNo == e.StockCodeNo);
                    if (additem != null)
                    {
                        StockCodeInfos.Add(additem);
                    }
                }
                else if (e.ChangeType == ChangeType.Remove)
                {
                    if (StockCodeInfos != null)
                    {
                        var removeitem = StockCodeInfos.FirstOrDefault(o => o.StockCodeNo == e.StockCodeNo);
                        if (removeitem != null)
                        {
                            StockCodeInfos.Remove(removeitem);
                        }
                    }
                }
                else if (e.ChangeType == ChangeType.All)
                {
                    List<StockCodeInfo> additem = new List<StockCodeInfo>();
                    foreach (var item in e.StockCodeNoList)
                    {
                        if (additem.FirstOrDefault(p => p.StockCodeNo == item) == null)
                        {
                            StockCodeInfo codeItem = ContractCodeCenter.StockCodeInfos.FirstOrDefault(o => o.StockCodeNo == item);
                            if (codeItem != null)
                            {
                                additem.Add(codeItem);
                            }
                        }
                    }
                    StockCodeInfos = new ObservableCollection<StockCodeInfo>(additem);
                }
            }, "SubT0SourceInfosChange");
        }

        private void StockInfosInit()
        {
            // Builds the drop-down from T0SourceInfos, taking each source's StockInfo and skipping
            // numbers already present.
            Dispatcher.Invoke(() =>
                  {
                      StockCodeInfos = new ObservableCollection<StockCodeInfo>();
                      foreach (var item in T0SourceInfoViewModel.Instance.T0SourceInfos)
                      {
                          if (StockCodeInfos.FirstOrDefault(o => o.StockCodeNo == item.stock_code_no) == null)
                          {
                              StockCodeInfos.Add(item.StockInfo);
                          }
                      }
                  }, "StockInfosInit");
        }


        private void DoT0BasicParamDlgViewModelChanged(T0BasicParamDlgViewModel obj)
        {
            // Adopts a parameter set published through the event aggregator and refreshes the
            // shortcut labels, button texts and price step. Auto prices and default volumes are
            // not recalculated here.
            ParamInfo = obj;
            UpdateShortcutParamValue();
        }
        private void Instance_OnFinancingBuySetAction(bool obj)
        {
            // Any financing-buy setting change re-runs CheckFinancingBuy; the boolean argument is
            // not used.
            CheckFinancingBuy();
        }

        private bool isShowPankou;
        public bool IsShowPankou
        {
            get
            {
                return isShowPankou;
            }
            set
            {
                SetProperty(ref this.isShowPankou, value, "IsShowPankou");
                // Hiding the quote panel collapses the inner line; showing it again does not bring
                // the line back until SetStyle runs.
                if (!value)
                {
                    if (VerticalInnerlineVisibility != Visibility.Collapsed)
                        VerticalInnerlineVisibility = Visibility.Collapsed;
                }
            }
        }

        private void IntSetConfig()
        {
            IsShowPankou = ConfigCenter.Instance.GetConfigBool(ConfigType.CS_T0_ORDER, "IsShowPankou", true);
            IsBlackBackGroud = ConfigCenter.Instance.GetConfigBool(ConfigType.CS_T0_ORDER, "IsBalckBackGroud", false);
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            // Saves the configuration whenever a StopWorkEventArg is published.
            SaveSetConfig();
        }

        public void SaveSetConfig()
        {
            // FinancingBuyIsCheck is stored as false before the whole CS_T0_ORDER section is
            // persisted, including the FinancingBuyDir value written by its setter.
            ConfigCenter.Instance.SetConfigBool(ConfigType.CS_T0_ORDER, "FinancingBuyIsCheck", false);
            ConfigCenter.Instance.SaveConfig(ConfigType.CS_T0_ORDER);
        }

        /// <summary>
        /// True only inside Init; DirSetPriceAndVoulme skips quote lookups while it is set.
        /// </summary>
        bool isLoaded = false;


        private bool _autoBuyPrice = true;
        /// <summary>
        /// While true, quotes may overwrite BuyPrice, and a switch to buying fetches it from the
        /// snapshot. keepprice, the clean_price cleanup and price carry-over turn it off; each
        /// SelectedContractCode assignment turns it back on.
        /// </summary>
        public bool autoBuyPrice
        {
            get { return _autoBuyPrice; }
            set
            {
                _autoBuyPrice = value;
            }
        }

        private bool _autoSellPrice = true;
        /// <summary>
        /// Sell-side twin of autoBuyPrice, with the same rules.
        /// </summary>
        public bool autoSellPrice
        {
            get { return _autoSellPrice; }
            set
            {
                _autoSellPrice = value;
            }
        }
        private bool _isChangeVolume = false;
        /// <summary>
        /// True once a volume has been set outside Calculate. It keeps order replies and direction
        /// switches from replacing volumes with defaults, and each SelectedContractCode assignment
        /// clears it.
        /// </summary>
        public bool isChangeVolume
        {
            get { return _isChangeVolume; }
            set
            {
                _isChangeVolume = value;
            }
        }

        /// <summary>
        /// True from a selection until its first quote is handled; that quote re-prices the auto
        /// sides and runs Calculate.
        /// </summary>
        public bool isFirst = true;

        /// <summary>
        /// On only while Calculate or the PosiPriorit branch of DirSetPriceAndVoulme writes
        /// volumes, so those writes are not taken as user input.
        /// </summary>
        public bool autoVolume = false;

        /// <summary>
        /// 绑定到界面的Code
        /// </summary>
        private string codeText;
        /// <summary>
        /// 绑定到界面的Code
        /// </summary>
        public string CodeText
        {
            get { return codeText; }
            set { SetProperty(ref this.codeText, value, "CodeText"); }
        }

        private double? _price = 0;
        public double? Price
        {
            get { return _price; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty(ref this._price, value, "Price");
            }
        }


        /// <summary>
        /// Default step of 0.01 until the ChangePriceSmall parameter is applied.
        /// </summary>
        private double priceStepValue = 0.01;
        public double PriceStepValue
        {
            get { return priceStepValue; }
            set { SetProperty(ref this.priceStepValue, value, "PriceStepValue"); }
        }


        /// <summary>
        /// Starts at 2; a selection sets it from Precision, and each quote sets it from the feed's
        /// Decimal.
        /// </summary>
        private int priceDecimal = 2;
        /// <summary>
        /// 价格小数点的位数
        /// </summary>
        public int PriceDecimal
        {
            get { return priceDecimal; }
            set
            {
                SetProperty(ref this.priceDecimal, value, "PriceDecimal");
            }
        }

        /// <summary>
        /// Default step of 100; Calculate replaces it with the source's DefQtyUnit when that is
        /// positive.
        /// </summary>
        private double volumeStepValue = 100;
        /// <summary>
        /// 数量步长
        /// </summary>
        public double VolumeStepValue
        {
            get { return volumeStepValue; }
            set { SetProperty(ref this.volumeStepValue, value, "VolumeStepValue"); }
        }

        private int volumeDecimal;
        /// <summary>
        /// 数量保留到小数点后的位数
        /// </summary>
        public int VolumeDecimal
        {
            get { return volumeDecimal; }
            set { SetProperty(ref this.volumeDecimal, value, "VolumeDecimal"); }
        }


        private int volumeMaxnum;
        public int VolumeMaxnum
        {
            get { return volumeMaxnum; }
            set { SetProperty(ref this.volumeMaxnum, value, "VolumeMaxnum"); }
        }

        /// <summary>
        /// Lower limit price taken from each quote snapshot.
        /// </summary>
        double lowerLimitPrice;
        /// <summary>
        /// 跌停价
        /// </summary>
        public double LowerLimitPrice
        {
            get
            {
                return lowerLimitPrice;
            }
            set
            {
                SetProperty(ref this.lowerLimitPrice, value, "LowerLimitPrice");
            }
        }

        string volumeUnit;
        public string VolumeUnit
        {
            get { return volumeUnit; }
            set { SetProperty(ref this.volumeUnit, value, "VolumeUnit"); }
        }

        /// <summary>
        /// Invoked after the parameter dialog is confirmed, before the panel-wide
        /// ReSetParamForPanelArgs event.
        /// </summary>
        public Action OnReSetParam;

        private ICommand setParamCommand;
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

        private void DoSetParam()
        {
            // Opens the parameter dialog on a fresh view model; only a true result notifies
            // OnReSetParam and publishes ReSetParamForPanelArgs. ParamInfo is not replaced here;
            // it changes when a parameter set arrives in DoT0BasicParamDlgViewModelChanged.
            T0BasicParamDlgViewModel dlgModel = new T0BasicParamDlgViewModel();
            bool? result = ShowDialog<T0BasicParamDlgView>(dlgModel);
            if (result.GetValueOrDefault())
            {
                if (OnReSetParam != null)
                    OnReSetParam();
                EventAggregator.GetEvent<PubSubEvent<ReSetParamForPanelArgs>>().Publish(new ReSetParamForPanelArgs());
            }
        }

        private bool? OrderConfirm(ReqFunctdsecuL_4_11DTO order, int dir)
        {
            // Returns true without a dialog when BeforConfirm is off and DoOK found no warnings.
            // Otherwise it shows code, name, direction (1 reads 买入, any other value 卖出), price,
            // quantity and amount, for example 10.5 × 1000 = 10500. It logs a summary when
            // confirmed and returns the dialog result.
            if (!ParamInfo.BeforConfirm && ErrorMsg.Equals(""))
            {
                return true;
            }

            string ErrMsg = "";
            if (dir == 1)
            {
                ErrMsg = "买入";
            }
            else
            {
                ErrMsg = "卖出";
            }

            string comfirmsmsg = string.Format("{0}\n证券代码：{1}\n买卖方向：{2}\n订单价格：{3}\n订单数量：{4}",
                           Source.ToString(),
                            order.stock_code,
                            ErrMsg,
                            order.order_price,
                            order.order_qty);


            T0AffirmDlgViewModel dlgModel = new T0AffirmDlgViewModel();
            dlgModel.stock_code = order.stock_code;
            dlgModel.stock_name = SelectedContractCode.StockName;
            dlgModel.order_dir_name = ErrMsg;
            dlgModel.order_dir = order.order_dir;
            dlgModel.order_price = order.order_price;
            dlgModel.order_qty = order.order_qty;
            dlgModel.order_amount = order.order_price * order.order_qty;
            dlgModel.group_name = Source.ToString();

            bool? result = ShowDialog<T0AffirmDlgView>(ErrMsg + "确认框", dlgModel, "AlertWindowStyle2");
            if (result == true)
            {
                Logger.Info(comfirmsmsg);
            }
            return (result);
        }
        private bool? OrderConfirm(ReqFunctdsecuL_4_130DTO order, int dir)
        {
            // Margin version: direction 5 reads 融资买入 and any other value 卖券还款; otherwise the same
            // dialog, logging and result.
            if (!ParamInfo.BeforConfirm && ErrorMsg.Equals(""))
            {
                return true;
            }

            string ErrMsg = "";
            if (dir == 5)
            {
                ErrMsg = "融资买入";
            }
            else
            {
                ErrMsg = "卖券还款";
            }

            string comfirmsmsg = string.Format("{0}\n证券代码：{1}\n买卖方向：{2}\n订单价格：{3}\n订单数量：{4}",
                           Source.ToString(),
                            order.stock_code,
                            ErrMsg,
                            order.order_price,
                            order.order_qty);


            T0AffirmDlgViewModel dlgModel = new T0AffirmDlgViewModel();
            dlgModel.stock_code = order.stock_code;
            dlgModel.stock_name = SelectedContractCode.StockName;
            dlgModel.order_dir_name = ErrMsg;
            dlgModel.order_dir = order.order_dir;
            dlgModel.order_price = order.order_price;
            dlgModel.order_qty = order.order_qty;
            dlgModel.order_amount = order.order_price * order.order_qty;
            dlgModel.group_name = Source.ToString();

            bool? result = ShowDialog<T0AffirmDlgView>(ErrMsg + "确认框", dlgModel, "AlertWindowStyle2");
            if (result == true)
            {
                Logger.Info(comfirmsmsg);
            }
            return (result);
        }

        public override void UnInit()
        {
            // Teardown order: the data-center handlers added in Init are removed, the
            // configuration is saved and the quote subscription dropped. Dispose then removes the
            // event-aggregator subscriptions before the base class uninitialises.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0SourceInfoRecevied -= InStockTradingDataCenter_OnT0SourceInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnT0SourceInfoUpdate -= InStockTradingDataCenter_OnT0SourceInfoUpdate;
            AccountDataCenterManager.Instance.InStockAccountDataCenter.OnAccountUpdated -= InAccountDataCenter_OnAccountUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= InStockTradingDataCenter_OnStockPositionUpdate;
            T0QueryOporTsholdSetDataCenter.Instance.OnT0OperateExchangeCapitalChangedAction -= Instance_OnT0OperateExchangeCapitalChangedAction;
            RzrqAvailableMarginHelper.AvailableMarginHelper.AvailableMarginUpdate -= AvailableMarginHelper_AvailableMarginUpdate;
            SaveSetConfig();
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            Dispose();
            base.UnInit();
        }

        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path does work, so the finalizer's call with false does nothing.
            // It also removes SetWindowForSub, which is subscribed only by SubT0Source.
            if (disposing)
            {
                QuotationDataCenter.Instance.RemoveSubQuotation(this);
                EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
                EventAggregator.GetEvent<PubSubEvent<T0SourceSelectEventArg>>().Unsubscribe(SetWindowForSub);
                EventAggregator.GetEvent<PubSubEvent<T0BasicParamDlgViewModel>>().Unsubscribe(DoT0BasicParamDlgViewModelChanged);
                EventAggregator.GetEvent<PubSubEvent<T0SourceInfosChangeEventArg>>().Unsubscribe(SubT0SourceInfosChange);
                T0QueryOporTsholdSetDataCenter.Instance.OnFinancingBuySetAction -= Instance_OnFinancingBuySetAction;
            }
        }

        public void SubT0Source()
        {
            // Source-selection events reach this view model only after this call; Init does not
            // subscribe to them.
            EventAggregator.GetEvent<PubSubEvent<T0SourceSelectEventArg>>().Subscribe(SetWindowForSub);
        }


        /// <summary>
        /// 计算可买可卖的数量
        /// </summary>
        public void CalcBuyAvailQty()
        {
            // Recomputes BuyAvailable and SellAvailable for the current source and security.
            // Nothing changes when either is missing or when no account matches the source's
            // product, trade group and asset account.
            if (Source == null || SelectedContractCode == null)
            {
                return;
            }
            lock (CalcAviLock)
            {
                AccountModel CalcAccount = WELVAVEX.Client.DataCenter.AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts()
                    .FirstOrDefault(p => p.Product_No == Source.pd_no && p.Exch_group_No == Source.exch_group_no
                    && p.AssetAccoNo == Source.asset_acco_no);
                if (CalcAccount == null)
                {
                    return;
                }
                FunctdsecuL_6_33Model t0main = T0QueryOporTsholdSetDataCenter.Instance.GetT0OperateExchangeCapitalByNo(Source.pd_no, Source.exch_group_no, Source.asset_acco_no);

                T0SourceSumModel t0value = T0SourceSumDataCenter.Instance.InfoData;
                StockPositionInfoModel positionModel = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfoLocked().FirstOrDefault(p =>
                    p.StockCodeNo == SelectedContractCode.StockCodeNo && p.Exch_group_No == Source.exch_group_no && p.AssetAccoNo == Source.asset_acco_no &&
                    p.Product_No == Source.pd_no);
                // Sell available is the source's sell_avail_qty, capped by the position's
                // Order_available_qty when a position exists: 1000 against 600 gives 600.
                double tempSellAvailable = Source.sell_avail_qty;
                if (positionModel != null && tempSellAvailable > positionModel.Order_available_qty)
                {
                    tempSellAvailable = positionModel.Order_available_qty;
                }
                double tempPrice = (double)BuyPrice;
                // Without summary data the cap below is long.MaxValue, so it never limits.
                double T0_Amt = t0value == null ? double.MaxValue : t0value.avail_amt;
                // T0_Amt feeds only the log lines below. Each price-based cap is funds ÷ price ÷
                // MinUnit, converted by CalculateHelper.ConvertToInt64 and multiplied back by
                // MinUnit. It is 0 while the buy price is 0.
                var T0_Holding_qty = t0value == null ? long.MaxValue : (tempPrice == 0 ? 0 : CalculateHelper.ConvertToInt64(t0value.avail_amt / tempPrice / SelectedContractCode.MinUnit) * SelectedContractCode.MinUnit);

                double tempBuyAvailable = 0;
                // Financing buys size from the margin helper's OrderAvailable for this account,
                // divided by FinaMarginLevel (treated as 1 when 0): 50000 at level 0.5 and price
                // 10 with MinUnit 100 gives 10000. Without margin data the result is 0; cash buys
                // use the account's Available instead.
                if (Source.DefFinaBuy || FinancingBuyDir)
                {
                    var MarginChangeInfo = RzrqAvailableMarginHelper.AvailableMarginHelper.GetUpdateList().FirstOrDefault(o => o.AssetAccoNo == CalcAccount.AssetAccoNo && o.Exch_group_No == CalcAccount.Exch_group_No && o.Product_No == CalcAccount.Product_No);
                    tempBuyAvailable = tempPrice == 0 ? 0 : CalculateHelper.ConvertToInt64((MarginChangeInfo == null ? 0 : MarginChangeInfo.OrderAvailable) / (Source.FinaMarginLevel == 0 ? 1 : Source.FinaMarginLevel) / tempPrice / SelectedContractCode.MinUnit) * SelectedContractCode.MinUnit;
                }
                else
                {
                    tempBuyAvailable = tempPrice == 0 ? 0 : CalculateHelper.ConvertToInt64(CalcAccount.Available / tempPrice / SelectedContractCode.MinUnit) * SelectedContractCode.MinUnit;
                }
                // Operator capital from T0QueryOporTsholdSetDataCenter caps the buy; when none is
                // configured there is no cap.
                var operatoramount = t0main == null ? long.MaxValue : (tempPrice == 0 ? 0 : CalculateHelper.ConvertToInt64(t0main.avail_amt / tempPrice / SelectedContractCode.MinUnit) * SelectedContractCode.MinUnit);
                // The buy available is the smallest of the funds-based quantity, the source's
                // buy_avail_qty, the operator cap and the summary cap: 8000, 5000, 6000 and 9000
                // give 5000.
                if (tempBuyAvailable > Source.buy_avail_qty)
                {
                    tempBuyAvailable = Source.buy_avail_qty;
                }
                if (tempBuyAvailable > operatoramount)
                {
                    tempBuyAvailable = operatoramount;
                }
                if (tempBuyAvailable > T0_Holding_qty)
                {
                    tempBuyAvailable = T0_Holding_qty;
                }

                // With buy_check_sell_vaild on (default false), buys are also capped at
                // Order_available_qty − (strike_releas_qty − strike_capt_qty) + trade_capt_qty:
                // 1000 − (300 − 100) + 50 = 850.
                if (ConfigCenter.Instance.GetConfigBool(ConfigType.CS_T0_ORDER, "buy_check_sell_vaild", false))
                {
                    if (positionModel != null && ((tempBuyAvailable) > (positionModel.Order_available_qty - (Source.strike_releas_qty - Source.strike_capt_qty) + Source.trade_capt_qty)))
                    {
                        tempBuyAvailable = positionModel.Order_available_qty - (Source.strike_releas_qty - Source.strike_capt_qty) + Source.trade_capt_qty;
                    }
                }
                // Assigned only on a real change, so bindings are not notified needlessly.
                if (BuyAvailable != tempBuyAvailable)
                {
                    BuyAvailable = tempBuyAvailable;
                }
                if (SellAvailable != tempSellAvailable)
                {
                    SellAvailable = tempSellAvailable;
                }
                // Diagnostics only: a warning when no position matches, and a debug line when
                // either side is 0 or the two differ by more than 1000.
                if (positionModel == null && SelectedContractCode != null)
                {
                    Logger.Warn("获取T0持仓失败，代码：" + SelectedContractCode.StockCode
                        + "账户：" + CalcAccount.ToAccouString()
                        + "可用:" + CalcAccount.Available
                        + "价格：" + BuyPrice
                        + "set_amt:" + (t0main == null ? 0 : t0main.avail_amt)
                        + "T0_Amt:" + T0_Amt
                        + "卖出可用:" + Source.sell_avail_qty);
                }
                if (SelectedContractCode == null)
                {
                    Logger.Warn("获取T0代码失败！账户：" + CalcAccount.ToAccouString()
                        + "可用:" + CalcAccount.Available
                        + "价格：" + BuyPrice
                        + "set_amt:" + (t0main == null ? 0 : t0main.avail_amt)
                        + "T0_Amt:" + T0_Amt
                        + "卖出可用:" + Source.sell_avail_qty);
                }
                if ((tempBuyAvailable < 1e-06 || tempSellAvailable < 1e-06 || Math.Abs(tempSellAvailable - tempBuyAvailable) > 1000)
                   && SelectedContractCode != null && positionModel != null)
                {
                    Logger.Debug("代码：" + SelectedContractCode.StockCode
                        + "账户：" + CalcAccount.ToAccouString()
                        + "可用:" + CalcAccount.Available
                        + "价格：" + BuyPrice
                        + "set_amt:" + (t0main == null ? 0 : t0main.avail_amt)
                        + "T0_Amt:" + T0_Amt
                        + "卖出可用:" + Source.sell_avail_qty
                        + "持仓可用:" + positionModel.Order_available_qty);
                }
            }
        }




        ~T0BasicDlgViewModel()
        {
            // Calls Dispose(false), which has no work to do in this class.
            Dispose(false);
        }

        private void AvailableMarginHelper_AvailableMarginUpdate(List<RzrqAvailableMarginChange> obj)
        {
            // Recalculates once when any margin change belongs to the current source's account;
            // without a source or a security the update is ignored.
            if (Source == null || SelectedContractCode == null) return;
            foreach (var item in obj)
            {
                if (item.Product_No == Source.pd_no && item.Exch_group_No == Source.exch_group_no
                    && item.AssetAccoNo == Source.asset_acco_no)
                {
                    CalcBuyAvailQty();
                    return;
                }
            }
        }

        void InStockTradingDataCenter_OnStockPositionUpdate(StockPositionInfoModel obj)
        {
            // Only position updates for the source's security and account trigger a recalculation.
            if (Source == null) return;
            if (obj.StockCodeNo == Source.stock_code_no && obj.Product_No == Source.pd_no && obj.Exch_group_No == Source.exch_group_no
                && obj.AssetAccoNo == Source.asset_acco_no)
            {
                CalcBuyAvailQty();
            }
        }

        void Instance_OnT0OperateExchangeCapitalChangedAction(bool obj)
        {
            // Operator capital changes can affect any source, so the recalculation is
            // unconditional; the argument is ignored.
            CalcBuyAvailQty();
        }

        void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {

            // Recalculates when the updated account matches the source's trade group, product and
            // asset account.
            if (Source == null) return;
            if (Source.exch_group_no == obj.Exch_group_No && Source.pd_no == obj.Product_No && Source.asset_acco_no == obj.AssetAccoNo)
                CalcBuyAvailQty();
        }

        void InStockTradingDataCenter_OnT0SourceInfoUpdate(T0SourceModel obj)
        {
            UpDateT0SourceInfo(obj);
        }
        void InStockTradingDataCenter_OnT0SourceInfoRecevied(List<T0SourceModel> list)
        {
            // Each received source goes through the same row_id match as a single update.
            foreach (var item in list)
                UpDateT0SourceInfo(item);
        }

        void UpDateT0SourceInfo(T0SourceModel obj)
        {
            // Updates are matched to the current source by row_id and copied into the existing
            // instance, so bindings keep the same object. A change in buy or sell availability or
            // in t0_buy_type re-derives the financing flags (disabling also clears the direction)
            // and recalculates. Open interest is copied on every matching update, without a
            // recalculation.
            if (Source != null && obj != null && Source.row_id == obj.row_id)
            {
                if (Source.buy_avail_qty != obj.buy_avail_qty ||
                    Source.sell_avail_qty != obj.sell_avail_qty ||
                    Source.t0_buy_type != obj.t0_buy_type)
                {
                    Source.UpdateInfo(obj);
                    var acc = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccount(Source.asset_acco_no);
                    if (acc != null && acc.AssetAccoType == 5
                        && Source.t0_buy_type == 1)
                    {
                        FinancingBuyEnable = true;
                        FinancingBuyDir = true;
                    }
                    else
                    {
                        FinancingBuyEnable = false;
                    }
                    CalcBuyAvailQty();
                }
                Source.openinterest_qty = obj.openinterest_qty;
            }
        }
        #endregion
    }
}
