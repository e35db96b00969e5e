/*
 * Backs a confirmation dialog for conditional orders. A caller fills it through
 * LoaderPreOrderInfos or LoaderSPSLInfos, and the user adjusts trigger, validity,
 * stop-profit/stop-loss and trace settings. DoOK then turns every row of PreOrderInfosList into a
 * ReqFunctdfutuL_4_47DTO and collects them in PreOrderList. The five validity flags and
 * CommandEndDate drive each other: turning a flag on moves the end date, and the end-date setter
 * clears the flags that no longer match, so together they act as one choice.
 * PreOrderInfoParamMarkBuildBuy encodes the shared dialog state into the parameter string attached
 * to each request, and the validity choice is read from and written back to the template st.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace TradeBase
{
    /// <summary>
    /// The constructor runs first, then one loader call fills the dialog; the caller reads
    /// PreOrderList after the dialog closes with true.
    /// </summary>
    public class DlgPreOrderConfirmViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Rows to confirm; each loader replaces the whole collection with a copy of the caller's
        /// list, and DoOK writes its progress message into every row.
        /// </summary>
        private ObservableCollection<PreOrderInfo> _preOrderInfosList = new ObservableCollection<PreOrderInfo>();
        /// <summary>
        /// 确认下单数据集合
        /// </summary>
        public ObservableCollection<PreOrderInfo> PreOrderInfosList
        {
            get { return _preOrderInfosList; }
            set
            {
                SetProperty(ref _preOrderInfosList, value, "PreOrderInfosList");
            }
        }


        private DateTime _commandEndDate;
        /// <summary>
        /// Setting the end date clears every validity flag except the one whose preset date (today,
        /// +5 days, +15 days, +30 days, +80 years) equals the new date; a date matching no preset
        /// clears all five. The matching flag is left as it is, not set true, and only the date
        /// part is compared, so the hour never affects the match.
        /// </summary>
        public DateTime CommandEndDate
        {
            get
            {
                return _commandEndDate;
            }
            set
            {
                SetProperty(ref _commandEndDate, value, "CommandEndDate");
                    if (CommandEndDate.Date == DateTime.Today)
                    {
                        IsSelectFive = false;
                        IsSelectFifteen = false;
                        IsSelectThirty = false;
                        IsSelectLongTime = false;
                    }
                    else if (CommandEndDate.Date == DateTime.Today.AddDays(5))
                    {
                        IsSelectToday = false;
                        IsSelectFifteen = false;
                        IsSelectThirty = false;
                        IsSelectLongTime = false;
                    }
                    else if (CommandEndDate.Date == DateTime.Today.AddDays(15))
                    {
                        IsSelectToday = false;
                        IsSelectFive = false;
                        IsSelectThirty = false;
                        IsSelectLongTime = false;
                    }
                    else if (CommandEndDate.Date == DateTime.Today.AddDays(30))
                    {
                        IsSelectToday = false;
                        IsSelectFive = false;
                        IsSelectFifteen = false;
                        IsSelectLongTime = false;
                    }
                    else if (CommandEndDate.Date == DateTime.Today.AddYears(80))
                    {
                        IsSelectToday = false;
                        IsSelectFive = false;
                        IsSelectFifteen = false;
                        IsSelectThirty = false;
                    }
                    else
                    {
                        IsSelectToday = false;
                        IsSelectFive = false;
                        IsSelectFifteen = false;
                        IsSelectThirty = false;
                        IsSelectLongTime = false;
                    }
            }
        }

        /// <summary>
        /// Scratch values written by the validity-flag setters; hour carries the previous end
        /// date's hour into the new end date.
        /// </summary>
        public int hour { get; set; }

        public DateTime selectTime { get; set; }
        /// <summary>
        /// Starts true, so before any loader runs the validity choice is today.
        /// </summary>
        private bool _isSelectToday = true;
        public bool IsSelectToday
        {
            get
            {
                return _isSelectToday;
            }
            set
            {
                SetProperty(ref _isSelectToday, value, "IsSelectToday");
                // Only turning a flag on moves the date; the false assignments made by the
                // end-date setter stop there without further effect. Example: end date today at
                // 15:00, flag set, new end date today at 15:00 with minutes and seconds zeroed,
                // after which the end-date setter clears the other four flags.
                if (value)
                {
                    selectTime = DateTime.Today;
                    hour = CommandEndDate.Hour;
                    CommandEndDate = new DateTime(selectTime.Year, selectTime.Month, selectTime.Day, hour, 0, 0);
                }
            }
        }

        private bool _isSelectFive;
        public bool IsSelectFive
        {
            get
            {
                return _isSelectFive;
            }
            set
            {
                SetProperty(ref _isSelectFive, value, "IsSelectFive");
                if (value)
                {
                    // Five days from today at the current end-date hour; the end-date setter then
                    // clears the Today, Fifteen, Thirty and LongTime flags.
                    selectTime = DateTime.Today.AddDays(5);
                    hour = CommandEndDate.Hour;
                    CommandEndDate = new DateTime(selectTime.Year, selectTime.Month, selectTime.Day, hour, 0, 0);
                }
            }
        }
        private bool _isSelectFifteen;
        public bool IsSelectFifteen
        {
            get
            {
                return _isSelectFifteen;
            }
            set
            {
                SetProperty(ref _isSelectFifteen, value, "IsSelectFifteen");
                if (value)
                {
                    selectTime = DateTime.Today.AddDays(15);
                    hour = CommandEndDate.Hour;
                    CommandEndDate = new DateTime(selectTime.Year, selectTime.Month, selectTime.Day, hour, 0, 0);
                }
            }
        }
        private bool _isSelectThirty;
        public bool IsSelectThirty
        {
            get
            {
                return _isSelectThirty;
            }
            set
            {
                SetProperty(ref _isSelectThirty, value, "IsSelectThirty");
                if (value)
                {
                    selectTime = DateTime.Today.AddDays(30);
                    hour = CommandEndDate.Hour;
                    CommandEndDate = new DateTime(selectTime.Year, selectTime.Month, selectTime.Day, hour, 0, 0);
                }
            }
        }
        private bool _isSelectLongTime;
        public bool IsSelectLongTime
        {
            get
            {
                return _isSelectLongTime;
            }
            set
            {
                SetProperty(ref _isSelectLongTime, value, "IsSelectLongTime");
                if (value)
                {
                    // The longest preset, eighty years from today, matched by the AddYears(80)
                    // branch of the end-date setter.
                    selectTime = DateTime.Today.AddYears(80);
                    hour = CommandEndDate.Hour;
                    CommandEndDate = new DateTime(selectTime.Year, selectTime.Month, selectTime.Day, hour, 0, 0);
                }
            }
        }

        /// <summary>
        /// Visibility.Visible is the enum's default value, so this section starts visible until
        /// LoaderSPSLInfos collapses it; while collapsed, DoOK skips the trigger checks and
        /// PreOrderInfoParamMarkBuildBuy emits no trigger segments.
        /// </summary>
        private Visibility _preOrderVisible;
        public Visibility PreOrderVisible
        {
            get { return _preOrderVisible; }
            set
            {
                SetProperty(ref _preOrderVisible, value, "PreOrderVisible");
            }
        }

        /// <summary>
        /// Also starts visible; LoaderPreOrderInfos collapses it when a row has contrc_dir 2 or 3,
        /// and then no stop-profit/stop-loss segment is emitted even if IsStopProfitStopLoss is
        /// set.
        /// </summary>
        private Visibility _SPSLVisible;
        public Visibility SPSLVisible
        {
            get { return _SPSLVisible; }
            set
            {
                SetProperty(ref _SPSLVisible, value, "SPSLVisible");
            }
        }

        /// <summary>
        /// Price and time triggers both start on; with the trigger section visible, DoOK refuses to
        /// proceed when both are off.
        /// </summary>
        private bool _isPriceTrig = true;
        public bool IsPriceTrig
        {
            get
            {
                return _isPriceTrig;
            }
            set
            {
                SetProperty(ref _isPriceTrig, value, "IsPriceTrig");
            }
        }

        /// <summary>
        /// The chosen item's ParamValue (1 to 4, set in the constructor) becomes trig_type in the
        /// price-trigger segment.
        /// </summary>
        private ObservableCollection<PreParamModel> _priceCompareTypes = new ObservableCollection<PreParamModel>();
        public ObservableCollection<PreParamModel> PriceCompareTypes
        {
            get
            {
                return _priceCompareTypes;
            }
            set
            {
                SetProperty(ref _priceCompareTypes, value, "PriceCompareTypes");
            }
        }
        private PreParamModel _selectPriceCompareType;
        public PreParamModel SelectPriceCompareType
        {
            get
            {
                return _selectPriceCompareType;
            }
            set
            {
                SetProperty(ref _selectPriceCompareType, value, "SelectPriceCompareType");
            }

        }

        /// <summary>
        /// Holds the price passed to the loaders; it is sent as trig_price and is the base from
        /// which price-mode stop prices are derived.
        /// </summary>
        private double _floatPercent;
        public double FloatPercent
        {
            get
            {
                return _floatPercent;
            }
            set
            {
                SetProperty(ref _floatPercent, value, "FloatPercent");
            }
        }

        /// <summary>
        /// These defaults apply only until a loader replaces them with the first row's contract
        /// step price and precision; price-mode stop prices use them as their step and decimal
        /// count.
        /// </summary>
        private double _priceStepValue = 0.01;
        public double PriceStepValue
        {
            get { return _priceStepValue; }
            set { SetProperty(ref _priceStepValue, value, "PriceStepValue"); }
        }

        private int _priceDecimal = 3;
        public int PriceDecimal
        {
            get { return _priceDecimal; }
            set { SetProperty(ref _priceDecimal, value, "PriceDecimal"); }
        }

        private bool _isTimeTrig = true;
        public bool IsTimeTrig
        {
            get
            {
                return _isTimeTrig;
            }
            set
            {
                SetProperty(ref _isTimeTrig, value, "IsTimeTrig");
            }
        }

        /// <summary>
        /// Filled by TimeSpanListInit and copied once into TimeSpanList by the constructor; nothing
        /// reads it afterwards.
        /// </summary>
        private List<TimeSpan> _timeSpan = new List<TimeSpan>();
        /// <summary>
        /// Time-trigger moment; InitDateTime sets it to the current minute, and DoOK rejects a
        /// value earlier than the current minute when the time trigger is on.
        /// </summary>
        private DateTime selectedReachTime;
        public DateTime SelectedReachTime
        {
            get
            {
                return selectedReachTime;
            }
            set
            {
                SetProperty(ref selectedReachTime, value, "SelectedReachTime");
            }
        }


        public ObservableCollection<string> Minutes { get; set; }
        private ObservableCollection<TimeSpan> timeSpanList = new ObservableCollection<TimeSpan>();
        public ObservableCollection<TimeSpan> TimeSpanList
        {
            get
            {
                return timeSpanList;
            }
            set
            {
                SetProperty(ref timeSpanList, value, "TimeSpanList");
            }
        }


        /// <summary>
        /// Only takes effect while SPSLVisible is Visible; LoaderSPSLInfos forces it on.
        /// </summary>
        private bool _isStopProfitStopLoss;
        public bool IsStopProfitStopLoss
        {
            get
            {
                return _isStopProfitStopLoss;
            }
            set
            {
                SetProperty(ref _isStopProfitStopLoss, value, "IsStopProfitStopLoss");
            }

        }

        /// <summary>
        /// LoaderSPSLInfos sets this false while forcing IsStopProfitStopLoss on; nothing else in
        /// this class changes it.
        /// </summary>
        private bool _isStopProfitStopLossEnable = true;
        public bool IsStopProfitStopLossEnable
        {
            get
            {
                return _isStopProfitStopLossEnable;
            }
            set
            {
                SetProperty(ref _isStopProfitStopLossEnable, value, "IsStopProfitStopLossEnable");
            }
        }

        /// <summary>
        /// Mode list where ParamValue 1 counts in ticks and 2 in prices; the chosen value is sent
        /// as stop_profit_stop_loss_type.
        /// </summary>
        private ObservableCollection<PreParamModel> _stopProfitStopLossTypes = new ObservableCollection<PreParamModel>();
        public ObservableCollection<PreParamModel> StopProfitStopLossTypes
        {
            get
            {
                return _stopProfitStopLossTypes;
            }
            set
            {
                SetProperty(ref _stopProfitStopLossTypes, value, "StopProfitStopLossTypes");
            }
        }

        private PreParamModel _selectStopProfitStopLossType;
        public PreParamModel SelectStopProfitStopLossType
        {
            get
            {
                return _selectStopProfitStopLossType;
            }
            set
            {
                SetProperty(ref _selectStopProfitStopLossType, value, "SelectStopProfitStopLossType");
                // A null selection leaves step, decimals, prices and labels as they were;
                // otherwise the prices are recomputed only here, from the values current at
                // selection time.
                if (SelectStopProfitStopLossType != null)
                {
                    if (SelectStopProfitStopLossType.ParamValue == 1)
                    {
                        //止盈止损方式为 “跳点止盈止损”时， “止盈价格”、“止损价格”以“跳”为设值单位、止整数、从1开始递增；
                        ProfitLossPriceStepValue = 1;
                        // Tick mode uses whole-number steps and resets both distances to 10 ticks,
                        // whatever was entered before.
                        ProfitLossPriceDecimal = 0;
                        StopProfitPrice = StopLossPrice = 10;
                        StopProfitPriceStr = "止盈跳点";
                        StopLossPriceStr = "止损跳点";
                    }
                    else if (SelectStopProfitStopLossType.ParamValue == 2)
                    {
                        //止盈止损方式为“指定价格止盈止损”时， “止盈价格”、“止损价格”以价格笔为设值单位；               
                        ProfitLossPriceStepValue = PriceStepValue;
                        ProfitLossPriceDecimal = PriceDecimal;
                        // Price mode example with FloatPercent 3500, PriceStepValue 1 and
                        // _calcValue 1: stop profit 3500 + 10*1*1 = 3510 and stop loss 3490; with
                        // _calcValue -1 they become 3490 and 3510.
                        StopProfitPrice = FloatPercent + 10 * PriceStepValue * _calcValue;
                        StopLossPrice = FloatPercent - 10 * PriceStepValue * _calcValue;
                        StopProfitPriceStr = "止盈价格";
                        StopLossPriceStr = "止损价格";
                    }
                }
            }
        }

        /// <summary>
        /// Label text starts in the tick-mode wording, matching the default mode chosen in the
        /// constructor.
        /// </summary>
        private string _stopProfitPriceStr = "止盈跳点";
        public string StopProfitPriceStr
        {
            get
            {
                return _stopProfitPriceStr;
            }
            set
            {
                SetProperty(ref _stopProfitPriceStr, value, "StopProfitPriceStr");
            }
        }

        /// <summary>
        /// Starts at step 1 with zero decimals, the tick-mode settings.
        /// </summary>
        private double _profitLossPriceStepValue = 1;
        public double ProfitLossPriceStepValue
        {
            get { return _profitLossPriceStepValue; }
            set { SetProperty(ref _profitLossPriceStepValue, value, "ProfitLossPriceStepValue"); }
        }

        private int _profitLossPriceDecimal;
        public int ProfitLossPriceDecimal
        {
            get { return _profitLossPriceDecimal; }
            set { SetProperty(ref _profitLossPriceDecimal, value, "ProfitLossPriceDecimal"); }
        }

        private double _stopProfitPrice = 10;
        public double StopProfitPrice
        {
            get
            {
                return _stopProfitPrice;
            }
            set
            {
                SetProperty(ref _stopProfitPrice, value, "StopProfitPrice");
            }
        }

        /// <summary>
        /// Shares its item list with the trace price type, assigned in the constructor; only its
        /// ParamValue is sent, as stop_profit_price_type.
        /// </summary>
        private PreParamModel _selectStopProfitPriceType;
        public PreParamModel SelectStopProfitPriceType
        {
            get
            {
                return _selectStopProfitPriceType;
            }
            set
            {
                SetProperty(ref _selectStopProfitPriceType, value, "SelectStopProfitPriceType");
            }
        }

        /// <summary>
        /// Sent with three decimals as stop_profit_float_price; nothing in this class derives it.
        /// </summary>
        private double _stopProfitFloatPrice;
        public double StopProfitFloatPrice
        {
            get
            {
                return _stopProfitFloatPrice;
            }
            set
            {
                SetProperty(ref _stopProfitFloatPrice, value, "StopProfitFloatPrice");
            }
        }

        private string _stopLossPriceStr = "止损跳点";
        public string StopLossPriceStr
        {
            get
            {
                return _stopLossPriceStr;
            }
            set
            {
                SetProperty(ref _stopLossPriceStr, value, "StopLossPriceStr");
            }
        }

        private double _stopLossPrice = 10;
        public double StopLossPrice
        {
            get
            {
                return _stopLossPrice;
            }
            set
            {
                SetProperty(ref _stopLossPrice, value, "StopLossPrice");
            }
        }

        /// <summary>
        /// Uses the same trace price items; its ParamValue is sent as stop_loss_price_type.
        /// </summary>
        private PreParamModel _selectStopLossPriceType;
        public PreParamModel SelectStopLossPriceType
        {
            get
            {
                return _selectStopLossPriceType;
            }
            set
            {
                SetProperty(ref _selectStopLossPriceType, value, "SelectStopLossPriceType");
            }
        }

        private double _stopLossFloatPrice;
        public double StopLossFloatPrice
        {
            get
            {
                return _stopLossFloatPrice;
            }
            set
            {
                SetProperty(ref _stopLossFloatPrice, value, "StopLossFloatPrice");
            }
        }


        /// <summary>
        /// Keeps TransDealIsEnabled equal to the value just set; IsTransDeal alone decides whether
        /// the trace segment is emitted.
        /// </summary>
        private bool _isTransDeal;
        public bool IsTransDeal
        {
            get { return _isTransDeal; }
            set
            {
                SetProperty(ref _isTransDeal, value, "IsTransDeal");
                if (value)
                {
                    TransDealIsEnabled = true;
                }
                else
                {
                    TransDealIsEnabled = false;
                }
            }
        }

        private bool _transDealIsEnabled;
        public bool TransDealIsEnabled
        {
            get
            {
                return _transDealIsEnabled;
            }
            set
            {
                SetProperty(ref _transDealIsEnabled, value, "TransDealIsEnabled");
            }
        }

        /// <summary>
        /// Trace defaults are 5 seconds and one trace; both are sent as plain integers in the
        /// param_type:3 segment.
        /// </summary>
        private int _seconds = 5;
        public int Seconds
        {
            get { return _seconds; }
            set
            {
                SetProperty(ref _seconds, value, "Seconds");
            }
        }

        /// <summary>
        /// No initializer, so this stays null until the constructor assigns the three trace price
        /// choices.
        /// </summary>
        private ObservableCollection<PreParamModel> _tracePriceTypeInfos;
        public ObservableCollection<PreParamModel> TracePriceTypeInfos
        {
            get
            {
                return _tracePriceTypeInfos;
            }
            set
            {
                SetProperty(ref _tracePriceTypeInfos, value, "TracePriceTypeInfos");
            }
        }
        private PreParamModel _selectTracePriceType;
        public PreParamModel SelectTracePriceType
        {
            get
            {
                return _selectTracePriceType;
            }
            set
            {
                SetProperty(ref _selectTracePriceType, value, "SelectTracePriceType");
            }
        }

        private double _floatPrice;
        public double FloatPrice
        {
            get
            {
                return _floatPrice;
            }
            set
            {
                SetProperty(ref _floatPrice, value, "FloatPrice");
            }
        }

        private int _traceTimes = 1;
        public int TraceTimes
        {
            get
            {
                return _traceTimes;
            }
            set
            {
                SetProperty(ref _traceTimes, value, "TraceTimes");
            }
        }

        /// <summary>
        /// 下单命令
        /// </summary>
        private ICommand okCommand;
        /// <summary>
        /// Created on first access and reused afterwards, so every reader gets the same command
        /// instance.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(DoOK);
                }
                return okCommand;
            }
        }

        /// <summary>
        /// Output read after the dialog closes; DoOK replaces it with a new empty list first, so a
        /// validation failure leaves it empty rather than holding an earlier result.
        /// </summary>
        public List<ReqFunctdfutuL_4_47DTO> PreOrderList;
        /// <summary>
        /// Validates first, then builds one request per row and logs it; only after every row is
        /// built does it save the validity choice and close with true. Any early return leaves the
        /// dialog open.
        /// </summary>
        private void DoOK()
        {
            PreOrderList = new List<ReqFunctdfutuL_4_47DTO>();
            // With no rows there is nothing to confirm, so the dialog stays open and no alert is
            // shown.
            if (PreOrderInfosList == null || PreOrderInfosList.Count == 0)
                return;

            if (PreOrderVisible == Visibility.Visible)
            {
                if (IsTimeTrig == false && IsPriceTrig == false)
                {
                    Alert("至少需要勾选一个触发方式!");
                    return;
                }
            }

            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            int year = DateTime.Now.Year;
            int month = DateTime.Now.Month;
            int day = DateTime.Now.Day;
            int Hour = DateTime.Now.Hour;
            int Minute = DateTime.Now.Minute;
            // Current time truncated to the minute, so a reach time within the current minute
            // still passes; at 10:30:45, a reach time of 10:30 is accepted and 10:29 is not.
            DateTime currentTime = new DateTime(year, month, day, Hour, Minute, 0);
            if (PreOrderVisible == Visibility.Visible)
            {
                if (IsTimeTrig == true && SelectedReachTime < currentTime)
                {
                    Alert("触发时间小于当前时间!");
                    return;
                }
            }
            // All rows share the dialog's validity, trigger and stop settings; only the order
            // fields below come from the row itself.
            foreach (PreOrderInfo preOrderInfo in PreOrderInfosList)
            {
                preOrderInfo.OrderMsg = "条件单下达中。。。";

                // Each request starts from the operator's common data, and the company number is
                // taken from it rather than from the row.
                ReqFunctdfutuL_4_47DTO reqPreOrdersStockDTO = new ReqFunctdfutuL_4_47DTO(operatorInfo.CommonDTO);
                reqPreOrdersStockDTO.StrTag = preOrderInfo.SendId.ToString();

                reqPreOrdersStockDTO.comm_opor = preOrderInfo.comm_opor;
                reqPreOrdersStockDTO.co_no = operatorInfo.CommonDTO.operator_company_no;
                reqPreOrdersStockDTO.pd_no = preOrderInfo.pd_no;
                reqPreOrdersStockDTO.exch_group_no = preOrderInfo.exch_group_no;
                reqPreOrdersStockDTO.asset_acco_no = preOrderInfo.asset_acco_no;
                reqPreOrdersStockDTO.exch_no = preOrderInfo.exch_no;
                reqPreOrdersStockDTO.contrc_code = preOrderInfo.contrc_code;
                reqPreOrdersStockDTO.contrc_name = preOrderInfo.contrc_name;
                reqPreOrdersStockDTO.contrc_dir = preOrderInfo.contrc_dir;
                reqPreOrdersStockDTO.hedge_type = preOrderInfo.hedge_type;
                reqPreOrdersStockDTO.comm_id = preOrderInfo.comm_id;
                reqPreOrdersStockDTO.pre_batch_no = preOrderInfo.pre_batch_no;
                reqPreOrdersStockDTO.order_dir = preOrderInfo.OrderDirection;
                reqPreOrdersStockDTO.order_qty = (double)preOrderInfo.OrderVolume;
                // Rounded to four decimals with midpoints away from zero; 1.23456 becomes 1.2346.
                reqPreOrdersStockDTO.order_price = Math.Round(preOrderInfo.OrderPrice, 4, MidpointRounding.AwayFromZero);
                reqPreOrdersStockDTO.pre_price_type = preOrderInfo.SelectedOrderPriceType.ParamValue;
                reqPreOrdersStockDTO.price_offset = preOrderInfo.OrderPriceOffset;
                reqPreOrdersStockDTO.order_oper_way = preOrderInfo.order_oper_way;
                reqPreOrdersStockDTO.pre_order_type = 6;
                // Dates and times are sent as integers parsed from their digit strings, so leading
                // zeros vanish and 09:05:00 becomes 90500. The begin moment is now and the end
                // moment is CommandEndDate.
                reqPreOrdersStockDTO.pre_begin_date = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
                reqPreOrdersStockDTO.pre_begin_time = int.Parse(DateTime.Now.ToString("HHmmss"));
                reqPreOrdersStockDTO.pre_end_date = int.Parse(CommandEndDate.ToString("yyyyMMdd"));
                reqPreOrdersStockDTO.pre_end_time = int.Parse(CommandEndDate.ToString("HHmmss"));
                // Depends only on dialog state, so every row receives the same parameter string.
                reqPreOrdersStockDTO.pre_order_multi_param = PreOrderInfoParamMarkBuildBuy();
                AddPreOrderLog(reqPreOrdersStockDTO);
                PreOrderList.Add(reqPreOrdersStockDTO);
            }
            // Stores the validity choice into st so that LoadInitParam restores it next time.
            SaveParam();
            Close(true);
        }

        /// <summary>
        /// 条件单下达日志
        /// </summary>
        /// <param name="req"></param>
        private void AddPreOrderLog(ReqFunctdfutuL_4_47DTO req)
        {
            // Lists every public property of the request with a non-null value as ",name:value",
            // so the logged text begins with a comma; public fields are not included because only
            // properties are read.
            StringBuilder sb = new StringBuilder();
            PropertyInfo[] props = req.GetType().GetProperties();
            if (props != null && props.Length > 0)
            {
                foreach (PropertyInfo p in props)
                {
                    var v = p.GetValue(req, null);
                    if (v != null)
                    {
                        sb.Append("," + p.Name + ":" + v.ToString());
                    }
                }
            }
            LogHelper.Logger.Debug("期货条件单下达确认生成:" + sb.ToString());
        }

        /// <summary>
        /// Encodes dialog state as segments of key:value pairs joined by "&amp;", with segments
        /// joined by "$", in the order price trigger, time trigger, stop-profit/stop-loss, trace.
        /// With nothing selected the result is an empty string. Example price segment with the
        /// first compare type and price 3500:
        /// param_type:1&amp;pre_order_type:2&amp;trig_price_type:2&amp;trig_type:1&amp;trig_price:3500.000.
        /// </summary>
        private string PreOrderInfoParamMarkBuildBuy()
        {
            List<string> paramsList = new List<string>();
            // Trigger segments only exist while the trigger section is visible, so dialogs filled
            // by LoaderSPSLInfos never send them.
            if (PreOrderVisible == Visibility.Visible)
            {
                if (IsPriceTrig)
                {
                    // N3 gives three decimals with group separators, and removing commas turns
                    // 12345.6 into 12345.600 where the culture groups digits with commas.
                    paramsList.Add(string.Join("&", new string[] { "param_type:1",
                                                                   "pre_order_type:2",
                                                                   "trig_price_type:" + 2,
                                                                   "trig_type:" + SelectPriceCompareType.ParamValue,
                                                                   "trig_price:" + FloatPercent.ToString("N3").Replace(",","")}));
                }

                if (IsTimeTrig)
                {
                    paramsList.Add(string.Join("&", new string[] { "param_type:1",
                                                                   "pre_order_type:3",
                                                                   "trig_date:" + int.Parse(SelectedReachTime.ToString("yyyyMMdd")),
                                                                   "trig_time:" + int.Parse(SelectedReachTime.ToString("HHmmss")),
                                                                  }));
                }
            }

            // Requires both the visible section and the switch; the three Select* values read here
            // are all set in the constructor.
            if (SPSLVisible == Visibility.Visible && IsStopProfitStopLoss)
            {
                paramsList.Add(string.Join("&", new string[] { "param_type:2",
                                                                   "stop_profit_stop_loss_type:" + SelectStopProfitStopLossType.ParamValue,
                                                                   "stop_profit_price:" + StopProfitPrice.ToString("N3").Replace(",",""),
                                                                   "stop_profit_price_type:" + SelectStopProfitPriceType.ParamValue,
                                                                   "stop_profit_float_price:" + StopProfitFloatPrice.ToString("N3").Replace(",",""),
                                                                   "stop_loss_price:" + StopLossPrice.ToString("N3").Replace(",",""),
                                                                   "stop_loss_price_type:" + SelectStopLossPriceType.ParamValue,
                                                                   "stop_loss_float_price:" + StopLossFloatPrice.ToString("N3").Replace(",",""),
                                                                
                                                                  }));
            }

            // Unlike the other segments, the trace segment does not depend on any section's
            // visibility.
            if (IsTransDeal)
            {
                paramsList.Add(string.Join("&", new string[] { "param_type:3",
                                                                   "seconds:" + Seconds,
                                                                   "trace_price_type:" + SelectTracePriceType.ParamValue,
                                                                   "float_price:" + FloatPrice.ToString("N3").Replace(",",""),
                                                                   "trace_times:" + TraceTimes}));
            }
            // Example with the price trigger and trace on and trace defaults: the price segment,
            // then "$", then
            // param_type:3&seconds:5&trace_price_type:1&float_price:0.000&trace_times:1.
            return string.Join("$", paramsList);
        }


        #region 初始化

        /// <summary>
        /// Field initializers, including configtype and the default flags, run before this body, so
        /// the template is loaded with that config type. InitDateTime gives CommandEndDate its
        /// 15:00 default before any loader sets a validity flag, and selecting the first stop mode
        /// runs the tick-mode setup.
        /// </summary>
        public DlgPreOrderConfirmViewModel()
        {
            st = SetupTemplateHelper.LoadFromServer(configtype);
            InitDateTime();
            TimeSpanListInit();
            TimeSpanList = new ObservableCollection<TimeSpan>(_timeSpan);
            PriceCompareTypes = new ObservableCollection<PreParamModel>
            {
                new PreParamModel("大于",1),
                new PreParamModel("大于等于",2),
                new PreParamModel("小于",3),
                 new PreParamModel("小于等于",4)
            };
            // Defaults are the first compare type (ParamValue 1), tick mode, and the first trace
            // price type.
            SelectPriceCompareType = PriceCompareTypes.FirstOrDefault();

            StopProfitStopLossTypes = new ObservableCollection<PreParamModel>
            {
                new PreParamModel("跳点止盈止损",1),
                new PreParamModel("指定价格止盈止损",2)
            };
            SelectStopProfitStopLossType = StopProfitStopLossTypes.FirstOrDefault();

            TracePriceTypeInfos = new ObservableCollection<PreParamModel>
            {
                new PreParamModel("最新价",1),
                new PreParamModel("对手盘",2),
                new PreParamModel("本方盘",3),
            };
            // One item instance becomes the selection for trace, stop-profit and stop-loss price
            // types alike.
            SelectStopLossPriceType = SelectTracePriceType = SelectStopProfitPriceType = TracePriceTypeInfos.FirstOrDefault();
        }


        /// <summary>
        /// Builds 5-minute slots over hours 9 to 16, skipping hour 12: 9:30–9:55 (6), 10:00–10:55
        /// (12), 11:00–11:30 (7), 13:00–15:55 (36) and 16:00–16:10 (3), 64 slots in all in
        /// ascending order. It appends without clearing, so a second call would duplicate them.
        /// </summary>
        private void TimeSpanListInit()
        {
            // Minute choices exposed as strings; nothing in this class reads them back.
            Minutes = new ObservableCollection<string>() { "5", "10", "15", "20", "30", "40", "50" };
            for (int hour = 9; hour <= 16; hour++)
            {
                if (hour == 12)
                {
                    continue;
                }
                if (hour == 9)
                {
                    for (int minute = 30; minute < 60; minute += 5)
                    {
                        _timeSpan.Add(new TimeSpan(hour, minute, 0));
                    }
                }
                else if (hour == 11)
                {
                    for (int minute = 0; minute <= 30; minute += 5)
                    {
                        _timeSpan.Add(new TimeSpan(hour, minute, 0));
                    }
                }
                else if (hour == 16)
                {
                    for (int minute = 0; minute <= 10; minute += 5)
                    {
                        _timeSpan.Add(new TimeSpan(hour, minute, 0));
                    }
                }
                else
                {
                    for (int minute = 0; minute < 60; minute += 5)
                    {
                        _timeSpan.Add(new TimeSpan(hour, minute, 0));
                    }
                }
            }
        }

        /// <summary>
        /// The end date defaults to today at 15:00, and the end-date setter keeps IsSelectToday
        /// (still true by default) and clears the rest. The reach time defaults to now with seconds
        /// dropped.
        /// </summary>
        private void InitDateTime()
        {
            int year = DateTime.Now.Year;
            int month = DateTime.Now.Month;
            int day = DateTime.Now.Day;
            int Hour = DateTime.Now.Hour;
            int Minute = DateTime.Now.Minute;
            CommandEndDate = new DateTime(year, month, day, 15, 0, 0);
            SelectedReachTime = new DateTime(year, month, day, Hour, Minute, 0);
        }

        /// <summary>
        /// Template holding the saved validity choice; it is loaded from the server in the
        /// constructor and then replaced by the caller's template in each loader.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Sign applied to price-mode stop distances: +1 puts stop profit above the price and stop
        /// loss below, and -1 does the reverse.
        /// </summary>
        private int _calcValue = 1;
        private ConfigType configtype = ConfigType.期货普通下单;
        /// <summary>
        /// For ordinary conditional orders: sets the stop sign, may hide the stop section, takes
        /// the price, copies the rows, reads step and precision from the first row's contract, then
        /// restores the validity choice.
        /// </summary>
        public void LoaderPreOrderInfos(List<PreOrderInfo> preOrderConfirmInfos, SetupTemplateModel tmpst, double orderPrice)
        {


            // The sign follows each row in turn, so the last row examined wins: direction 1 gives
            // +1 and anything else -1. The loop stops at the first row whose contrc_dir is 2 or 3,
            // so that row's sign is the one kept.
            foreach (var item in preOrderConfirmInfos)
            {
                if (item.OrderDirection == 1)
                {
                    _calcValue = 1;
                }
                else
                {
                    _calcValue = -1;
                }
                if (item.contrc_dir == 2 || item.contrc_dir == 3)
                {
                    SPSLVisible = Visibility.Collapsed;
                    break;
                }
            }

            st = tmpst;
            FloatPercent = orderPrice;
            PreOrderInfosList = new ObservableCollection<PreOrderInfo>(preOrderConfirmInfos);
            
            var fist = PreOrderInfosList.FirstOrDefault();
            if (fist != null)
            {
                // Step and precision come from the first row only; rows after it do not affect
                // them.
                var codeData = CodeDC.Ins.FastFindFirst(fist.exch_no, fist.contrc_code);
                PriceStepValue = codeData.CodeInfo.StepPrice;
                PriceDecimal = codeData.CodeInfo.Precision;
            }


            // Runs last so the restored validity flag overrides the default end date from
            // InitDateTime.
            LoadInitParam();
        }


        /// <summary>
        /// Stop-profit/stop-loss-only variant: the sign is reversed (direction 1 gives -1), no row
        /// hides any section, the trigger section is collapsed, and stop-profit/stop-loss is forced
        /// on and locked.
        /// </summary>
        public void LoaderSPSLInfos(List<PreOrderInfo> preOrderConfirmInfos, SetupTemplateModel tmpst, double orderPrice)
        {


            // No break here, so the last row's direction decides the sign.
            foreach (var item in preOrderConfirmInfos)
            {
                if (item.OrderDirection == 1)
                {
                    _calcValue = -1;
                }
                else
                {
                    _calcValue = 1;
                }
            }
            PreOrderVisible = Visibility.Collapsed;
            IsStopProfitStopLoss = true;
            IsStopProfitStopLossEnable = false;
            st = tmpst;
            FloatPercent = orderPrice;
            PreOrderInfosList = new ObservableCollection<PreOrderInfo>(preOrderConfirmInfos);

            var fist = PreOrderInfosList.FirstOrDefault();
            if (fist != null)
            {
                var codeData = CodeDC.Ins.FastFindFirst(fist.exch_no, fist.contrc_code);
                PriceStepValue = codeData.CodeInfo.StepPrice;
                PriceDecimal = codeData.CodeInfo.Precision;
            }


            LoadInitParam();
        }

        /// <summary>
        /// Maps the template's SelectTermOfValidity values 1 to 5 onto Today, Five, Fifteen, Thirty
        /// and LongTime, and any other value falls back to Today. Setting a flag true always
        /// re-runs its date logic, even if the flag was already true, which moves the end date to
        /// the preset day and keeps its hour.
        /// </summary>
        private void LoadInitParam()
        {
            switch (st.SelectTermOfValidity)
            {
                case 1:
                    IsSelectToday = true;
                    break;
                case 2:
                    IsSelectFive = true;
                    break;
                case 3:
                    IsSelectFifteen = true;
                    break;
                case 4:
                    IsSelectThirty = true;
                    break;
                case 5:
                    IsSelectLongTime = true;
                    break;
                default:
                    IsSelectToday = true;
                    break;
            }
        }

        private void SaveParam()
        {
            // Inverse of LoadInitParam where the first flag found true decides the number; when a
            // custom end date has left all flags false it saves 1, so the next dialog restores
            // Today.
            st.SelectTermOfValidity = IsSelectToday ? 1 : IsSelectFive ? 2 : (IsSelectFifteen ? 3 : (IsSelectThirty ? 4 : (IsSelectLongTime ? 5 : 1)));


        }

        #endregion
    }
}
