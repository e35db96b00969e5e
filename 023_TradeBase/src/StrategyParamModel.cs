/*
 * Holds the editable parameters of an algorithmic-order strategy panel as a bindable view model
 * and copies chosen values into a shared SetupTemplateModel. Four preset flags drive EndDate.
 * Setting a preset moves EndDate to today plus a configured day offset, and the EndDate setter
 * then clears the flags whose dates do not match. Each lock flag checks whether its value changed
 * and whether OnLockParamChanged has a subscriber; if both hold, it writes the flag into
 * LocalConfig, adds the current value when locking, and passes LocalConfig and MenuNo back to the
 * owner. Each strategy flag, when set to true, calls DoStrategyChange with its strategy name. For
 * the ldpassive01 executor, changes to minute text and the time window raise OnNeedCalcQty.
 * LocalConfig must be assigned before any preset or lock property is set, because those setters
 * write to it without a null check.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.Client.GroupTrade;
using Telerik.Windows.Data;
using WELVAVEX.Client.DataCenter.Model;
using System.Windows.Media;
using WELVAVEX.Client.Commom.Helper;
using System.Windows.Threading;
using WELVAVEX.Client.Commom.Data;
using System.Windows;
using WELVAVEX.ClientPlugin;

namespace TradeBase
{
    public partial class StrategyParamModel : LDViewModelBase
    {
        /// <summary>
        /// Passed as the second argument, after LocalConfig, to every OnLockParamChanged call made
        /// by the lock setters.
        /// </summary>
        private int MenuNo;
        /// <summary>
        /// Passed to JSONHelper.AddOrModifyStrategyTypeJSONValue in SaveStrategyType, together with
        /// the broker name and the current LockedStrategyType text.
        /// </summary>
        private string _policyName;

        /// <summary>
        /// Template configuration shared with the owner. The preset and lock setters write into it,
        /// and OnLockParamChanged receives this same instance rather than a snapshot of it.
        /// IsLockStrategyType dereferences it on every set, so a null here throws there.
        /// </summary>
        private SetupTemplateModel LocalConfig;
        /// <summary>
        /// Callback raised after a lock flag really changes. All lock setters except
        /// IsLockStrategyType update LocalConfig only when this is attached. With no subscriber,
        /// the flag still changes for bindings but the template keeps its old values.
        /// </summary>
        public System.Action<SetupTemplateModel, int> OnLockParamChanged;
        #region 有效日期
        public bool StrategyEffectDate = false;

        private DateTime _endDate;
        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                SetProperty(ref _endDate, value);
                // Runs after the value is stored. Compares only the date part with today plus each
                // configured offset (effect_days1 to effect_days4, default 0, 15, 30 and 45 days)
                // and clears the preset flags that do not match. A match never sets its own flag;
                // it only leaves it as it was. The first matching branch wins, so if two offsets
                // are configured equal, the earlier preset survives and the later one is cleared.
                // A date matching none, such as today plus 7 with default offsets, clears all
                // four.
                if (EndDate.Date == DateTime.Today.AddDays(ConfigCenter.Instance.GetConfigInt(ConfigType.StrategyTemplateEffetDate, "effect_days1", 0)))
                {
                    IsSelectFifteen = false;
                    IsSelectThirty = false;
                    IsSelectFortyfive = false;

                }
                else if (EndDate.Date == DateTime.Today.AddDays(ConfigCenter.Instance.GetConfigInt(ConfigType.StrategyTemplateEffetDate, "effect_days2", 15)))
                {
                    IsSelectToday = false;
                    IsSelectThirty = false;
                    IsSelectFortyfive = false;
                }
                else if (EndDate.Date == DateTime.Today.AddDays(ConfigCenter.Instance.GetConfigInt(ConfigType.StrategyTemplateEffetDate, "effect_days3", 30)))
                {
                    IsSelectToday = false;
                    IsSelectFifteen = false;
                    IsSelectFortyfive = false;
                }
                else if (EndDate.Date == DateTime.Today.AddDays(ConfigCenter.Instance.GetConfigInt(ConfigType.StrategyTemplateEffetDate, "effect_days4", 45)))
                {
                    IsSelectToday = false;
                    IsSelectFifteen = false;
                    IsSelectThirty = false;
                }
                else
                {
                    IsSelectToday = false;
                    IsSelectFifteen = false;
                    IsSelectThirty = false;
                    IsSelectFortyfive = false;
                }
            }
        }
        public Visibility EffectDateVisi
        {
            get => _effectDateVisi;
            set => SetProperty(ref _effectDateVisi, value);
        }

        /// <summary>
        /// Scratch value holding the hour of the previous EndDate while a preset rebuilds it.
        /// </summary>
        private int _hour { get; set; }

        /// <summary>
        /// Scratch date, today plus a preset's offset, from which EndDate is rebuilt.
        /// </summary>
        private DateTime _selectTime { get; set; }

        public bool IsSelectToday
        {
            get => _isSelectToday;
            set
            {
                // SetProperty runs first, so this flag is already true when the EndDate assignment
                // below triggers the date comparison that clears the other presets.
                SetProperty(ref _isSelectToday, value);
                if (value)
                {
                    // Keeps the hour of the current EndDate but drops its minutes and seconds.
                    // With the default offset 0 and an EndDate of 14:30, EndDate becomes today at
                    // 14:00:00. Setting the flag to false only stores it and leaves EndDate alone.
                    _selectTime = DateTime.Today.AddDays(ConfigCenter.Instance.GetConfigInt(ConfigType.StrategyTemplateEffetDate, "effect_days1", 0));
                    _hour = EndDate.Hour;
                    EndDate = new DateTime(_selectTime.Year, _selectTime.Month, _selectTime.Day, _hour, 0, 0);
                    // Records which preset was chosen: 1 to 4, in the order Today, Fifteen,
                    // Thirty, Fortyfive.
                    LocalConfig.SelectDate = 1;
                }
            }
        }

        private bool _isSelectFifteen;
        public bool IsSelectFifteen
        {
            get { return _isSelectFifteen; }
            set
            {
                SetProperty(ref _isSelectFifteen, value);
                if (value)
                {
                    // Same steps as IsSelectToday, using effect_days2 (default 15). An EndDate of
                    // 09:45 on any day becomes today plus 15 days at 09:00:00, and SelectDate
                    // becomes 2.
                    _selectTime = DateTime.Today.AddDays(ConfigCenter.Instance.GetConfigInt(ConfigType.StrategyTemplateEffetDate, "effect_days2", 15));
                    _hour = EndDate.Hour;
                    EndDate = new DateTime(_selectTime.Year, _selectTime.Month, _selectTime.Day, _hour, 0, 0);
                    LocalConfig.SelectDate = 2;
                }
            }
        }

        private bool _isSelectThirty;
        public bool IsSelectThirty
        {
            get { return _isSelectThirty; }
            set
            {
                SetProperty(ref _isSelectThirty, value);
                if (value)
                {
                    // Same steps, using effect_days3 (default 30); SelectDate becomes 3.
                    _selectTime = DateTime.Today.AddDays(ConfigCenter.Instance.GetConfigInt(ConfigType.StrategyTemplateEffetDate, "effect_days3", 30));
                    _hour = EndDate.Hour;
                    EndDate = new DateTime(_selectTime.Year, _selectTime.Month, _selectTime.Day, _hour, 0, 0);
                    LocalConfig.SelectDate = 3;
                }
            }
        }

        private bool _isSelectFortyfive;
        public bool IsSelectFortyfive
        {
            get { return _isSelectFortyfive; }
            set
            {
                SetProperty(ref _isSelectFortyfive, value);
                if (value)
                {
                    // Same steps, using effect_days4 (default 45); SelectDate becomes 4.
                    _selectTime = DateTime.Today.AddDays(ConfigCenter.Instance.GetConfigInt(ConfigType.StrategyTemplateEffetDate, "effect_days4", 45));
                    _hour = EndDate.Hour;
                    EndDate = new DateTime(_selectTime.Year, _selectTime.Month, _selectTime.Day, _hour, 0, 0);
                    LocalConfig.SelectDate = 4;
                }
            }
        }

        /// <summary>
        /// Bindable preset labels; the four setters only store the text and notify.
        /// </summary>
        private string _effectDays1;
        public string EffectDays1
        {
            get => _effectDays1;
            set => SetProperty(ref _effectDays1, value);
        }

        private string _effectDays2;
        public string EffectDays2
        {
            get => _effectDays2;
            set => SetProperty(ref _effectDays2, value);
        }

        private string _effectDays3;
        public string EffectDays3
        {
            get => _effectDays3;
            set => SetProperty(ref _effectDays3, value);
        }

        private string _effectDays4;
        public string EffectDays4
        {
            get => _effectDays4;
            set => SetProperty(ref _effectDays4, value);
        }
        #endregion

        #region 锁定策略名称
        private bool _IsLockMinute;
        public bool IsLockMinute
        {
            get
            {
                return _IsLockMinute;
            }
            set
            {
                // Reads the current property before SetProperty runs, so the template changes only
                // on a real change and only when OnLockParamChanged has a subscriber. The
                // SetProperty after the block runs in every case.
                if (value != IsLockMinute&& OnLockParamChanged != null)
                {
                    LocalConfig.IsLockMinute = value;
                    if (value)
                    {
                        // On locking, makes sure MinuteText is an entry of Minutes. If it is
                        // missing (index -1), it is appended and selected, and adding is switched
                        // off because the text is now in the list. The text is then stored in the
                        // template. Unlocking leaves the last stored MinuteText in LocalConfig.
                        SelectedIndex = Minutes.IndexOf(MinuteText);
                        if (SelectedIndex == -1)
                        {
                            Minutes.Add(MinuteText);
                            SelectedIndex = Minutes.IndexOf(MinuteText);
                            SelectedItem = Minutes.FirstOrDefault(p => p == MinuteText);
                            IsAddingItemEnabled = false;
                        }
                        LocalConfig.MinuteText = MinuteText;
                    }
                    OnLockParamChanged(LocalConfig, MenuNo);
                }
                SetProperty(ref _IsLockMinute, value);
            }
        }

        private bool _IsLockBANDE;
        public bool IsLockBANDE
        {
            get
            {
                return _IsLockBANDE;
            }
            set
            {
                // Uses the same change-and-subscriber guard as IsLockMinute. Locking stores both
                // window bounds as TimeSpan.ToString text, so a start of 9:30 is stored as
                // "09:30:00".
                if (value != IsLockBANDE&& OnLockParamChanged != null)
                {
                    LocalConfig.IsLockBANDE = value;
                    if (value)
                    {
                        LocalConfig.StartTimeSpan = StartTimeSpan.ToString();
                        LocalConfig.EndTimeSpan = EndTimeSpan.ToString();
                    }
                    OnLockParamChanged(LocalConfig, MenuNo);
                }
                SetProperty(ref _IsLockBANDE, value);
            }
        }

        private bool _IsLockOrdType;
        public bool IsLockOrdType
        {
            get
            {
                return _IsLockOrdType;
            }
            set
            {
                // Recomputes whether the order-type selector is enabled on every set, changed or
                // not. It is disabled while locked, whenever Sniper or PEGGING is on, or when
                // VWAPPlus is on and strategy_co_no is 1002. Short-circuit evaluation means
                // StrategyExecBroker is read only in that last case. Any disabling case also
                // copies the selected Qty_type into LocalConfig.OrderType, even when the lock
                // itself is false.
                if (value || Sniper || PEGGING || (VWAPPlus == true && StrategyExecBroker.strategy_co_no == 1002))
                {
                    OrdTypeInfoIsEnabled = false;
                    if (OrdTypeInfo != null)
                    {
                        LocalConfig.OrderType = OrdTypeInfo.Qty_type;
                    }
                }
                else
                {
                    // Goes through the OrdTypeInfoIsEnabled setter, which still forces false while
                    // IsLimitPrice or _isCommandLimit is set.
                    OrdTypeInfoIsEnabled = true;
                }

                // Checks against the backing field, with the same effect as reading the property.
                // The template flag and callback follow the usual change-and-subscriber guard.
                if (value != _IsLockOrdType && OnLockParamChanged != null)
                {
                    LocalConfig.IsLockOrdType = value;
                    OnLockParamChanged(LocalConfig, MenuNo);
                }
                SetProperty(ref _IsLockOrdType, value);
            }
        }

        private bool _isLockStrategyType;
        public bool IsLockStrategyType
        {
            get { return _isLockStrategyType; }
            set
            {
                // Unlike the other locks, this writes LocalConfig on every set, with no change or
                // subscriber check, and never raises OnLockParamChanged. SaveStrategyType then
                // refreshes the stored JSON text.
                SetProperty(ref _isLockStrategyType, value);
                LocalConfig.IsLockStrategyType = value;
                SaveStrategyType();
            }
        }
        private void SaveStrategyType()
        {
            // Does nothing when no broker name is known. Otherwise it passes the broker name,
            // _policyName and the existing LockedStrategyType text to the helper and stores the
            // returned text back in the template.
            if (!string.IsNullOrWhiteSpace(StrategyExecBrokerName))
            {
                LocalConfig.LockedStrategyType = JSONHelper.AddOrModifyStrategyTypeJSONValue(StrategyExecBrokerName, _policyName, LocalConfig.LockedStrategyType);
            }
        }
        private bool _isLockRaisingLimit;
        public bool IsLockRaisingLimit
        {
            get
            {
                return _isLockRaisingLimit;
            }
            set
            {
                // The raising-limit selector is editable exactly when unlocked, recomputed on
                // every set. Locking copies RaisingLimitInfo.Limit_type, so RaisingLimitInfo must
                // be non-null at that moment.
                if (value)
                {
                    RaisingLimitIsEnable = false;
                }
                else
                {
                    RaisingLimitIsEnable = true;
                }
                if (value != IsLockRaisingLimit && OnLockParamChanged != null)
                {
                    LocalConfig.IsLockRaisingLimit = value;
                    if (value)
                    {
                        LocalConfig.RaisingLimitType = RaisingLimitInfo.Limit_type;
                    }
                    OnLockParamChanged(LocalConfig, MenuNo);
                }
                SetProperty(ref _isLockRaisingLimit, value);
            }
        }

        private bool _isLockParticipationRate;
        public bool IsLockParticipationRate
        {
            get
            {
                return _isLockParticipationRate;
            }
            set
            {
                // Same shape as IsLockRaisingLimit: the input is editable only while unlocked, and
                // locking copies the current ParticipationRate into the template.
                if (value)
                {
                    ParticipationRateEnabled = false;
                }
                else
                {
                    ParticipationRateEnabled = true;
                }
                if (value != IsLockParticipationRate && OnLockParamChanged != null)
                {
                    LocalConfig.IsLockParticipationRate = value;
                    if (value)
                    {
                        LocalConfig.ParticipationRate = ParticipationRate;
                    }
                    OnLockParamChanged(LocalConfig, MenuNo);
                }
                SetProperty(ref _isLockParticipationRate, value);
            }
        }

        private bool _participationRateEnabled;
        public bool ParticipationRateEnabled
        {
            get
            {
                return _participationRateEnabled;
            }
            set
            {
                SetProperty(ref _participationRateEnabled, value);
            }
        }

        private bool _isLockTargetDisplayQty;
        public bool IsLockTargetDisplayQty
        {
            get
            {
                return _isLockTargetDisplayQty;
            }
            set
            {
                // Locking copies the current TargetDisplayQty into the template. This setter
                // changes no enabled state.
                if (value != IsLockTargetDisplayQty && OnLockParamChanged != null)
                {
                    LocalConfig.IsLockTargetDisplayQty = value;
                    if (value)
                    {
                        LocalConfig.TargetDisplayQty = TargetDisplayQty;
                    }
                    OnLockParamChanged(LocalConfig, MenuNo);
                }

                SetProperty(ref _isLockTargetDisplayQty, value);
            }
        }
        private CodeInfo selectedContractCode;
        public CodeInfo SelectedContractCode
        {
            get => selectedContractCode;
            set
            {
                SetProperty(ref selectedContractCode, value);

                // Clearing the contract falls back to a minimum of 100 in the unit "股". A chosen
                // contract supplies MinUnit and StockUnit and then reruns StrategyOrderTypeInit,
                // which the null case skips.
                if (value == null)
                {
                    CodeMinQty = 100;
                    CodeUnit = "股";
                }
                else
                {
                    CodeMinQty = value.MinUnit;
                    CodeUnit = value.StockUnit;

                    StrategyOrderTypeInit();
                }
            }
        }

        /// <summary>
        /// Read by the OrdTypeInfoIsEnabled setter, which stays false while this is true. Being an
        /// auto-property, setting it raises no change notification.
        /// </summary>
        public bool IsLimitPrice { get; set; } = false;

        public bool IsCanDoArithmeticTrade
        {
            get { return _IsCanDoArithmeticTrade; }
            set
            {
                SetProperty(ref _IsCanDoArithmeticTrade, value);
            }
        }

        private bool _IsSpecial;
        private bool _IsArithmeticTrade;
        public bool IsArithmeticTrade
        {
            set
            {
                SetProperty(ref _IsArithmeticTrade, value);
                // Keeps the two trade modes opposite. Setting this to true sets IsNomalTrade to
                // false, which in turn raises OnOrderTypeChanged(false).
                IsNomalTrade = !value;
            }
            get
            {
                return _IsArithmeticTrade;
            }
        }

        private bool _CanEdit;
        public bool CanEdit
        {
            get { return _CanEdit; }
            set
            {
                SetProperty(ref _CanEdit, value);
            }
        }

        public bool IsInveRemarkInfoIsEnabled
        {
            get { return _IsInveRemarkInfoIsEnabled; }
            set
            {
                SetProperty(ref _IsInveRemarkInfoIsEnabled, value);
            }
        }

        private bool _IsInveRemarkInfoVisibility;
        /// <summary>
        /// 订单申请备注是否可见
        /// </summary>
        public bool IsInveRemarkInfoVisibility
        {
            get { return _IsInveRemarkInfoVisibility; }
            set
            {
                SetProperty(ref _IsInveRemarkInfoVisibility, value);
            }
        }

        private bool isOpenOptionStrategy;

        public bool IsOpenOptionStrategy
        {
            get { return isOpenOptionStrategy; }
            set { SetProperty(ref isOpenOptionStrategy, value); }
        }

        public ObservableCollection<OrderQtyTypeInfo> TimeTypeInfos
        {
            get { return _timeTypeInfos; }
            set
            {
                SetProperty(ref _timeTypeInfos, value);
            }
        }

        private OrderQtyTypeInfo _timeTypeInfo;
        public OrderQtyTypeInfo TimeTypeInfo
        {
            get
            {
                return _timeTypeInfo;
            }
            set
            {
                SetProperty(ref _timeTypeInfo, value);

                // A null selection is stored and notified but is not passed to TimeTypeChange.
                if (value != null)
                {
                    TimeTypeChange(value);
                }
            }
        }

        private bool isShowTimes;
        public bool IsShowTimes
        {
            set { SetProperty(ref isShowTimes, value); }
            get { return isShowTimes; }
        }

        private bool isShowBANDE;
        public bool IsShowBANDE
        {
            set
            {
                SetProperty(ref isShowBANDE, value);
                // The window inputs and the time list are shown alternately: showing the BANDE
                // inputs hides the times, and hiding them shows the times.
                IsShowTimes = !value;
            }
            get { return isShowBANDE; }
        }
        public ICommand AddNewItemCommand { get; set; }
        private bool _isAddingItemEnabled;
        public bool IsAddingItemEnabled
        {
            get
            {
                return _isAddingItemEnabled;
            }
            set
            {
                // Raises the notification by hand, only on a real change, the same effect
                // SetProperty gives elsewhere.
                if (_isAddingItemEnabled != value)
                {
                    _isAddingItemEnabled = value;
                    OnPropertyChanged(nameof(IsAddingItemEnabled));
                }
            }
        }

        private string _MinuteText;
        public string MinuteText
        {
            get { return _MinuteText; }
            set
            {
                if (_MinuteText != value)
                {
                    // Stores null as an empty string, so later reads such as the Replace call in
                    // AddNewItemCommandExecuted see text rather than null.
                    if (value == null)
                        value = "";
                    _MinuteText = value;

                    // Adding is offered only for non-empty text that SelectedIndex marks as not in
                    // the list (-1). Typing "20" with no matching selection enables it; clearing
                    // the text disables it.
                    if (_MinuteText.Count() > 0 && SelectedIndex == -1)
                    {
                        IsAddingItemEnabled = true;
                    }
                    else
                    {
                        IsAddingItemEnabled = false;
                    }
                    // Only the ldpassive01 executor reacts to a new minute value, by raising
                    // OnNeedCalcQty when it is subscribed.
                    if (StrategyExecBroker != null && StrategyExecBroker.strategy_exec_broker == "ldpassive01")
                    {
                        OnNeedCalcQty?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// 下拉框选中索引
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Stores the index without a change notification. IsLockMinute writes it, and the
                // MinuteText setter reads it to decide whether adding is allowed.
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                }
            }
        }

        private string _selectedItem;
        /// <summary>
        /// 下拉框显示的文本
        /// </summary>
        public string SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref _selectedItem, value); }
        }

        private ObservableCollection<string> _Minutes;
        public ObservableCollection<string> Minutes
        {
            get { return _Minutes; }
            set
            {
                SetProperty(ref _Minutes, value);
            }
        }

        protected void AddNewItemCommandExecuted(object param)
        {
            // Strips the "分钟" suffix and accepts only a whole number. "30分钟" adds "30", while
            // "abc" shows an AlertError and adds nothing. The entry is the parsed number rendered
            // again, so "05" is stored as "5". No duplicate check is made here.
            string minuteText = MinuteText.Replace("分钟", "");
            int minute = 0;
            if(int.TryParse(minuteText, out minute))
            {
                Minutes.Add(minute + "");
            }
            else
            {
                AlertError("类型不正确", 13);
            }
        }

        public TimeSpan StartTimeSpan
        {
            get
            {
                return startTimeSpan;
            }
            set
            {
                // The result of SetProperty gates the side effect, so assigning the same window
                // again does not raise OnNeedCalcQty. Only the ldpassive01 executor reacts.
                if(SetProperty(ref startTimeSpan, value))
                {
                    if (StrategyExecBroker != null && StrategyExecBroker.strategy_exec_broker == "ldpassive01")
                    {
                        OnNeedCalcQty?.Invoke();
                    }
                }
            }
        }

        private TimeSpan endTimeSpan;
        public TimeSpan EndTimeSpan
        {
            get
            {
                return endTimeSpan;
            }
            set
            {
                // Same change gate and ldpassive01 check as StartTimeSpan.
                if(SetProperty(ref endTimeSpan, value))
                {
                    if (StrategyExecBroker != null && StrategyExecBroker.strategy_exec_broker == "ldpassive01")
                    {
                        OnNeedCalcQty?.Invoke();
                    }
                }
            }
        }

        public ObservableCollection<TimeSpan> TimeSpanList
        {
            get { return timeSpanList; }
            set
            {
                SetProperty(ref timeSpanList, value);
            }
        }

        private bool _IsShowStartTime;

        public bool IsShowStartTime
        {
            get => _IsShowStartTime;
            set
            {
                SetProperty(ref _IsShowStartTime, value);
            }
        }

        /// <summary>
        /// StartTimeSpanEx and EndTimeSpanEx only store and notify. Unlike StartTimeSpan and
        /// EndTimeSpan, they never raise OnNeedCalcQty.
        /// </summary>
        public TimeSpan StartTimeSpanEx
        {
            get
            {
                return startTimeSpanEx;
            }
            set
            {
                SetProperty(ref startTimeSpanEx, value);
            }
        }
        private bool _IsShowEndTime;
        public bool IsShowEndTime
        {
            get => _IsShowEndTime;
            set
            {
                SetProperty(ref _IsShowEndTime, value);
            }
        }
        private TimeSpan endTimeSpanEx;
        public TimeSpan EndTimeSpanEx
        {
            get
            {
                return endTimeSpanEx;
            }
            set
            {
                SetProperty(ref endTimeSpanEx, value);
            }
        }

        private bool _TWAP;
        /// <summary>
        /// TWAP策略
        /// </summary>
        public bool TWAP
        {
            get
            {
                return _TWAP;
            }
            set
            {
                // Each strategy flag acts only when switched on. True passes the strategy name to
                // DoStrategyChange; false just stores the flag and calls nothing.
                SetProperty(ref _TWAP, value);
                if (value)
                {
                    string tmpAlgorOrderType = "TWAP";
                    DoStrategyChange(tmpAlgorOrderType);
                }
            }
        }

        private bool _VWAP;
        /// <summary>
        /// VWAP策略
        /// </summary>
        public bool VWAP
        {
            get
            {
                return _VWAP;
            }
            set
            {
                // Same pattern as TWAP, passing "VWAP".
                SetProperty(ref _VWAP, value);


                if (value)
                {
                    string tmpAlgorOrderType = "VWAP";
                    DoStrategyChange(tmpAlgorOrderType);
                }
            }
        }

        private bool _Sniper;
        /// <summary>
        /// Sniper策略
        /// </summary>
        public bool Sniper
        {
            get
            {
                return _Sniper;
            }
            set
            {
                // Same pattern as TWAP, passing "Sniper". While Sniper is true, any later set of
                // IsLockOrdType disables the order-type selector.
                SetProperty(ref _Sniper, value);
                if (value)
                {
                    string tmpAlgorOrderType = "Sniper";
                    DoStrategyChange(tmpAlgorOrderType);
                }
            }
        }
        private bool _PxInline;
        /// <summary>
        /// PxInline策略
        /// </summary>
        public bool PxInline
        {
            get
            {
                return _PxInline;
            }
            set
            {
                // Same pattern as TWAP, passing "PxInline".
                SetProperty(ref _PxInline, value);


                if (value)
                {
                    string tmpAlgorOrderType = "PxInline";
                    DoStrategyChange(tmpAlgorOrderType);
                }
            }
        }
        private bool _Percent;
        /// <summary>
        /// Percent策略
        /// </summary>
        public bool Percent
        {
            get
            {
                return _Percent;
            }
            set
            {
                // Same pattern as TWAP, passing "Percent".
                SetProperty(ref _Percent, value);

                if (value)
                {
                    string tmpAlgorOrderType = "Percent";
                    DoStrategyChange(tmpAlgorOrderType);
                }
            }
        }
        private bool _DMA;
        /// <summary>
        /// DMA策略
        /// </summary>
        public bool DMA
        {
            get
            {
                return _DMA;
            }
            set
            {
                // Same pattern as TWAP, passing "DMA".
                SetProperty(ref _DMA, value);

                if (value)
                {
                    string tmpAlgorOrderType = "DMA";
                    DoStrategyChange(tmpAlgorOrderType);
                }
            }
        }

        /// <summary>
        /// Backing flags for the remaining strategies. VWAPPlus and PEGGING are read by
        /// IsLockOrdType when it decides whether the order-type selector stays enabled. _VWAPPlus
        /// and _vwapplus are separate fields that differ only in case.
        /// </summary>
        private bool _VWAPPlus;
        private bool _STRICTTWAP;
        private bool _Pov;
        private bool _PEGGING;
        private bool _vwapplus;
        private bool _Iceberg;
        private bool _TWAP3;
        private bool _VWAP3;
        private bool _AutoTrade;
        private bool _TWAPPlus;
        private bool _TWAPPlus3;
        private bool _VWAPPlus3;
        private bool _VolumeInline3;
        private bool _Scaling3;
        private bool _SmartTWAP3;
        private bool _SmartVWAP3;
        private bool _SmartVolumeInline3;
        private bool _Dynamic3;
        private bool _Iceberg3;
        private bool _Sniper3;
        private bool _QMOO3;
        private bool _QMOC3;
        private bool _PegT;
        private bool _GSmart;

        public bool OrdTypeInfoIsEnabled
        {
            get { return _OrdTypeInfoIsEnabled; }
            set
            {
                // Overrides any requested value. While IsLimitPrice or _isCommandLimit is true,
                // the selector stays disabled, so a re-enable from IsLockOrdType has no effect.
                if (IsLimitPrice || _isCommandLimit)
                    value = false;
                SetProperty(ref _OrdTypeInfoIsEnabled, value);
            }
        }

        #region 计划名称
        /// <summary>
        /// Display names for the strategies, using the same stems as the strategy flags.
        /// __PEGGINGName and __PEGGINGDesc start with a double underscore.
        /// </summary>
        string _AlgorithmPolicy;
        public string AlgorithmType;
        string _TWAPName;
        string _VWAPName;
        string _PxInlineName;
        string _SniperName;
        string _PercentName;
        string _VWAPPlusName;
        string _DMAName;
        string _STRICTTWAPName;
        string _PovName;
        string __PEGGINGName;
        string _vwapplusName;
        string _IcebergName;
        string _TWAP3Name;
        string _VWAP3Name;
        string _AutoTradeName;
        string _TWAPPlusName;
        string _TWAPPlus3Name;
        string _VWAPPlus3Name;
        string _VolumeInline3Name;
        string _Scaling3Name;
        string _SmartTWAP3Name;
        string _SmartVWAP3Name;
        string _SmartVolumeInline3Name;
        string _Dynamic3Name;
        string _Iceberg3Name;
        string _Sniper3Name;
        string _QMOO3Name;
        string _QMOC3Name;
        string _PegTName;
        string _GSmartName;

        /// <summary>
        /// Description texts, one for each name above, using the same stems.
        /// </summary>
        string _TWAPDesc;
        string _VWAPDesc;
        string _PxInlineDesc;
        string _SniperDesc;
        string _PercentDesc;
        string _VWAPPlusDesc;
        string _DMADesc;
        string _STRICTTWAPDesc;
        string _PovDesc;
        string __PEGGINGDesc;
        string _vwapplusDesc;
        string _IcebergDesc;
        string _TWAP3Desc;
        string _VWap3Desc;
        string _AutoTradeDesc;
        string _TWAPPlusDesc;
        string _TWAPPlus3Desc;
        string _VWAPPlus3Desc;
        string _VolumeInline3Desc;
        string _Scaling3Desc;
        string _SmartTWAP3Desc;
        string _SmartVWAP3Desc;
        string _SmartVolumeInline3Desc;
        string _Dynamic3Desc;
        string _Iceberg3Desc;
        string _Sniper3Desc;
        string _QMOO3Desc;
        string _QMOC3Desc;
        string _PegTDesc;
        string _GSmartDesc;

        private ImageBrush imgLocation;
        private ImageBrush imgLocationOption;
        private string strategyExecBrokerName;
        private string optionStrategyExecBrokerName;

        /// <summary>
        /// Visibility flags, one for each strategy stem above.
        /// </summary>
        private bool _TWAPVisiable;
        private bool _VWAPVisiable;
        private bool _PxInlineVisiable;
        private bool _SniperVisiable;
        private bool _PercentVisiable;
        private bool _DMAVisiable;
        private bool _VWAPPlusVisiable;
        private bool _STRICTTWAPVisiable;
        private bool _PovVisiable;
        private bool _PEGGINGVisiable;
        private bool _vwapplusVisiable;
        private bool _IcebergVisiable;
        private bool _TWAP3Visiable;
        private bool _VWAP3Visiable;
        private bool _AutoTradeVisiable;
        private bool _TWAPPlusVisiable;
        private bool _TWAPPlus3Visiable;
        private bool _VWAPPlus3Visiable;
        private bool _VolumeInline3Visiable;
        private bool _Scaling3Visiable;
        private bool _SmartTWAP3Visiable;
        private bool _SmartVWAP3Visiable;
        private bool _SmartVolumeInline3Visiable;
        private bool _Dynamic3Visiable;
        private bool _Iceberg3Visiable;
        private bool _Sniper3Visiable;
        private bool _QMOO3Visiable;
        private bool _QMOC3Visiable;
        private bool _PegTVisiable;
        private bool _GSmartVisiable;
        #endregion

        #region 通用 



        #region 委托时间

        /// <summary>
        /// 委托时间 是否可见
        /// </summary>
        private bool timeTypeVisiable;

        //委托价格类型
        private bool ordTypeVisiable;

        /// <summary>
        /// Order price type choices and the current selection. The selection's Qty_type is what
        /// IsLockOrdType copies into LocalConfig.OrderType.
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> _OrdTypeInfos;
        private OrderQtyTypeInfo _OrdTypeInfo;
        #endregion

        #region 交易类型

        //交易类型
        private bool tradingStyleInfoVisiable;

        private OrderQtyTypeInfo tradingStyleInfo;

        private bool _TorrorenTradingStyleInfoVisiable;
        private OrderQtyTypeInfo torrorenTradingStyleInfo;

        /// <summary>
        /// 额定参与率
        /// </summary>
        private bool participationRateVisiable;
        #endregion

        #region 相对价格空间

        private bool relativeLimitPriceInfoVisiable;
        #endregion

        #region 相对价格空间偏移
        private bool changeTypeVisiable;

        //组偏移数值
        private bool changeTypeInfoVolumeVisiable;
        #endregion

        #region 委托类型
        private bool strategyOrdTypeVisiable;

        private ObservableCollection<OrderQtyTypeInfo> strategyOrdTypeInfos;
        private OrderQtyTypeInfo strategyOrdTypeInfo;
        #endregion

        #region 基准价
        private bool _BenchmarkVisiable = false;

        private OrderQtyTypeInfo benchmark;
        #endregion

        /// <summary>
        /// 最大申报时间比例
        /// </summary>
        private bool _MaxPartRateVisiable = false;

        /// <summary>
        /// 最大申报休眠股票比例
        /// </summary>
        private bool _MinPartRateVisiable = false;
        #endregion



        #endregion
        /// <summary>
        /// Callbacks to the owner. OnNeedCalcQty is raised by MinuteText, StartTimeSpan and
        /// EndTimeSpan changes for the ldpassive01 executor only. Each raise uses ?., so an unset
        /// callback is skipped.
        /// </summary>
        public System.Action<StrategyBrokerInfoModel> OnStrategyExecBrokerChanged;
        public System.Action OnNeedCalcQty;
        public System.Action<ConfigType> OnAdvancedSettingsChange;

        private StrategyBrokerInfoModel strategyExecBroker;
        private StrategyBrokerInfoModel strategyExecOptionBroker;

        #region 是否是普通下单

        public bool IsNomalTrade
        {
            get { return _IsNomalTrade; }

            set
            {
                // Writes _IsArithmeticTrade directly and raises its notification, instead of
                // assigning IsArithmeticTrade. That setter assigns IsNomalTrade again, and this
                // setter would then assign it back, so the two would call each other without end.
                // OnOrderTypeChanged fires on every set, including false and unchanged values.
                SetProperty(ref _IsNomalTrade, value);
                if (value)
                {
                    _IsArithmeticTrade = false;
                    OnPropertyChanged(nameof(IsArithmeticTrade));
                }
                if (OnOrderTypeChanged != null)
                {
                    OnOrderTypeChanged(value);
                }
            }
        }

        /// <summary>
        /// Receives the new IsNomalTrade value on every set.
        /// </summary>
        public System.Action<bool> OnOrderTypeChanged;

        public System.Action<bool> OnPriceTypeChanged;

        #endregion
        #region 固定比例相关
        private OrderQtyTypeInfo priceType;

        private ObservableCollection<OrderQtyTypeInfo> priceTypes;

        /// <summary>
        /// While true, forces OrdTypeInfoIsEnabled to false, as IsLimitPrice does.
        /// </summary>
        private bool _isCommandLimit;

        private bool onceFairTrade;

        private bool fairTrade;
        /// <summary>
        ///最低申报比例
        /// </summary>
        private double minParticipationRate;
        /// <summary>
        /// 最低休眠股数比例默认值
        /// </summary>
        private double minParticipationStockRate;
        /// <summary>
        /// 默认申报比例
        /// </summary>
        private double DefaultParticipationRate;

        /// <summary>
        /// 小单最小数量
        /// </summary>
        private int _MinSize;
        #endregion

        #region 相对价格空间

        /// <summary>
        /// 相对价格空间默认值
        /// </summary>
        private OrderQtyTypeInfo relativeLimitPriceInfo;

        private bool _LimitIsEnabled;
       
        #endregion



        #region 相对价格空间偏移
        private OrderQtyTypeInfo changeTypestringInfo;
        #endregion

        #region 提高订单报价档位
        private bool raisingLimitVisiable;

        /// <summary>
        /// Raising-limit choices. The selected entry's Limit_type is what IsLockRaisingLimit copies
        /// into the template.
        /// </summary>
        private ObservableCollection<RaisingLimitTypeInfo> raisingLimitInfos;
        /// <summary>
        /// 提高订单报价档位Class
        /// </summary>
        private RaisingLimitTypeInfo raisingLimitInfo;

        private bool raisingLimitIsEnable;
        #endregion


        #region
        private bool targetDisplayQtyVisiable;

        private bool _DepthLevelVisiable;

        /// <summary>
        /// 目标切片金额
        /// </summary>
        private int targetDisplayQty;

        private string codeUnit;
        #endregion visiablity

        #region 
        /// <summary>
        /// 下单下次问隔时间单位：秒
        /// </summary>
        private bool orderIntervalVisiable;


        /// <summary>
        /// Nullable, like fixedValue, fixedRatio and limitPrice below, unlike the int-typed
        /// cancleInterval and _modifyInterval.
        /// </summary>
        private int? orderInterval;
        /// <summary>
        /// 撤单问隔时间
        /// </summary>
        private bool cancleIntervalVisiable;


        private int cancleInterval;

        /// <summary>
        /// 改单问隔时间
        /// </summary>
        private bool _modifyIntervalVisiable;


        private int _modifyInterval;
        #endregion

        #region 单笔最大数量
        private bool singleQtyVisiable;

        private bool _MinSizeVisiable;

        /// <summary>
        /// 最大单购数量
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> singleQtyInfos;


        private OrderQtyTypeInfo singleQtyInfo;

        private bool _ConfidenceVisiable;

        private bool _AutoCancelSecVisiable;

        private bool _MaxOrderCntIn1MinuteVisiable;

        #endregion

        #region 固定数量
        private bool fixedValueVisiable;


        private bool fixedRatioVisiable;

        private int? fixedValue;

        private double? fixedRatio;
        #endregion

        private bool limitPriceVisiable;


        private double? limitPrice;

        #region 价格阀值
        private bool _PriceThresholdsVisiable;
        #endregion

        #region 委托价格偏移
        /// <summary>
        /// 是否显示委托价格偏移
        /// </summary>
        private bool _appendOrderPriceVisiable;

        /// <summary>
        /// 委托价格偏移输入框是否可编辑
        /// </summary>
        private bool _appendOrderPriceIsEdit;

        /// <summary>
        /// 委托价格偏移类型
        /// </summary>
        private CommonDataItem _subOrderPriceType;
        /// <summary>
        /// 委托价格 正负号 切换
        /// </summary>
        private ICommand _subOrderPriceSignChange;
        /// <summary>
        /// 委托价格偏移
        /// </summary>
        private decimal _subOrderPrice;
        #endregion

        #region 参与度阀值
        /// <summary>
        /// 是否显示参与度阀值
        /// </summary>
        private bool _ParticipateRateThresholdsVisiable;
        #endregion

        #region Advanced4() 接口参数

        #region 开盘竞价申报参与率
        /// <summary>
        /// 开盘竞价申报参与率是否显示
        /// </summary>
        private bool _OpenCallPctVisiable;

        /// <summary>
        /// 开盘竞价申报参与率
        /// </summary>
        private double openCallPct;
        #endregion

        #region 收盘竞价申报参与率
        /// <summary>
        /// 收盘竞价申报参与率是否显示
        /// </summary>
        private bool _CloseCallPctVisiable;

        /// <summary>
        /// 收盘竞价申报参与率
        /// </summary>
        private double closeCallPct;
        #endregion

        #region 盘前参与率
        /// <summary>
        /// 盘前参与率是否显示
        /// </summary>
        private bool _MooPartRateVisiable;
        #endregion

        #region 盘后参与率
        /// <summary>
        /// 盘后参与率是否显示
        /// </summary>
        private bool _PostPartRateVisiable;
        #endregion

        #region 上午收盘参与率
        /// <summary>
        /// 上午收盘参与率是否显示
        /// </summary>
        private bool _MocPartRateVisiable;
        #endregion

        #region 午间开盘参与率
        /// <summary>
        /// 午间开盘参与率是否显示
        /// </summary>
        private bool _PrePartRateVisiable;
        #endregion
        #endregion

        #region 主动追限价
        /// <summary>
        /// 主动追限价是否显示
        /// </summary>
        private bool _PegOrderAtLimitPriceVisiable;

        /// <summary>
        /// 主动追限价
        /// </summary>
        private bool pegOrderAtLimitPrice;
        #endregion

        #region 再透
        /// <summary>
        /// 再透是否显示
        /// </summary>
        private bool _RecycleFlagVisiable;

        /// <summary>
        /// 再透
        /// </summary>
        private bool recycleFlag;
        #endregion

        #region 开盘集合竞价
        /// <summary>
        /// 开盘集合竞价是否显示
        /// </summary>
        private bool _OpenCallVisiable;

        /// <summary>
        /// 开盘集合竞价
        /// </summary>
        private bool openCall;

        #endregion

        #region 收盘集合竞价
        /// <summary>
        /// 收盘集合竞价是否显示
        /// </summary>
        private bool _CloseCallVisiable;

        /// <summary>
        /// 收盘集合竞价
        /// </summary>
        private bool closeCall;

        #endregion

        #region 高级设置
        /// <summary>
        /// 高级设置是否显示
        /// </summary>
        private bool _advancedSettingsVisiable;

        /// <summary>
        /// 高级设置
        /// </summary>
        private ICommand _advancedSettingsChange;

        /// <summary>
        /// 其他参数
        /// </summary>
        private ICommand _easyOtherParam;
        #endregion

        #region
        /// <summary>
        /// 委托数量类型
        /// </summary>
        private int _delegationQtyType;
        /// <summary>
        /// 固定数量
        /// </summary>
        private int _fixedQuantity;
        /// <summary>
        /// 五档深度
        /// </summary>
        private int _depth;
        /// <summary>
        /// 置比例
        /// </summary>
        private decimal _proportional;
        /// <summary>
        /// 下单下次问隔时间单位:秒
        /// </summary>
        private int _pastTime;
        /// <summary>
        /// 成交量倍数
        /// </summary>
        private int _transactionVolumeProportion;
        /// <summary>
        /// 单笔最大量
        /// </summary>
        private int _singleMaxQty;
        /// <summary>
        /// Minimum and maximum bounds, stored in pairs for quantity and for amount.
        /// </summary>
        private int _subOrderQryMin;
        private int _subOrderQryMax;
        private decimal _subOrderAmountMin;
        private decimal _subOrderAmountMax;
        //申报挂单时间加权成交量比例
        private bool _transactionVolumeVisiable;
        //最小金额
        private bool _minAmtVisiable;
        //最小金额是否可编
        private bool _isLockMinAmt;
        private bool _minAmtEnabled;
        //最大金额
        private bool _maxAmtVisiable;
        //最大金额是否可编
        private bool _isLockMaxAmt;
        /// <summary>
        /// The minimum and maximum amount each have a lock flag and a separate enabled flag,
        /// alongside their visibility flags.
        /// </summary>
        private bool _maxAmtEnabled;

        /// <summary>
        /// 订单申请原因
        /// </summary>
        private string _inve_remark_info;
        #endregion
    }
}
