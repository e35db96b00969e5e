/*
 * Builds basket commands that bring selected target accounts into line with a base account's
 * holdings, then confirms and sends them. DoOK reads the base positions and target accounts from
 * StandardAccountCommandDataCenter, picks a calculator from the mode flags, and stores the
 * resulting rows in SendCommandList. Each calculator compares scaled base quantities with each
 * target's holdings, rounds them to lots, prices them from quotes and filters them, then adds
 * sells that clear target holdings the base lacks. After confirmation, the feedback dialog's
 * OnSendCommandInfo event drives SendCommandInfo, which sends one request per target, and
 * Instance_OnReceviedCallBack records the replies in the shared counters and rows.
 */
namespace WELVAVEX.Client.SwitchCommand.StandardBasketCommand
{
    using WELVAVEX.Client.Commom;
    using WELVAVEX.Client.Commom.Extensions;
    using WELVAVEX.Client.Commom.Helper;
    using WELVAVEX.Client.Commom.Model;
    using WELVAVEX.Client.Contract;
    using WELVAVEX.Client.DataCenter;
    using WELVAVEX.Client.DataCenter.Data;
    using WELVAVEX.Client.DataCenter.DC;
    using WELVAVEX.Client.DataCenter.Model;
    using WELVAVEX.Client.MessageManager;
    using WELVAVEX.Client.SetParamDlg;
    using WELVAVEX.Client.TradingInfo;
    using WELVAVEX.Client.TradingInfo.batchoperatorcommand;
    using WELVAVEX.ClientPlugin;
    using LDsdkDefineEx;
    using Microsoft.Practices.Prism.Commands;
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.ComponentModel.Composition;
    using System.Text;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.Specialized;
    using Microsoft.Practices.Prism.Mvvm;
    using Telerik.Windows.Controls;
    using InputMode = Telerik.Windows.Controls.InputMode;

    /// <summary>
    /// Inherits Alert, AlertError, ShowDialog and SetProperty from LDWindowViewModel. Every bound
    /// property below raises change notification through SetProperty with its own name string, so a
    /// renamed property must keep that string in step.
    /// </summary>
    public class DoStandardAccountCommandViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Dates handed to the end-date picker as days that cannot be chosen; the constructor fills
        /// them from ConfigCenter.
        /// </summary>
        private ObservableCollection<DateTime> blackoutDates;
        private Style backgroundBrush;
        private bool isSelectedBegin;
        private bool isSelectedCurr;
        private bool isSelectedNavRatio;
        private bool isSelectedPdNavRatio;
        /// <summary>
        /// Reply counters. DoOK zeroes SuceessCount and FailCount before the feedback dialog opens,
        /// and Instance_OnReceviedCallBack adds one per reply, so they count account requests
        /// rather than command rows.
        /// </summary>
        private int SuceessCount;
        private int FailCount;
        private int TotalSendCount;
        /// <summary>
        /// Scratch buffers for SendCommandInfo. Each account group gets fresh builders, and their
        /// text is read only when that group's request is built, so one group never carries over
        /// another group's values.
        /// </summary>
        private StringBuilder exch_no_str;
        private StringBuilder stock_code_str;
        private StringBuilder comm_dir_str;
        private StringBuilder limit_price_str;
        private StringBuilder comm_qty_str;
        private StringBuilder comm_amt_str;
        /// <summary>
        /// Rows from the latest calculation. DoOK replaces this list on each run and both dialogs
        /// receive it. Instance_OnReceviedCallBack later looks rows up in it by Str_Temp, so
        /// replies are matched against whatever list is held at the time they arrive.
        /// </summary>
        private List<StockCommandInfoRsp> SendCommandList = new List<StockCommandInfoRsp>();

        /// <summary>
        /// BaseDateInit runs here so that both price-type selections are set before the view binds.
        /// OperatorInfos is subscribed before the first operator is picked, so later changes to the
        /// shared collection keep the selection current.
        /// </summary>
        public DoStandardAccountCommandViewModel()
        {
            // In a PB system only the time of day is edited, because the command date there comes
            // from the operator's InitDate, both in the confirmation text and in comm_end_date.
            // Otherwise the user edits both the date and the time.
            if (ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = InputMode.TimePicker;

            }
            else
            {
                TimeInputMode = InputMode.DateTimePicker;

            }
            // InitDate is treated as an eight-digit yyyyMMdd number: characters 0-3, 4-5 and 6-7
            // give the year, month and day, and the time is fixed at 15:00:00. A value shorter
            // than eight digits makes Substring throw, and the view model is then never built.
            this.CommandEndDate = new DateTime(int.Parse(OperatorManager.Instance.GetOperatorInfo().InitDate.ToString().Substring(0, 4)), int.Parse(OperatorManager.Instance.GetOperatorInfo().InitDate.ToString().Substring(4, 2)), int.Parse(OperatorManager.Instance.GetOperatorInfo().InitDate.ToString().Substring(6, 2)), 15, 0, 0);
            this.BaseDateInit();
            // Uses the data center's collection instance itself, so additions or removals made
            // there reach OperatorInfos_CollectionChanged below.
            this.OperatorInfos = StandardAccountCommandDataCenter.Instance.OperatorInfos;
            this.OperatorInfos.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OperatorInfos_CollectionChanged);
            // Null when no operator is listed. DoOK's confirmation then shows an empty executor
            // name.
            this.OperatorInfo = this.OperatorInfos.FirstOrDefault<OperatorInfoModel>();
            // The argument 1 is passed straight to ConfigCenter. The returned dates become
            // blackout days in the picker.
            this.BlackoutDates = new ObservableCollection<DateTime>(ConfigCenter.Instance.GetNoTradeDateInfos(1));
            // Current-quantity mode is the default. DoOK tests the four mode flags in the order
            // current, opening, account NAV ratio, product NAV ratio, and the first true flag
            // decides the calculation.
            this.IsSelectedCurr = true;
            this.BackgroundBrush = LDStyle.TargetBorderStock;
        }

        /// <summary>
        /// Any change to the shared list, even an addition unrelated to the current choice, resets
        /// the selection to the first operator and discards the user's pick. An emptied list leaves
        /// OperatorInfo null.
        /// </summary>
        private void OperatorInfos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.OperatorInfos != null)
            {
                this.OperatorInfo = this.OperatorInfos.FirstOrDefault<OperatorInfoModel>();
            }
        }

        public ObservableCollection<DateTime> BlackoutDates
        {
            get
            {
                // A missing collection yields a new empty one on each read without storing it, so
                // the binding never receives null.
                if (this.blackoutDates == null)
                {
                    return new ObservableCollection<DateTime>();
                }
                return this.blackoutDates;
            }
            set
            {
                base.SetProperty<ObservableCollection<DateTime>>(ref this.blackoutDates, value, "BlackoutDates");
            }
        }

        /// <summary>
        /// Holds a Style despite its name. The constructor sets it to LDStyle.TargetBorderStock.
        /// </summary>
        public Style BackgroundBrush
        {
            get
            {
                return this.backgroundBrush;
            }
            set
            {
                base.SetProperty<Style>(ref this.backgroundBrush, value, "BackgroundBrush");
            }
        }
        /// <summary>
        /// 是否选择时点持仓
        /// </summary>
        public bool IsSelectedBegin
        {
            get
            {
                return this.isSelectedBegin;
            }
            set
            {
                // Setting one mode flag does not clear the others. If several are true, only the
                // first one in DoOK's test order takes effect.
                base.SetProperty<bool>(ref this.isSelectedBegin, value, "IsSelectedBegin");
            }
        }

        /// <summary>
        /// 是否选择当前手数
        /// </summary>
        public bool IsSelectedCurr
        {
            get
            {
                return this.isSelectedCurr;
            }
            set
            {
                base.SetProperty<bool>(ref this.isSelectedCurr, value, "IsSelectedCurr");
            }
        }

        /// <summary>
        /// 持仓净值比例
        /// </summary>
        public bool IsSelectedNavRatio
        {
            get
            {
                return this.isSelectedNavRatio;
            }
            set
            {
                // Selects the account-level NAV ratio mode: CalcAccountByNavRatio with navFlag 1,
                // which scales by NAV.
                base.SetProperty<bool>(ref this.isSelectedNavRatio, value, "IsSelectedNavRatio");
            }
        }

        /// <summary>
        /// 产品持仓净值比例
        /// </summary>
        public bool IsSelectedPdNavRatio
        {
            get
            {
                return this.isSelectedPdNavRatio;
            }
            set
            {
                // Selects the product-level NAV ratio mode: CalcAccountByNavRatio with navFlag 2,
                // which scales by Pd_Nav instead of NAV on both the base and the target side.
                base.SetProperty<bool>(ref this.isSelectedPdNavRatio, value, "IsSelectedPdNavRatio");
            }
        }
        double banlanceValue;

        public double BanlanceValue
        {
            get
            {
                return banlanceValue;
            }
            set
            {
                base.SetProperty<double>(ref this.banlanceValue, value, "BanlanceValue");
            }
        }

        /// <summary>
        /// Created with the field so that BaseDateInit, called from the constructor, can add to it
        /// directly. Assigning through the setter would replace the list and drop the entries added
        /// there.
        /// </summary>
        private ObservableCollection<ParamNameValue> priceTypes = new ObservableCollection<ParamNameValue>();
        /// <summary>
        /// 委托价格类型
        /// </summary>
        public ObservableCollection<ParamNameValue> PriceTypes
        {
            get
            {
                return this.priceTypes;
            }
            set
            {
                base.SetProperty<ObservableCollection<ParamNameValue>>(ref this.priceTypes, value, "PriceTypes");
            }
        }

        ParamNameValue buyPriceType;
        /// <summary>
        /// The chosen entry's ParamTag becomes the price type passed to GetCommandPriceByConfig for
        /// every buy row. Its ParamName is written to DoOK's debug log.
        /// </summary>
        public ParamNameValue BuyPriceType
        {
            get
            {
                return this.buyPriceType;
            }
            set
            {
                base.SetProperty<ParamNameValue>(ref this.buyPriceType, value, "BuyPriceType");
            }
        }
        ParamNameValue sellPriceType;
        /// <summary>
        /// Plays the same role as BuyPriceType for sell rows, including the sells that clear
        /// holdings the base does not have.
        /// </summary>
        public ParamNameValue SellPriceType
        {
            get
            {
                return this.sellPriceType;
            }
            set
            {
                base.SetProperty<ParamNameValue>(ref this.sellPriceType, value, "SellPriceType");
            }
        }
        double ratioValue;
        /// <summary>
        /// A percentage: each calculator divides it by 100, so 100 copies the base one-for-one and
        /// 50 aims at half. With a base holding of 10,000 shares and a ratio of 50, the target aims
        /// at 5,000.
        /// </summary>
        public double RatioValue
        {
            get
            {
                return ratioValue;
            }
            set
            {
                base.SetProperty<double>(ref this.ratioValue, value, "RatioValue");
            }
        }
        /// <summary>
        /// 是否按金额过滤
        /// </summary>       
        bool _IsFiliterAmt;
        /// <summary>
        /// When on, any row whose Command_amt (quantity times LimitActualPrice) is below FiliterAmt
        /// is dropped after it is built. This applies to buys, sells and clearing sells alike.
        /// </summary>
        public bool IsFiliterAmt
        {
            get
            {
                return _IsFiliterAmt;
            }
            set
            {
                base.SetProperty<bool>(ref this._IsFiliterAmt, value, "IsFiliterAmt");
            }
        }
        double _FiliterAmt;
        public double FiliterAmt
        {
            get
            {
                return _FiliterAmt;
            }
            set
            {
                base.SetProperty<double>(ref this._FiliterAmt, value, "FiliterAmt");
            }
        }
        bool _IsFiliterNAVRate;
        /// <summary>
        /// 是否按交易比例过滤
        /// </summary>
        public bool IsFiliterNAVRate
        {
            get
            {
                return _IsFiliterNAVRate;
            }
            set
            {
                base.SetProperty<bool>(ref this._IsFiliterNAVRate, value, "IsFiliterNAVRate");
            }
        }

        /// <summary>
        /// A percentage of NAV: a row is dropped when Command_amt / account.NAV is below
        /// FiliterNAVRate / 100. The default 0.05 means 0.05%, so an account with NAV 10,000,000
        /// drops rows under 5,000. The check uses account.NAV even in the product NAV mode.
        /// </summary>
        private double _FiliterNAVRate = 0.05;
        /// <summary>
        /// 过滤比例
        /// </summary>
        public double FiliterNAVRate
        {
            get
            {
                return _FiliterNAVRate;
            }
            set
            {
                base.SetProperty<double>(ref this._FiliterNAVRate, value, "FiliterNAVRate");
            }
        }
        /// <summary>
        /// When on, every row on the HK or HKExt exchange is dropped, whichever calculation built
        /// it.
        /// </summary>
        bool _IsFiliterHKOrder;
        /// <summary>
        /// 是否过滤港股指令
        /// </summary>
        public bool IsFiliterHKOrder
        {
            get
            {
                return _IsFiliterHKOrder;
            }
            set
            {
                base.SetProperty<bool>(ref this._IsFiliterHKOrder, value, "IsFiliterHKOrder");
            }
        }

        /// <summary>
        /// Read once, when the view model is created, from ConfigDataCenter.IsCommandNeedTrader.
        /// The same flag decides whether OperatorInfo.OperatorNo is sent as the executor.
        /// </summary>
        Visibility isOperatorVisiable = ConfigDataCenter.IsCommandNeedTrader ? Visibility.Visible : Visibility.Collapsed;
        /// <summary>
        /// 是否显示操作员
        /// </summary>
        public Visibility IsOperatorVisiable
        {
            get
            {
                return this.isOperatorVisiable;
            }
            set
            {
                base.SetProperty<Visibility>(ref this.isOperatorVisiable, value, "IsOperatorVisiable");
            }
        }
        /// <summary>
        /// 操作员列表
        /// </summary>
        private ObservableCollection<OperatorInfoModel> operatorInfos;
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get
            {
                return this.operatorInfos;
            }
            set
            {
                base.SetProperty<ObservableCollection<OperatorInfoModel>>(ref this.operatorInfos, value, "OperatorInfos");
            }
        }
        /// <summary>
        /// When IsCommandNeedTrader is set, its OperatorNo becomes Command_executor on each row and
        /// comm_executor on each request.
        /// </summary>
        OperatorInfoModel _operatorInfo;
        /// <summary>
        /// 选中操作员
        /// </summary>
        public OperatorInfoModel OperatorInfo
        {
            get
            {
                return this._operatorInfo;
            }
            set
            {
                base.SetProperty<OperatorInfoModel>(ref this._operatorInfo, value, "OperatorInfo");
            }
        }

        /// <summary>
        /// The date part becomes comm_end_date, except in a PB system, where InitDate is used
        /// instead. The time part always becomes comm_end_time in HHmmss form, so 15:00:00 is sent
        /// as 150000.
        /// </summary>
        DateTime commandEndDate;
        /// <summary>
        /// 指令过期时间
        /// </summary>
        public DateTime CommandEndDate
        {
            get
            {
                return commandEndDate;
            }
            set
            {
                base.SetProperty<DateTime>(ref this.commandEndDate, value, "CommandEndDate");
            }
        }

        string _remarkInfo;
        /// <summary>
        /// 备注
        /// </summary>
        public string RemarkInfo
        {
            get
            {
                return this._remarkInfo;
            }
            set
            {
                // The warning fires only when the value actually changed. Text over 50 characters
                // is still stored and sent; SendCommandInfo prefixes it with the user name and the
                // current date.
                if (base.SetProperty<string>(ref this._remarkInfo, value, "RemarkInfo"))
                {
                    if (!string.IsNullOrWhiteSpace(value) && (value.Length > 50))
                    {
                        MessageLogCenter.Instance.AddErrorMessage("备注字段已输入超过50个字符，请注意", 0, 0, null, null, false);
                    }
                }
            }
        }

        #region TimeInputMode
        InputMode timeInputMode;

        /// <summary>
        /// Bound to the picker's input mode. The constructor sets it from IsPBSystem.
        /// </summary>
        public InputMode TimeInputMode
        {
            get
            {
                return timeInputMode;
            }

            set
            {
                SetProperty<InputMode>(ref this.timeInputMode, value, "TimeInputMode");
            }
        }
        #endregion
        /// <summary>
        /// Config section for this dialog. BaseDateInit reads buy_price_type and sell_price_type
        /// from it, and Instance_OnReceviedCallBack reads after_confirm from it.
        /// </summary>
        ConfigType configtype = ConfigType.std_basket_command;
        /// <summary>
        /// Appends to PriceTypes, so a second call would duplicate every entry. Both sides start on
        /// the entry whose ParamValue is "99" (labelled 不限价). A saved config value replaces that
        /// default only when it matches an entry's ParamValue exactly; an empty or unknown value
        /// keeps the default.
        /// </summary>
        public void BaseDateInit()
        {
            ParamNameValue item = null;
            // The order of these entries is the order shown in the drop-downs.
            // GetCommandPriceByConfig returns no price for tag 99, and it falls back to tag 0 and
            // then tag 2 when a price is missing.
            item = new ParamNameValue("最新价", "0", 0);
            this.PriceTypes.Add(item);
            this.PriceTypes.Add(new ParamNameValue("不限价", "99", 99));
            this.PriceTypes.Add(new ParamNameValue("均价", "1", 1));
            this.PriceTypes.Add(new ParamNameValue("昨收盘", "2", 2));
            this.PriceTypes.Add(new ParamNameValue("价格上限", "3", 3));
            this.PriceTypes.Add(new ParamNameValue("价格下限", "4", 4));
            this.PriceTypes.Add(new ParamNameValue("卖五价", "25", 25));
            this.PriceTypes.Add(new ParamNameValue("卖四价", "24", 24));
            this.PriceTypes.Add(new ParamNameValue("卖三价", "23", 23));
            this.PriceTypes.Add(new ParamNameValue("卖二价", "22", 22));
            this.PriceTypes.Add(new ParamNameValue("卖一价", "21", 21));
            this.PriceTypes.Add(new ParamNameValue("买一价", "11", 11));
            this.PriceTypes.Add(new ParamNameValue("买二价", "12", 12));
            this.PriceTypes.Add(new ParamNameValue("买三价", "13", 13));
            this.PriceTypes.Add(new ParamNameValue("买四价", "14", 14));
            this.PriceTypes.Add(new ParamNameValue("买五价", "15", 15));     
            this.BuyPriceType = this.PriceTypes.FirstOrDefault<ParamNameValue>(p => p.ParamValue == "99");
            this.SellPriceType = this.PriceTypes.FirstOrDefault<ParamNameValue>(p => p.ParamValue == "99");
            string configStr = ConfigCenter.Instance.GetConfigStr(configtype, "buy_price_type");
            if (!string.IsNullOrEmpty(configStr))
            {
                ParamNameValue value3 = this.PriceTypes.FirstOrDefault<ParamNameValue>(p => p.ParamValue == configStr);
                if (value3 != null)
                {
                    this.BuyPriceType = value3;
                }
            }
            configStr = ConfigCenter.Instance.GetConfigStr(configtype, "sell_price_type");
            if (!string.IsNullOrEmpty(configStr))
            {
                ParamNameValue value5 = this.PriceTypes.FirstOrDefault<ParamNameValue>(p => p.ParamValue == configStr);
                if (value5 != null)
                {
                    this.SellPriceType = value5;
                }
            }
        }

        private ICommand okCommand;
        public ICommand OKCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    // Built on first read and reused afterwards. It has no can-execute check, so
                    // the button stays enabled and DoOK does the validation instead.
                    this.okCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(new Action(this.DoOK));
                }
                return this.okCommand;
            }
        }

        /// <summary>
        /// Runs the whole flow: validate the inputs, calculate rows for the chosen mode, show the
        /// totals for confirmation, then open the feedback dialog whose event triggers
        /// SendCommandInfo. Each early return leaves nothing sent.
        /// </summary>
        private void DoOK()
        {
            // The base side needs at least one selected position. The NAV ratio calculator also
            // relies on this, because it reads the base account from the first position.
            List<StockPositionInfo> list = StandardAccountCommandDataCenter.Instance.GetSelectedPositionInfos();
            if ((list == null) || (list.Count == 0))
            {
                base.Alert("所选账户持仓数量为0或未选择基准账户，请确认选择基准账户");
                LogHelper.Logger.Debug("基准篮子指令:所选账户持仓数量为0或未选择基准账户，请确认选择基准账户");
                return;
            }
            // Every selected target account gets its own rows, tagged with its index in this list.
            List<AccountModel> accountInfos = StandardAccountCommandDataCenter.Instance.GetAccountInfos();
            if ((accountInfos == null) || (accountInfos.Count == 0))
            {
                base.Alert("请选择目标账户，再经行下一步操作");
                LogHelper.Logger.Debug("基准篮子指令:请选择目标账户，再经行下一步操作");
                return;
            }
            if (this.IsSelectedCurr)
            {
                // Logs the targets, the base positions and every parameter before calculating, so
                // the inputs of a run can be read back even when it yields no row.
                LogHelper.Logger.Debug("基准篮子指令:当前持仓 目标[" + string.Join(";", from o in accountInfos select o.ToAccouString()) + "]," +
                    "基准[" + string.Join(";", from o in list select o.Product_Name + "-" + o.Exch_group_name + "-" + o.Asset_account_name + "-" + o.Stock_type.ToString()) + "]" +
                    this.BuyPriceType.ParamName + " " + this.SellPriceType.ParamName + " " + this.RatioValue + " " + this.IsFiliterAmt.ToString() + " " + this.FiliterAmt + " " + this.IsFiliterNAVRate.ToString() +" "+ this.IsFiliterHKOrder.ToString() +" "+ this.FiliterNAVRate);

                // Each branch replaces SendCommandList with a new list built from the same inputs.
                // Only the base quantity or the scaling differs between branches.
                SendCommandList = CalcAccountByPositionQty(accountInfos, list, this.RatioValue);
            }
            else if (this.IsSelectedBegin)
            {
                
                LogHelper.Logger.Debug("基准篮子指令:按照期初 目标[" + string.Join(";", from o in accountInfos select o.ToAccouString()) + "]," +
                    "基准[" + string.Join(";", from o in list select o.Product_Name + "-" + o.Exch_group_name + "-" + o.Asset_account_name + "-" + o.Stock_type.ToString()) + "]" +
                    this.BuyPriceType.ParamName + " " + this.SellPriceType.ParamName + " " + this.RatioValue + " " + this.IsFiliterAmt.ToString() + " " + this.FiliterAmt + " " + this.IsFiliterNAVRate.ToString() + " " + this.IsFiliterHKOrder.ToString() + " " + this.FiliterNAVRate);
                 // Opening-quantity mode scales the base's Begin_qty but still compares the result
                 // with the target's current quantity.
                 SendCommandList = CalcAccountByBeginPositionQty(accountInfos, list, this.RatioValue);
            }
            else if (this.IsSelectedNavRatio)
            {
                
                LogHelper.Logger.Debug("基准篮子指令:持仓净值比例 目标[" + string.Join(";", from o in accountInfos select o.ToAccouString()) + "]," +
                    "基准[" + string.Join(";", from o in list select o.Product_Name + "-" + o.Exch_group_name + "-" + o.Asset_account_name + "-" + o.Stock_type.ToString()) + "]" +
                    this.BuyPriceType.ParamName + " " + this.SellPriceType.ParamName + " " + this.RatioValue + " " + this.IsFiliterAmt.ToString() + " " + this.FiliterAmt + " " + this.IsFiliterNAVRate.ToString() + " " + this.IsFiliterHKOrder.ToString() +" "+ this.FiliterNAVRate);
                // navFlag 1 scales by the NAV of the base and target accounts.
                SendCommandList =CalcAccountByNavRatio(accountInfos, list,1, this.RatioValue);
            }
            else if (this.IsSelectedPdNavRatio)
            {
                
                LogHelper.Logger.Debug("基准篮子指令:产品持仓净值比例 目标[" + string.Join(";", from o in accountInfos select o.ToAccouString()) + "]," +
                    "基准[" + string.Join(";", from o in list select o.Product_Name + "-" + o.Exch_group_name + "-" + o.Asset_account_name + "-" + o.Stock_type.ToString()) + "]" +
                    this.BuyPriceType.ParamName + " " + this.SellPriceType.ParamName + " " + this.RatioValue + " " + this.IsFiliterAmt.ToString() + " " + this.FiliterAmt + " " + this.IsFiliterNAVRate.ToString() + " " + this.IsFiliterHKOrder.ToString() + " " + this.FiliterNAVRate);
               // navFlag 2 scales by Pd_Nav instead.
               SendCommandList = CalcAccountByNavRatio(accountInfos, list,2, this.RatioValue);
            }
            // Rounding, lot checks and filters can remove every row. In that case the flow stops
            // here, before any dialog opens.
            if (this.SendCommandList.Count == 0)
            {
                base.Alert("可下达指令数量为0");
                return;
            }
            else
            {
                // Reset before the feedback dialog so that its counts reflect only this run's
                // replies.
                SuceessCount = 0;
                FailCount = 0;
                TotalSendCount = 0;

                // The confirmation totals use Command_amt_rmb: BuyAmt sums direction 1, SellAmt
                // sums direction 2, and their difference is divided by the targets' summed NAV and
                // summed Pd_Nav. With buys of 300,000, sells of 100,000 and a NAV total of
                // 10,000,000, BuySellDiffRate is 0.02. CommandTime shows the full end date, or
                // InitDate plus the picked time in a PB system.
                StandardCommandConfirmViewModel by = new StandardCommandConfirmViewModel
                {
                    IsShowErrorInfo = true,
                    CommandExecutorName = this.OperatorInfo == null ? "" : this.OperatorInfo.Operator_name,
                    CommandTime = !ConfigDataCenter.IsPBSystem ? CommandEndDate.ToString()  : OperatorManager.Instance.GetOperatorInfo().InitDate.ToString("0000/00/00") + " " + CommandEndDate.ToString("HH:mm:ss") ,
                    BuyAmt = this.SendCommandList.Where(o => o.Command_dir == 1).Sum(p => p.Command_amt_rmb),
                    SellAmt = this.SendCommandList.Where(o => o.Command_dir == 2).Sum(p => p.Command_amt_rmb),
                    BuySellDiff = this.SendCommandList.Where(o => o.Command_dir == 1).Sum(p => p.Command_amt_rmb) - this.SendCommandList.Where(o => o.Command_dir == 2).Sum(p => p.Command_amt_rmb),
                    BuySellDiffRate = (this.SendCommandList.Where(o => o.Command_dir == 1).Sum(p => p.Command_amt_rmb) - this.SendCommandList.Where(o => o.Command_dir == 2).Sum(p => p.Command_amt_rmb)) / accountInfos.Sum(o => o.NAV),
                    BuySellPDDiffRate = (this.SendCommandList.Where(o => o.Command_dir == 1).Sum(p => p.Command_amt_rmb) - this.SendCommandList.Where(o => o.Command_dir == 2).Sum(p => p.Command_amt_rmb)) / accountInfos.Sum(o => o.Pd_Nav),
                };
                by.ShowCommandInfoRsps(SendCommandList.OrderBy(o => o.Command_dir).ToList(), 0, 0);
                // A null or false dialog result is treated as a cancel. The rows stay in
                // SendCommandList, but nothing is sent.
                if (!((base.ShowDialog<StandardCommandConfirmView>(by, null)) ?? false))
                {
                    return;
                }
                // Rows flagged IsError are not sent. If the confirm step leaves none, the flow
                // stops with an alert.
                if (SendCommandList.Count(p => p.IsError == false) == 0)
                {
                    base.Alert("没有可下达的指令，请确认再尝试");
                    return;
                }
                // The feedback dialog raises OnSendCommandInfo to start sending. SendCommandInfo
                // is therefore subscribed only while this modal dialog is open and removed once it
                // closes. The counts passed in are still zero at this point.
                NewStockOrderHintViewModel by2 = new NewStockOrderHintViewModel(false);
                by2.OnSendCommandInfo += this.SendCommandInfo;
                by2.TitilText = "指令下达反馈";
                by2.IsSwitchCommand = true;
                by2.ShowStandardCommandInfoRsps(SendCommandList, SuceessCount, FailCount, by2);
                base.ShowDialog<CommandHintView>(by2, null);
                by2.OnSendCommandInfo -= this.SendCommandInfo;
                by2 = null;
            }
        }

        /// <summary>
        /// Rounds a buy quantity to lots according to buy_zero_deal: 1 rounds to the nearest lot, 2
        /// rounds up, and any other value truncates. When isKcb is true, the lot is forced to 200.
        /// With 250 shares and a lot of 100, mode 1 gives 200 (Math.Round sends 2.5 to the even 2),
        /// mode 2 gives 300 and the default gives 200; with 350 shares, mode 1 gives 400.
        /// </summary>
        public long BuyZeroDeal(long orderQty, int minUnit,bool isKcb)
        {
            if(isKcb==true)
            {
                minUnit = 200;
            }
            int sell_zero_deal = ConfigCenter.Instance.GetConfigInt(ConfigType.GeSubject, "buy_zero_deal", 0);
            if (sell_zero_deal == 1)
            {
                orderQty = (long)Math.Round(((double)orderQty / (double)minUnit), 0) * minUnit;
            }
            else if (sell_zero_deal == 2)
            {
                orderQty = (long)Math.Ceiling(((double)orderQty / (double)minUnit)) * minUnit;
            }
            else
            {
                orderQty = ((orderQty / minUnit) * minUnit);

            }
            return orderQty;
        }

        /// <summary>
        /// Rounds a sell quantity by sell_zero_deal, using the same modes as BuyZeroDeal. In modes
        /// 1 and 2, when checkPosi is set and the rounded result is within one lot of
        /// posi.Command_available_qty (or ZeroJudge accepts the difference), the available quantity
        /// itself is returned. Example: 1,250 wanted, lot 100, available 1,230: mode 2 gives 1,300,
        /// which is 70 away, so the result is 1,230. The default mode truncates and never snaps.
        /// </summary>
        private long SellZeroDeal(long orderQty, int minUnit, StockPositionInfo posi, bool checkPosi)
        {
            int sell_zero_deal = ConfigCenter.Instance.GetConfigInt(ConfigType.GeSubject, "sell_zero_deal", 0);
            if (sell_zero_deal == 1 || sell_zero_deal == 2)
            {
                orderQty = sell_zero_deal == 1 ? (long)Math.Round(((double)orderQty / (double)minUnit), 0) * minUnit : (long)Math.Ceiling(((double)orderQty / (double)minUnit)) * minUnit;
                if ((CalculateHelper.ZeroJudge((double)(orderQty - posi.Command_available_qty)) || Math.Abs(orderQty - posi.Command_available_qty) < minUnit) & checkPosi)
                {
                    orderQty = (long)posi.Command_available_qty;
                }
            }
            else
            {
                orderQty = (orderQty / minUnit) * minUnit;
            }
            return orderQty;
        }

        /// <summary>
        /// For a buy on a code where IsSTARMarketCode is true, a quantity under KCBMin_Qty becomes
        /// 0, and the caller then drops the row.
        /// </summary>
        private long KcbBuyCheck(StockPositionInfo itemposition, long qty)
        {
            if (qty < itemposition.KCBMin_Qty)
            {

                qty = 0;
            }
            return qty;
        }
        /// <summary>
        /// Adjusts a sell on an IsSTARMarketCode code against KCBMin_Qty, in three cases. If both
        /// the available and the requested quantity are under the minimum, the available quantity
        /// is sold in whole MinUnit lots: 150 available with a lot of 100 gives 100. If the
        /// available quantity reaches the minimum but the request does not, sell_zero_deal 2 sells
        /// exactly the minimum, 1 rounds to a multiple of it (150 against 200 gives 200, 90 gives
        /// 0), and any other mode gives 0. Otherwise the request is truncated to MinUnit lots.
        /// </summary>
        private long KCBSellCheck(StockPositionInfo itemposition, long qty,StockCommandInfoRsp command)
        {
            if (itemposition.Command_available_qty < itemposition.KCBMin_Qty && qty < itemposition.KCBMin_Qty)
            {
                 qty =(long)itemposition.Command_available_qty / command.MinUnit * command.MinUnit;
            }
            else if (itemposition.Command_available_qty >= itemposition.KCBMin_Qty && qty <itemposition.KCBMin_Qty)
            {
                int sell_zero_deal = ConfigCenter.Instance.GetConfigInt(ConfigType.GeSubject, "sell_zero_deal", 0);
                if (sell_zero_deal == 2)
                {
                    qty = itemposition.KCBMin_Qty;
                }
                else if (sell_zero_deal == 1)
                {
                    qty = (long)Math.Round(((double)qty / (double)itemposition.KCBMin_Qty), 0) * itemposition.KCBMin_Qty;
                }
                else
                {
                    qty =0;
                }

            }
            else
            {
                qty = qty / command.MinUnit * command.MinUnit;
            }
            return qty;
        }


        /// <summary>
        /// 按照当前持仓股数
        /// </summary>
        /// <param name="accounts"></param>
        /// <param name="positions"></param>
        /// <param name="RatioValue"></param>
        /// <returns></returns>
        private List<StockCommandInfoRsp> CalcAccountByPositionQty(List<AccountModel> accounts, List<StockPositionInfo> positions, double RatioValue)
        {
            // Builds rows one target at a time. The first pass makes one row per base position,
            // closing the gap between the ratio-scaled base quantity and the target's holding. The
            // second pass adds sells that empty the target's Invest_type 1 holdings the base does
            // not hold. All rows for one target share Str_Temp.
            List<StockCommandInfoRsp> resultinfo = new List<StockCommandInfoRsp>();
            // Counts targets, not rows. It advances once per account at the bottom of the loop,
            // even when the account gets no row.
            int accountNo = 0;
            foreach (var account in accounts)
            {

                foreach (var itemposition in positions)
                {
                    // Positions with any of these Stock_type values produce no row for any target.
                    // The same set is applied to the clearing candidates below.
                    if (itemposition.Stock_type != 27 && itemposition.Stock_type != 2 && itemposition.Stock_type != 26 && itemposition.Stock_type != 32
                        && itemposition.Stock_type != 30 && itemposition.Stock_type != 57)
                    {
                        // The target's holding of the same security, matched on product, exchange
                        // group, asset account and code number. Null means the target holds none,
                        // which allows only a buy.
                        var accountposition = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfoLocked().FirstOrDefault(p => p.Product_No == account.Product_No && p.Exch_group_No == account.Exch_group_No && p.AssetAccoNo == account.AssetAccoNo && p.StockCodeNo == itemposition.StockCodeNo);
                        QuotationData quto = null;
                        var code = DataToNoMap.Instance.GetStockCodeByNo(itemposition.StockCodeNo);
                        // Quote lookup tries the cached quote first, then a synchronous request.
                        // If both fail, the position is skipped, and an error is logged only for
                        // SSE, SZE, HKExt, HK and SGE. When the code is unknown or its StopStatus
                        // is "2", an error is logged but the row is still built without a quote,
                        // so its prices resolve to 0.
                        if (code != null)
                        {
                            if (code.StopStatus != "2")
                            {
                                quto = QuotationDataCenter.Instance.GetLastQuotation(itemposition.StockCodeNo, itemposition.Exchange_no, itemposition.StockCode);
                                if (quto != null)
                                {
                                    // Refreshes the base position's Last_price as NewPrice /
                                    // PriceUnit (12340 over 1000 gives 12.34), using PrevClose
                                    // when NewPrice is not positive. UpdateHolding then recomputes
                                    // its holding figures.
                                    itemposition.Last_price = ((double)quto.stockData.NewPrice) / ((double)quto.stockData.PriceUnit);
                                    if (quto.stockData.NewPrice <= 0)
                                    {
                                        itemposition.Last_price = ((double)quto.stockData.PrevClose) / ((double)quto.stockData.PriceUnit);
                                    }

                                    itemposition.UpdateHolding();
                                }
                                else
                                {
                                    quto = QuotationDataCenter.Instance.SyncRequestStockQuotation(itemposition.Exchange_no, itemposition.StockCode);
                                    if (quto != null)
                                    {
                                        itemposition.Last_price = ((double)quto.stockData.NewPrice) / ((double)quto.stockData.PriceUnit);
                                        if (quto.stockData.NewPrice <= 0)
                                        {
                                            itemposition.Last_price = ((double)quto.stockData.PrevClose) / ((double)quto.stockData.PriceUnit);
                                        }
                                        itemposition.UpdateHolding();
                                    }
                                    else
                                    {
                                        if (itemposition.Exchange_no == (int)Exchange.SSE || itemposition.Exchange_no == (int)Exchange.SZE || itemposition.Exchange_no == (int)Exchange.HKExt
                                            || itemposition.Exchange_no == (int)Exchange.HK || itemposition.Exchange_no == (int)Exchange.SGE)
                                        {
                                            MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + "无法获取行情", 0, 0, null, null, false);
                                        }
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + ":已停牌", 0, 0, null, null, false);
                            }
                        }
                        else
                        {
                            MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + ":无法获取该证券信息", 0, 0, null, null, false);
                        }

                        long orderQty = 0;
                        if (accountposition != null)
                        {
                            // The gap between the target quantity and the target's holding, cast
                            // to long, which truncates toward zero. Base 10,000, ratio 50 and a
                            // target holding of 3,200 give 1,800 to buy; a holding of 6,000 gives
                            // -1,000 to sell; 1,800.7 becomes 1,800.
                            orderQty = (long)((itemposition.Current_qty * RatioValue / 100) - accountposition.Current_qty);
                        }
                        else
                        {
                            orderQty = (long)(itemposition.Current_qty * RatioValue / 100);
                        }
                        StockCommandInfoRsp commandinfo = new StockCommandInfoRsp();
                        // Lot size used for rounding. A Min_Qty of 0 falls back to 100.
                        commandinfo.MinUnit = itemposition.Min_Qty == 0 ? 100 : itemposition.Min_Qty;
                        string paramstr;
                        if (orderQty > 0)
                        {
                            // Buy path: round to lots, apply the STAR minimum check, and drop the
                            // row if nothing is left.
                            bool IsStar = ContractCodeCenter.IsSTARMarketCode(itemposition.Exchange_no, itemposition.StockCode);
                            orderQty = BuyZeroDeal(orderQty, commandinfo.MinUnit,IsStar);
                            if (IsStar==true)
                            {
                                orderQty = KcbBuyCheck(itemposition, orderQty);
                                
                            }
                            if (orderQty <= 0)
                                continue;
                            commandinfo.Product_Name = account.Product_Name;
                            commandinfo.Exch_group_name = account.ExchGroupName;
                            commandinfo.Command_dir = (int)YesOrNo.Yes;
                            commandinfo.StockCode = itemposition.StockCode;
                            commandinfo.StockName = itemposition.StockName;
                            commandinfo.StockCodeNo = itemposition.StockCodeNo;
                            // HK and HKExt rows are labelled HKD; other rows keep the base
                            // position's currency.
                            commandinfo.ExchCrncyType = itemposition.Exchange_no == (int)Exchange.HKExt || itemposition.Exchange_no == (int)Exchange.HK ? "HKD" : itemposition.CurrencyType;
                            commandinfo.Command_qty = orderQty;
                            commandinfo.Product_No = account.Product_No;
                            commandinfo.Exch_group_No = account.Exch_group_No;
                            commandinfo.AssetAccoNo = account.AssetAccoNo;
                            commandinfo.Exchange_no = itemposition.Exchange_no;
                            // Limit_price follows the chosen buy price type and is 0 for type 99
                            // or when there is no quote. LimitActualPrice then falls back to type
                            // 0, so a row without a limit still carries an amount for the filters
                            // and the confirmation totals.
                            commandinfo.Limit_price = GetCommandPriceByConfig(commandinfo.StockCodeNo, commandinfo.Exchange_no, this.BuyPriceType.ParamTag, quto);
                            commandinfo.LimitActualPrice = commandinfo.Limit_price < 0.00001 ? GetCommandPriceByConfig(commandinfo.StockCodeNo, commandinfo.Exchange_no, 0, quto) : commandinfo.Limit_price;
                            commandinfo.Command_amt = commandinfo.Command_qty * commandinfo.LimitActualPrice;
                            // OperatorInfo.OperatorNo is read only when an executor is required.
                            commandinfo.Command_executor = ConfigDataCenter.IsCommandNeedTrader ? this.OperatorInfo.OperatorNo : 0;
                        }
                        else
                        {
                            // Sell path: only when the target holds the security and the gap is
                            // negative. A gap of exactly zero produces no row.
                            if (orderQty >= 0 || accountposition == null)
                                continue;

                            bool IsStar = ContractCodeCenter.IsSTARMarketCode(itemposition.Exchange_no, itemposition.StockCode);
                            // The rounding check receives the target's position, so its
                            // snap-to-available rule compares against the target's
                            // Command_available_qty.
                            var targetposition = new StockPositionInfo(accountposition);
                            orderQty = SellZeroDeal(Math.Abs(orderQty), commandinfo.MinUnit, targetposition, true);
                            if (IsStar == true)
                            {
                                // STAR sells are further adjusted against KCBMin_Qty using the
                                // same copy of the target position.
                                orderQty = KCBSellCheck(targetposition, orderQty, commandinfo);

                            }
                            // A sell that rounds down to zero is dropped here, before the cap
                            // below.
                            if (orderQty <= 0)
                                continue;
                            commandinfo.Product_Name = account.Product_Name;
                            commandinfo.Exch_group_name = account.ExchGroupName;
                            commandinfo.Command_dir = (int)YesOrNo.No;
                            commandinfo.StockCode = itemposition.StockCode;
                            commandinfo.StockName = itemposition.StockName;
                            commandinfo.StockCodeNo = itemposition.StockCodeNo;
                            commandinfo.ExchCrncyType = itemposition.Exchange_no == (int)Exchange.HKExt || itemposition.Exchange_no == (int)Exchange.HK ? "HKD" : itemposition.CurrencyType;
                            long tempcommandQty = Math.Abs(orderQty);
                            // The sell is capped at what the target can actually sell, then cut to
                            // whole MinUnit lots. This can bring it below the rounded figure, or
                            // down to 0.
                            if (tempcommandQty > accountposition.Command_available_qty)
                            {

                                tempcommandQty = (long)accountposition.Command_available_qty;
                            }
                            // Truncation here uses MinUnit, which holds the 100 default when
                            // Min_Qty is 0.
                            tempcommandQty = (tempcommandQty / commandinfo.MinUnit) * commandinfo.MinUnit;
                            commandinfo.Command_qty = tempcommandQty;
                            commandinfo.Product_No = account.Product_No;
                            commandinfo.Exch_group_No = account.Exch_group_No;
                            commandinfo.AssetAccoNo = account.AssetAccoNo;
                            commandinfo.Exchange_no = itemposition.Exchange_no;
                            // Sell rows are priced with SellPriceType, with the same type 0
                            // fallback for the amount.
                            commandinfo.Limit_price = GetCommandPriceByConfig(commandinfo.StockCodeNo, commandinfo.Exchange_no, this.SellPriceType.ParamTag, quto);
                            commandinfo.LimitActualPrice = commandinfo.Limit_price < 0.00001 ? GetCommandPriceByConfig(commandinfo.StockCodeNo, commandinfo.Exchange_no, 0, quto) : commandinfo.Limit_price;
                            commandinfo.Command_amt = commandinfo.Command_qty * commandinfo.LimitActualPrice;
                            commandinfo.Command_executor = ConfigDataCenter.IsCommandNeedTrader ? this.OperatorInfo.OperatorNo : 0;
                        }
                        // Filters run on the finished row: an amount below the minimum, a share of
                        // NAV below the threshold, or an HK exchange. A filtered row is neither
                        // logged nor added.
                        if (IsFiliterAmt && commandinfo.Command_amt < FiliterAmt)
                            continue;
                        if (IsFiliterNAVRate && (commandinfo.Command_amt / account.NAV) < FiliterNAVRate / 100)
                            continue;
                        if (IsFiliterHKOrder && (commandinfo.Exchange_no == (int)Exchange.HKExt || commandinfo.Exchange_no == (int)Exchange.HK))
                            continue;
                        // Logs the account, its NAV, the base's current and opening quantities and
                        // the ratio for each kept row.
                        paramstr = JSONHelper.CommandParamToJSON(null, account.ToAccouString(), account.NAV
                            , itemposition.Current_qty, itemposition.Begin_qty, account.AvailableCommand
                            , orderQty > 0 ? "买入" : "卖出", "持仓比例", RatioValue.ToString(), "%");
                        LogHelper.Logger.Info("基准篮子指令:" + paramstr + "[" + itemposition.StockCode + "]");
                        // Str_Temp ties every row to its target's index. SendCommandInfo passes
                        // the first row's value as the request's StrTag, and the reply callback
                        // finds rows by that tag.
                        commandinfo.Str_Temp = accountNo.ToString();
                        resultinfo.Add(commandinfo);
                    }
                }
                // Second pass for this target, over its Invest_type 1 holdings. The Where is
                // deferred, so it is evaluated again by Count() below.
                var GranUncompletedorders = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfoLocked().Where(p => p.Product_No == account.Product_No && p.Exch_group_No == account.Exch_group_No && p.AssetAccoNo == account.AssetAccoNo && p.Invest_type == 1);
                var tempList = new List<StockPositionInfo>();
                foreach (var tempitem in GranUncompletedorders)
                {
                    // Keeps only holdings whose code is absent from the base positions and whose
                    // Stock_type is not excluded, copying each one into tempList.
                    if (positions.FirstOrDefault(p => p.StockCodeNo == tempitem.StockCodeNo) == null && tempitem.Stock_type != 27 && tempitem.Stock_type != 2 && tempitem.Stock_type != 26 && tempitem.Stock_type != 32
                        && tempitem.Stock_type != 30 && tempitem.Stock_type != 57)
                    {
                        tempList.Add(new StockPositionInfo(tempitem));
                    }

                }
                // Skips the clearing pass when the target has no Invest_type 1 holding or none of
                // them qualifies.
                if (GranUncompletedorders != null && GranUncompletedorders.Count() != 0 && tempList.Count != 0)
                {

                    foreach (var tempitem in tempList)
                    {
                        QuotationData quto = null;
                        var code = DataToNoMap.Instance.GetStockCodeByNo(tempitem.StockCodeNo);
                        if (code != null)
                        {
                            if (code.StopStatus != "2")
                            {
                                // Quotes are sought only for SSE, SZE, HKExt, HK and SGE. Holdings
                                // on other exchanges, and codes that are unknown or have
                                // StopStatus "2", continue without a quote, so their prices
                                // resolve to 0. A failed lookup on one of the listed exchanges
                                // skips the holding.
                                if (tempitem.Exchange_no == (int)Exchange.SSE || tempitem.Exchange_no == (int)Exchange.SZE || tempitem.Exchange_no == (int)Exchange.HKExt
                                    || tempitem.Exchange_no == (int)Exchange.HK || tempitem.Exchange_no == (int)Exchange.SGE)
                                {
                                    quto = QuotationDataCenter.Instance.GetLastQuotation(tempitem.StockCodeNo, tempitem.Exchange_no, tempitem.StockCode);
                                    if (quto == null)
                                    {
                                        quto = QuotationDataCenter.Instance.SyncRequestStockQuotation(tempitem.Exchange_no, tempitem.StockCode);
                                        if (quto == null)
                                        {
                                            MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + "无法获取行情", 0, 0, null, null, false);
                                            continue;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + "：已停牌", 0, 0, null, null, false);
                            }
                        }
                        else
                        {
                            MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + "：无法获取证券信息", 0, 0, null, null, false);
                        }
                        StockCommandInfoRsp commandinfo = new StockCommandInfoRsp();
                        commandinfo.MinUnit = tempitem.Min_Qty == 0 ? 100 : tempitem.Min_Qty;
                        commandinfo.Product_Name = account.Product_Name;
                        commandinfo.Exch_group_name = account.ExchGroupName;
                        // Clearing rows are always sells.
                        commandinfo.Command_dir = (int)YesOrNo.No;
                        commandinfo.StockCode = tempitem.StockCode;
                        commandinfo.StockName = tempitem.StockName;
                        commandinfo.StockCodeNo = tempitem.StockCodeNo;
                        // The liquidation sells the current holding, capped at the available
                        // quantity and truncated to whole MinUnit lots. Anything under one lot is
                        // left alone.
                        long tempcommandQty = (long)tempitem.Current_qty;
                        if (tempcommandQty > tempitem.Command_available_qty)
                        {

                            tempcommandQty =(long)tempitem.Command_available_qty;
                        }
                        tempcommandQty = (tempcommandQty / commandinfo.MinUnit) * commandinfo.MinUnit;
                        // Example: a holding of 1,250, all of it available, with a lot of 100
                        // gives 1,200; a holding of 80 gives 0 and no row.
                        if (tempcommandQty >= commandinfo.MinUnit)
                        {
                            commandinfo.Command_qty = tempcommandQty;
                            commandinfo.Product_No = account.Product_No;
                            commandinfo.Exch_group_No = account.Exch_group_No;
                            commandinfo.AssetAccoNo = account.AssetAccoNo;
                            commandinfo.Exchange_no = tempitem.Exchange_no;
                            // Priced with SellPriceType, and LimitActualPrice falls back to type 0
                            // as in the first pass.
                            commandinfo.Limit_price = GetCommandPriceByConfig(commandinfo.StockCodeNo, commandinfo.Exchange_no, this.SellPriceType.ParamTag, quto);
                            commandinfo.LimitActualPrice = commandinfo.Limit_price < 0.00001 ? GetCommandPriceByConfig(commandinfo.StockCodeNo, commandinfo.Exchange_no, 0, quto) : commandinfo.Limit_price;
                            commandinfo.Command_amt = commandinfo.Command_qty * commandinfo.LimitActualPrice;
                            commandinfo.Command_executor = ConfigDataCenter.IsCommandNeedTrader ? this.OperatorInfo.OperatorNo : 0;
                            if (IsFiliterAmt && commandinfo.Command_amt < FiliterAmt)
                                continue;
                            if (IsFiliterNAVRate && (commandinfo.Command_amt / account.NAV) < FiliterNAVRate / 100)
                                continue;
                            if (IsFiliterHKOrder && (commandinfo.Exchange_no == (int)Exchange.HKExt || commandinfo.Exchange_no == (int)Exchange.HK))
                                continue;
                            var buyparam = JSONHelper.CommandParamToJSON("NULL", account.ToAccouString(), account.NAV
                                   , tempitem.Current_qty, tempitem.Begin_qty, account.AvailableCommand
                                   , tempcommandQty > 0 ? "买入" : "卖出", "绝对数量", commandinfo.Order_qty.ToString(), "股"
                                   , "", commandinfo.Limit_price, commandinfo.Limit_price);
                            LogHelper.Logger.Info("基准篮子指令:" + buyparam + "[" + commandinfo.StockCode + "]");
                            commandinfo.Str_Temp = accountNo.ToString();
                            resultinfo.Add(commandinfo);
                        }
                    }
                }
                // Advances the index after both passes, so the next target's rows get a different
                // Str_Temp.
                accountNo = accountNo + 1;
            }
            return resultinfo;
        }

        /// <summary>
        /// 按照期初持仓数量
        /// </summary>
        /// <param name="accounts"></param>
        /// <param name="positions"></param>
        /// <param name="RatioValue"></param>
        /// <returns></returns>
        private List<StockCommandInfoRsp> CalcAccountByBeginPositionQty(List<AccountModel> accounts, List<StockPositionInfo> positions, double RatioValue)
        {
            // Same two-pass structure as CalcAccountByPositionQty. The only difference in the
            // first pass is that the base's Begin_qty is scaled instead of Current_qty, while the
            // target is still compared on Current_qty.
            List<StockCommandInfoRsp> resultinfo = new List<StockCommandInfoRsp>();
            int accountNo = 0;
            foreach (var account in accounts)
            {

                foreach (var itemposition in positions)
                {
                    if (itemposition.Stock_type != 27 && itemposition.Stock_type != 2 && itemposition.Stock_type != 26 && itemposition.Stock_type != 32
                        && itemposition.Stock_type != 32 && itemposition.Stock_type != 30 && itemposition.Stock_type != 57)
                    {
                        var accountposition = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfoLocked().FirstOrDefault(p => p.Product_No == account.Product_No && p.Exch_group_No == account.Exch_group_No
                            && p.AssetAccoNo == account.AssetAccoNo && p.StockCodeNo == itemposition.StockCodeNo);
                        QuotationData quto = null;
                        var code = DataToNoMap.Instance.GetStockCodeByNo(itemposition.StockCodeNo);
                        // Quote handling matches the current-quantity mode: unknown codes or
                        // StopStatus "2" are logged and continue without a quote, while a failed
                        // lookup skips the position.
                        if (code != null)
                        {
                            if (code.StopStatus != "2")
                            {
                                quto = QuotationDataCenter.Instance.GetLastQuotation(itemposition.StockCodeNo, itemposition.Exchange_no, itemposition.StockCode);
                                if (quto != null)
                                {
                                    itemposition.Last_price = ((double)quto.stockData.NewPrice) / ((double)quto.stockData.PriceUnit);
                                    if (quto.stockData.NewPrice <= 0)
                                    {
                                        itemposition.Last_price = ((double)quto.stockData.PrevClose) / ((double)quto.stockData.PriceUnit);
                                    }

                                    itemposition.UpdateHolding();
                                }
                                else
                                {
                                    quto = QuotationDataCenter.Instance.SyncRequestStockQuotation(itemposition.Exchange_no, itemposition.StockCode);
                                    if (quto != null)
                                    {
                                        itemposition.Last_price = ((double)quto.stockData.NewPrice) / ((double)quto.stockData.PriceUnit);
                                        if (quto.stockData.NewPrice <= 0)
                                        {
                                            itemposition.Last_price = ((double)quto.stockData.PrevClose) / ((double)quto.stockData.PriceUnit);
                                        }
                                        itemposition.UpdateHolding();
                                    }
                                    else
                                    {
                                        if (itemposition.Exchange_no == (int)Exchange.SSE || itemposition.Exchange_no == (int)Exchange.SZE || itemposition.Exchange_no == (int)Exchange.HKExt
                                            || itemposition.Exchange_no == (int)Exchange.HK || itemposition.Exchange_no == (int)Exchange.SGE)
                                        {
                                            MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + "无法获取行情", 0, 0, null, null, false);
                                        }
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + ":已停牌", 0, 0, null, null, false);
                            }
                        }
                        else
                        {
                            MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + "无法获取该证券信息", 0, 0, null, null, false);
                        }

                        long orderQty = 0;
                        if (accountposition != null)
                        {
                            // Example: the base opened with 8,000, the ratio is 50 and the target
                            // now holds 3,000, so 4,000 - 3,000 gives 1,000 to buy, even if the
                            // base has traded since.
                            orderQty = (long)((itemposition.Begin_qty * RatioValue / 100) - accountposition.Current_qty);
                        }
                        else
                        {
                            orderQty = (long)(itemposition.Begin_qty * RatioValue / 100);
                        }
                        StockCommandInfoRsp orderitem = new StockCommandInfoRsp();
                        orderitem.MinUnit = itemposition.Min_Qty == 0 ? 100 : itemposition.Min_Qty;
                        string paramstr;
                        if (orderQty > 0)
                        {

                            // Buy rounding and the STAR minimum check work as in the
                            // current-quantity mode.
                            bool IsStar = ContractCodeCenter.IsSTARMarketCode(itemposition.Exchange_no, itemposition.StockCode);
                            orderQty = BuyZeroDeal(orderQty, orderitem.MinUnit,IsStar);
                            if (IsStar == true)
                            {
                                orderQty = KcbBuyCheck(itemposition, orderQty);

                            }
                            if (orderQty <= 0)
                                continue;
                            orderitem.Product_Name = account.Product_Name;
                            orderitem.Exch_group_name = account.ExchGroupName;
                            orderitem.Command_dir = (int)YesOrNo.Yes;
                            orderitem.StockCode = itemposition.StockCode;
                            orderitem.StockName = itemposition.StockName;
                            orderitem.StockCodeNo = itemposition.StockCodeNo;
                            orderitem.ExchCrncyType = itemposition.Exchange_no == (int)Exchange.HKExt || itemposition.Exchange_no == (int)Exchange.HK ? "HKD" : itemposition.CurrencyType;
                            orderitem.Command_qty = orderQty;
                            orderitem.Product_No = account.Product_No;
                            orderitem.Exch_group_No = account.Exch_group_No;
                            orderitem.AssetAccoNo = account.AssetAccoNo;
                            orderitem.Exchange_no = itemposition.Exchange_no;
                            orderitem.Limit_price = GetCommandPriceByConfig(orderitem.StockCodeNo, orderitem.Exchange_no, this.BuyPriceType.ParamTag, quto);
                            orderitem.LimitActualPrice = orderitem.Limit_price < 0.00001 ? GetCommandPriceByConfig(orderitem.StockCodeNo, orderitem.Exchange_no, 0, quto) : orderitem.Limit_price;
                            orderitem.Command_amt = orderitem.Command_qty * orderitem.LimitActualPrice;
                            orderitem.Command_executor = ConfigDataCenter.IsCommandNeedTrader ? this.OperatorInfo.OperatorNo : 0;
                        }
                        else
                        {
                            // Sell only when the target holds the security. The copy passed to
                            // SellZeroDeal lets it snap to the target's available quantity.
                            if (orderQty >= 0 || accountposition == null)
                                continue;

                            bool IsStar = ContractCodeCenter.IsSTARMarketCode(itemposition.Exchange_no, itemposition.StockCode);
                            var targetposition = new StockPositionInfo(accountposition);
                            orderQty = SellZeroDeal(Math.Abs(orderQty), orderitem.MinUnit, targetposition, true);
                            if (IsStar == true)
                            {
                                orderQty = KCBSellCheck(targetposition, orderQty, orderitem);

                            }

                            if (orderQty <= 0)
                                continue;
                            orderitem.Product_Name = account.Product_Name;
                            orderitem.Exch_group_name = account.ExchGroupName;
                            orderitem.Command_dir = (int)YesOrNo.No;
                            orderitem.StockCode = itemposition.StockCode;
                            orderitem.StockName = itemposition.StockName;
                            orderitem.StockCodeNo = itemposition.StockCodeNo;
                            orderitem.ExchCrncyType = itemposition.Exchange_no == (int)Exchange.HKExt || itemposition.Exchange_no == (int)Exchange.HK ? "HKD" : itemposition.CurrencyType;
                            // Capped at the target's available quantity, then truncated to lots,
                            // as in the current-quantity mode.
                            long tempcommandQty = Math.Abs(orderQty);
                            if (tempcommandQty > accountposition.Command_available_qty)
                            {

                                tempcommandQty = (long)accountposition.Command_available_qty;
                            }
                            tempcommandQty = (tempcommandQty / orderitem.MinUnit) * orderitem.MinUnit;
                            orderitem.Command_qty = tempcommandQty;
                            orderitem.Product_No = account.Product_No;
                            orderitem.Exch_group_No = account.Exch_group_No;
                            orderitem.AssetAccoNo = account.AssetAccoNo;
                            orderitem.Exchange_no = itemposition.Exchange_no;
                            orderitem.Limit_price = GetCommandPriceByConfig(orderitem.StockCodeNo, orderitem.Exchange_no, this.SellPriceType.ParamTag, quto);
                            orderitem.LimitActualPrice = orderitem.Limit_price < 0.00001 ? GetCommandPriceByConfig(orderitem.StockCodeNo, orderitem.Exchange_no, 0, quto) : orderitem.Limit_price;
                            orderitem.Command_amt = orderitem.Command_qty * orderitem.LimitActualPrice;
                            orderitem.Command_executor = ConfigDataCenter.IsCommandNeedTrader ? this.OperatorInfo.OperatorNo : 0;
                        }
                        // The same three filters; the NAV share is measured against account.NAV.
                        if (IsFiliterAmt && orderitem.Command_amt < FiliterAmt)
                            continue;
                        if (IsFiliterNAVRate && (orderitem.Command_amt / account.NAV) < FiliterNAVRate / 100)
                            continue;
                        if (IsFiliterHKOrder && (orderitem.Exchange_no == (int)Exchange.HKExt || orderitem.Exchange_no == (int)Exchange.HK))
                            continue;
                        // Logged with the opening-ratio label and the limit price.
                        paramstr = JSONHelper.CommandParamToJSON(null, account.ToAccouString(), account.NAV
                            , itemposition.Current_qty, itemposition.Begin_qty, account.AvailableCommand
                            , orderQty > 0 ? "买入" : "卖出", "期初数量比例", RatioValue.ToString(), "%"
                            , "", orderitem.Limit_price, orderitem.Limit_price);
                        LogHelper.Logger.Info("基准篮子指令:" + paramstr + "[" + itemposition.StockCode + "]");
                        // Tagged with the target's index for reply matching.
                        orderitem.Str_Temp = accountNo.ToString();
                        resultinfo.Add(orderitem);
                    }
                }
                // Clearing pass identical to the current-quantity mode: the target's Invest_type 1
                // holdings that are not among the base positions are sold down to whole lots.
                var GranUncompletedorders = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfoLocked().Where(p => p.Product_No == account.Product_No && p.Exch_group_No == account.Exch_group_No && p.AssetAccoNo == account.AssetAccoNo && p.Invest_type == 1);
                var tempList = new List<StockPositionInfo>();
                foreach (var tempitem in GranUncompletedorders)
                {
                    if (tempitem.Stock_type != 27 && tempitem.Stock_type != 2 && tempitem.Stock_type != 26 && tempitem.Stock_type != 32
                        && tempitem.Stock_type != 30 && tempitem.Stock_type != 57 && positions.FirstOrDefault(p => p.StockCodeNo == tempitem.StockCodeNo) == null)
                    {
                        tempList.Add(new StockPositionInfo(tempitem));
                    }

                }
                if (GranUncompletedorders != null && GranUncompletedorders.Count() != 0 && tempList.Count != 0)
                {

                    foreach (var tempitem in tempList)
                    {
                        QuotationData quto = null;
                        var code = DataToNoMap.Instance.GetStockCodeByNo(tempitem.StockCodeNo);
                        if (code != null)
                        {
                            if (code.StopStatus != "2")
                            {
                                if (tempitem.Exchange_no == (int)Exchange.SSE || tempitem.Exchange_no == (int)Exchange.SZE || tempitem.Exchange_no == (int)Exchange.HKExt
                                    || tempitem.Exchange_no == (int)Exchange.HK || tempitem.Exchange_no == (int)Exchange.SGE)
                                {
                                    quto = QuotationDataCenter.Instance.GetLastQuotation(tempitem.StockCodeNo, tempitem.Exchange_no, tempitem.StockCode);
                                    if (quto == null)
                                    {
                                        quto = QuotationDataCenter.Instance.SyncRequestStockQuotation(tempitem.Exchange_no, tempitem.StockCode);
                                        if (quto == null)
                                        {
                                            MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + "无法获取行情", 0, 0, null, null, false);
                                            continue;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + ":已停牌", 0, 0, null, null, false);
                            }
                        }
                        else
                        {
                            MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + ":无法获取证券信息", 0, 0, null, null, false);
                        }
                        StockCommandInfoRsp commandinfo = new StockCommandInfoRsp();
                        commandinfo.MinUnit = tempitem.Min_Qty == 0 ? 100 : tempitem.Min_Qty;
                        commandinfo.Product_Name = account.Product_Name;
                        commandinfo.Exch_group_name = account.ExchGroupName;
                        commandinfo.Command_dir = (int)YesOrNo.No;
                        commandinfo.StockCode = tempitem.StockCode;
                        commandinfo.StockName = tempitem.StockName;
                        commandinfo.StockCodeNo = tempitem.StockCodeNo;
                        // Sells the current holding, capped at the available quantity and
                        // truncated to lots; nothing is sold when less than one lot remains.
                        long tempcommandQty = (long)tempitem.Current_qty;
                        if (tempcommandQty > tempitem.Command_available_qty)
                        {

                            tempcommandQty = (long)tempitem.Command_available_qty;
                        }
                        tempcommandQty = (tempcommandQty / commandinfo.MinUnit) * commandinfo.MinUnit;
                        if (tempcommandQty >= commandinfo.MinUnit)
                        {
                            commandinfo.Command_qty = tempcommandQty;
                            commandinfo.Product_No = account.Product_No;
                            commandinfo.Exch_group_No = account.Exch_group_No;
                            commandinfo.AssetAccoNo = account.AssetAccoNo;
                            commandinfo.Exchange_no = tempitem.Exchange_no;
                            commandinfo.Limit_price = GetCommandPriceByConfig(commandinfo.StockCodeNo, commandinfo.Exchange_no, this.SellPriceType.ParamTag, quto);
                            commandinfo.LimitActualPrice = commandinfo.Limit_price < 0.00001 ? GetCommandPriceByConfig(commandinfo.StockCodeNo, commandinfo.Exchange_no, 0, quto) : commandinfo.Limit_price;
                            commandinfo.Command_amt = commandinfo.Command_qty * commandinfo.LimitActualPrice;
                            commandinfo.Command_executor = ConfigDataCenter.IsCommandNeedTrader ? this.OperatorInfo.OperatorNo : 0;
                            if (IsFiliterAmt && commandinfo.Command_amt < FiliterAmt)
                                continue;
                            if (IsFiliterNAVRate && (commandinfo.Command_amt / account.NAV) < FiliterNAVRate / 100)
                                continue;
                            if (IsFiliterHKOrder && (commandinfo.Exchange_no == (int)Exchange.HKExt || commandinfo.Exchange_no == (int)Exchange.HK))
                                continue;
                            var buyparam = JSONHelper.CommandParamToJSON("NULL", account.ToAccouString(), account.NAV
                                   , tempitem.Current_qty, tempitem.Begin_qty, account.AvailableCommand
                                   , tempcommandQty > 0 ? "买入" : "卖出", "绝对数量", commandinfo.Order_qty.ToString(), "股"
                                   , "", commandinfo.Limit_price, commandinfo.Limit_price);
                            LogHelper.Logger.Info("基准篮子指令:" + buyparam + "[" + commandinfo.StockCode + "]");
                            commandinfo.Str_Temp = accountNo.ToString();
                            resultinfo.Add(commandinfo);
                        }
                    }
                }
                // One index step per target, after both passes.
                accountNo = accountNo + 1;
            }
            return resultinfo;
        }

        /// <summary>
        /// 按照净值比例执行指令
        /// </summary>
        /// <param name="accounts"></param>
        /// <param name="positions"></param>
        /// <param name="RatioValue"></param>
        /// <returns></returns>
        private List<StockCommandInfoRsp> CalcAccountByNavRatio(List<AccountModel> accounts, List<StockPositionInfo> positions,int navFlag,double RatioValue)
        {

            // Sizes each target by value share. The base holding amount, converted with
            // GetAvgRate, is scaled by the ratio and by the target NAV over the base NAV, then
            // turned into shares at the base's Calc_Price. With no positions, it returns an empty
            // list without reading any account.
            List<StockCommandInfoRsp> SendOrderInfoList = new List<StockCommandInfoRsp>();
            int accountNo = 0;
            if(positions.Count>0)
            {
                // The base account is the one matching the first position's asset account,
                // exchange group and product. Every position is scaled against that one account's
                // NAV.
                var baseAccount = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().FirstOrDefault(p => p.AssetAccoNo == positions.FirstOrDefault().AssetAccoNo && p.Exch_group_No == positions.FirstOrDefault().Exch_group_No
                            && p.Product_No == positions.FirstOrDefault().Product_No);
                var basenav = baseAccount.NAV;
                // With navFlag 2, the base side uses Pd_Nav.
                if(navFlag==2)
                {
                    basenav = baseAccount.Pd_Nav;
                }
            foreach (var account in accounts)
            {
                   
                    // The same navFlag picks NAV or Pd_Nav for each target, so both sides of the
                    // ratio use the same measure.
                    var accountnav = account.NAV;
                    if (navFlag == 2)
                    {
                        accountnav = account.Pd_Nav;
                    }
                    foreach (var itemposition in positions)
                {
                    // Same excluded Stock_type set as the other modes.
                    if (itemposition.Stock_type != 27 && itemposition.Stock_type != 2 && itemposition.Stock_type != 26 && itemposition.Stock_type != 32
                        && itemposition.Stock_type != 30 && itemposition.Stock_type != 57)
                    {
                        // The target's holding of this security; null allows only a buy.
                        var destinationItem = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfoLocked().FirstOrDefault(p => p.Product_No == account.Product_No && p.Exch_group_No == account.Exch_group_No
                            && p.AssetAccoNo == account.AssetAccoNo && p.StockCodeNo == itemposition.StockCodeNo);

                        QuotationData quto = null;
                        var code = DataToNoMap.Instance.GetStockCodeByNo(itemposition.StockCodeNo);
                        if (code != null)
                        {
                            // Same quote lookup and fallbacks as the quantity modes. Here the
                            // refreshed Last_price also feeds the holding amount computed below.
                            if (code.StopStatus != "2")
                            {
                                quto = QuotationDataCenter.Instance.GetLastQuotation(itemposition.StockCodeNo, itemposition.Exchange_no, itemposition.StockCode);
                                if (quto != null)
                                {
                                    itemposition.Last_price = ((double)quto.stockData.NewPrice) / ((double)quto.stockData.PriceUnit);
                                    if (quto.stockData.NewPrice <= 0)
                                    {
                                        itemposition.Last_price = ((double)quto.stockData.PrevClose) / ((double)quto.stockData.PriceUnit);
                                    }
                                    itemposition.UpdateHolding();
                                }
                                else
                                {
                                    quto = QuotationDataCenter.Instance.SyncRequestStockQuotation(itemposition.Exchange_no, itemposition.StockCode);
                                    if (quto != null)
                                    {
                                        itemposition.Last_price = ((double)quto.stockData.NewPrice) / ((double)quto.stockData.PriceUnit);
                                        if (quto.stockData.NewPrice <= 0)
                                        {
                                            itemposition.Last_price = ((double)quto.stockData.PrevClose) / ((double)quto.stockData.PriceUnit);
                                        }
                                        itemposition.UpdateHolding();
                                    }
                                    else
                                    {
                                        if (itemposition.Exchange_no == (int)Exchange.SSE || itemposition.Exchange_no == (int)Exchange.SZE || itemposition.Exchange_no == (int)Exchange.HKExt
                                            || itemposition.Exchange_no == (int)Exchange.HK || itemposition.Exchange_no == (int)Exchange.SGE)
                                        {
                                            MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + "无法获取行情", 0, 0, null, null, false);
                                        }
                                        continue;
                                    }
                                }

                            }
                            else
                            {
                                MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + ":已停牌", 0, 0, null, null, false);
                            }
                        }
                        else
                        {
                            MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + ":无法获取证券信息", 0, 0, null, null, false);
                        }

                        // Holding values are recomputed through the HK routine for HK and HKExt
                        // and through the general one otherwise, before Holding_amt is read.
                        if (itemposition.Exchange_no == (int)Exchange.HKExt || itemposition.Exchange_no == (int)Exchange.HK)
                        {
                            itemposition.CalculateHoldPandlHK();
                        }
                        else
                        {
                            itemposition.CalculateHoldPandl();
                        }
                            var holdAmt = itemposition.Holding_amt;
                            // The first assignment is overwritten; only the rate-converted amount
                            // is used.
                            holdAmt = itemposition.Holding_amt * HKRateDC.Ins.GetAvgRate(itemposition.Exchange_no);
                        long orderQty = 0;
                        if(destinationItem!=null)
                        {
                            // Example: holdAmt 1,000,000, ratio 100, target NAV 5,000,000, base
                            // NAV 10,000,000 and Calc_Price 10 give 1,000,000 x 100 x 5,000,000 /
                            // (10,000,000 x 100 x 10) = 50,000 shares, so a target holding 20,000
                            // buys 30,000. A Calc_Price under 0.00001 leaves orderQty at 0, and
                            // the position yields no row.
                            if(itemposition.Calc_Price>=0.00001)
                                orderQty = (long)((holdAmt*RatioValue * accountnav) / (basenav * 100 * itemposition.Calc_Price) - destinationItem.Current_qty);
                        }
                        else
                        {
                            // Without a target holding, the whole scaled quantity is a buy.
                            if(itemposition.Calc_Price >= 0.00001)
                            orderQty = (long)(holdAmt * RatioValue * accountnav / (basenav * 100 * itemposition.Calc_Price));
                        }
                        StockCommandInfoRsp commandinfo = new StockCommandInfoRsp();
                        commandinfo.MinUnit = itemposition.Min_Qty == 0 ? 100 : itemposition.Min_Qty;
                        string paramstr;
                        if (orderQty > 0)
                        {
                                // Buy rounding and the STAR minimum check work as in the quantity
                                // modes.
                                bool IsStar = ContractCodeCenter.IsSTARMarketCode(itemposition.Exchange_no, itemposition.StockCode);
                                orderQty = BuyZeroDeal(orderQty, commandinfo.MinUnit, IsStar);
                                if (IsStar == true)
                                {
                                    orderQty = KcbBuyCheck(itemposition, orderQty);

                                }
                                if (orderQty <= 0)
                                    continue;
                            commandinfo.Product_Name = account.Product_Name;
                            commandinfo.Exch_group_name = account.ExchGroupName;
                            commandinfo.Command_dir = (int)YesOrNo.Yes;
                            commandinfo.StockCode = itemposition.StockCode;
                            commandinfo.StockName = itemposition.StockName;
                            commandinfo.StockCodeNo = itemposition.StockCodeNo;
                            commandinfo.ExchCrncyType = itemposition.Exchange_no == (int)Exchange.HKExt || itemposition.Exchange_no == (int)Exchange.HK ? "HKD" : itemposition.CurrencyType;
                            commandinfo.Command_qty = orderQty;
                            commandinfo.Product_No = account.Product_No;
                            commandinfo.Exch_group_No = account.Exch_group_No;
                            commandinfo.AssetAccoNo = account.AssetAccoNo;
                            commandinfo.Exchange_no = itemposition.Exchange_no;
                            commandinfo.Limit_price = GetCommandPriceByConfig(commandinfo.StockCodeNo, commandinfo.Exchange_no, this.BuyPriceType.ParamTag, quto);
                            commandinfo.LimitActualPrice = commandinfo.Limit_price < 0.00001 ? GetCommandPriceByConfig(commandinfo.StockCodeNo, commandinfo.Exchange_no, 0, quto) : commandinfo.Limit_price;
                            commandinfo.Command_amt = commandinfo.Command_qty * commandinfo.LimitActualPrice;
                            commandinfo.Command_executor = ConfigDataCenter.IsCommandNeedTrader ? this.OperatorInfo.OperatorNo : 0;
                        }
                        else
                        {
                                // Sell only when the target holds the security and the scaled
                                // quantity is below its holding.
                                if (orderQty >= 0 || destinationItem==null)
                                    continue;

                                bool IsStar = ContractCodeCenter.IsSTARMarketCode(itemposition.Exchange_no, itemposition.StockCode);
                                var targetposition = new StockPositionInfo(destinationItem);
                                orderQty = SellZeroDeal(Math.Abs(orderQty), commandinfo.MinUnit, targetposition, true);
                                if (IsStar == true)
                                {
                                    orderQty = KCBSellCheck(targetposition, orderQty, commandinfo);

                                }


                                if (orderQty <= 0)
                                    continue;
                            commandinfo.Product_Name = account.Product_Name;
                            commandinfo.Exch_group_name = account.ExchGroupName;
                            commandinfo.Command_dir = (int)YesOrNo.No;
                            commandinfo.StockCode = itemposition.StockCode;
                            commandinfo.StockName = itemposition.StockName;
                            commandinfo.StockCodeNo = itemposition.StockCodeNo;
                            commandinfo.ExchCrncyType = itemposition.Exchange_no == (int)Exchange.HKExt || itemposition.Exchange_no == (int)Exchange.HK ? "HKD" : itemposition.CurrencyType;
                            long tempcommandQty = Math.Abs(orderQty);
                            // Capped at the target's available quantity, then truncated to lots.
                            if (tempcommandQty > destinationItem.Command_available_qty)
                            {

                                tempcommandQty = (long)destinationItem.Command_available_qty;
                            }
                            tempcommandQty = (tempcommandQty / commandinfo.MinUnit) * commandinfo.MinUnit;
                            commandinfo.Command_qty = tempcommandQty;
                            commandinfo.Product_No = account.Product_No;
                            commandinfo.Exch_group_No = account.Exch_group_No;
                            commandinfo.AssetAccoNo = account.AssetAccoNo;
                            commandinfo.Exchange_no = itemposition.Exchange_no;
                            commandinfo.Limit_price = GetCommandPriceByConfig(commandinfo.StockCodeNo, commandinfo.Exchange_no, this.SellPriceType.ParamTag, quto);
                            commandinfo.LimitActualPrice = commandinfo.Limit_price < 0.00001 ? GetCommandPriceByConfig(commandinfo.StockCodeNo, commandinfo.Exchange_no, 0, quto) : commandinfo.Limit_price;
                            commandinfo.Command_amt = commandinfo.Command_qty * commandinfo.LimitActualPrice;
                            commandinfo.Command_executor = ConfigDataCenter.IsCommandNeedTrader ? this.OperatorInfo.OperatorNo : 0;
                        }
                            // Same three filters. FiliterNAVRate is measured against account.NAV
                            // even when navFlag is 2.
                            if (IsFiliterAmt && commandinfo.Command_amt < FiliterAmt)
                                continue;
                            if (IsFiliterNAVRate && (commandinfo.Command_amt / account.NAV) < FiliterNAVRate / 100)
                                continue;
                            if (IsFiliterHKOrder && (commandinfo.Exchange_no == (int)Exchange.HKExt || commandinfo.Exchange_no == (int)Exchange.HK))
                                continue;
                            // Logged with the NAV-ratio label and the limit price.
                            paramstr = JSONHelper.CommandParamToJSON(null, account.ToAccouString(), account.NAV
                            , itemposition.Current_qty, itemposition.Begin_qty, account.AvailableCommand
                            , orderQty > 0 ? "买入" : "卖出", "净值比例", RatioValue.ToString(), "%"
                            , "", commandinfo.Limit_price, commandinfo.Limit_price);
                        LogHelper.Logger.Info("基准篮子指令:" + paramstr + "[" + itemposition.StockCode + "]");
                        commandinfo.Str_Temp = accountNo.ToString();
                        SendOrderInfoList.Add(commandinfo);
                    }
                }
                // Clearing pass identical to the quantity modes, for the target's Invest_type 1
                // holdings the base does not hold.
                var GranUncompletedorders = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfoLocked().Where(p => p.Product_No == account.Product_No && p.Exch_group_No == account.Exch_group_No && p.AssetAccoNo == account.AssetAccoNo && p.Invest_type == 1);
                var tempList = new List<StockPositionInfo>();
                foreach (var tempitem in GranUncompletedorders)
                {
                    if (positions.FirstOrDefault(p => p.StockCodeNo == tempitem.StockCodeNo) == null && tempitem.Stock_type != 27 && tempitem.Stock_type != 2 && tempitem.Stock_type != 26 && tempitem.Stock_type != 32
                        && tempitem.Stock_type != 30 && tempitem.Stock_type != 57)
                    {
                        tempList.Add(new StockPositionInfo(tempitem));
                    }

                }
                if (GranUncompletedorders != null && GranUncompletedorders.Count() != 0 && tempList.Count != 0)
                {

                    foreach (var tempitem in tempList)
                    {
                        QuotationData quto = null;
                        var code = DataToNoMap.Instance.GetStockCodeByNo(tempitem.StockCodeNo);
                        if (code != null)
                        {
                            if (code.StopStatus != "2")
                            {
                                if (tempitem.Exchange_no == (int)Exchange.SSE || tempitem.Exchange_no == (int)Exchange.SZE || tempitem.Exchange_no == (int)Exchange.HKExt
                                    || tempitem.Exchange_no == (int)Exchange.HK || tempitem.Exchange_no == (int)Exchange.SGE)
                                {
                                    quto = QuotationDataCenter.Instance.GetLastQuotation(tempitem.StockCodeNo, tempitem.Exchange_no, tempitem.StockCode);
                                    if (quto == null)
                                    {
                                        quto = QuotationDataCenter.Instance.SyncRequestStockQuotation(tempitem.Exchange_no, tempitem.StockCode);
                                        if (quto == null)
                                        {
                                            MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + "无法获取行情", 0, 0, null, null, false);
                                            continue;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + ":已停牌", 0, 0, null, null, false);
                            }
                        }
                        else
                        {
                            MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + ":无法获取证券信息", 0, 0, null, null, false);
                        }
                        StockCommandInfoRsp commandinfo = new StockCommandInfoRsp();
                        commandinfo.MinUnit = tempitem.Min_Qty == 0 ? 100 : tempitem.Min_Qty;
                        commandinfo.Product_Name = account.Product_Name;
                        commandinfo.Exch_group_name = account.ExchGroupName;
                        commandinfo.Command_dir = (int)YesOrNo.No;
                        commandinfo.StockCode = tempitem.StockCode;
                        commandinfo.StockName = tempitem.StockName;
                        commandinfo.StockCodeNo = tempitem.StockCodeNo;
                        // Sells the current holding, capped at the available quantity and
                        // truncated to lots; nothing is sold when less than one lot remains.
                        long tempcommandQty = (long)tempitem.Current_qty;
                        if (tempcommandQty > tempitem.Command_available_qty)
                        {

                            tempcommandQty = (long)tempitem.Command_available_qty;
                        }
                        tempcommandQty = (tempcommandQty / commandinfo.MinUnit) * commandinfo.MinUnit;
                        if (tempcommandQty >= commandinfo.MinUnit)
                        {
                            commandinfo.Command_qty = tempcommandQty;
                            commandinfo.Product_No = account.Product_No;
                            commandinfo.Exch_group_No = account.Exch_group_No;
                            commandinfo.AssetAccoNo = account.AssetAccoNo;
                            commandinfo.Exchange_no = tempitem.Exchange_no;
                            commandinfo.Limit_price = GetCommandPriceByConfig(commandinfo.StockCodeNo, commandinfo.Exchange_no, this.SellPriceType.ParamTag, quto);
                            commandinfo.LimitActualPrice = commandinfo.Limit_price < 0.00001 ? GetCommandPriceByConfig(commandinfo.StockCodeNo, commandinfo.Exchange_no, 0, quto) : commandinfo.Limit_price;
                            commandinfo.Command_amt = commandinfo.Command_qty * commandinfo.LimitActualPrice;
                            commandinfo.Command_executor = ConfigDataCenter.IsCommandNeedTrader ? this.OperatorInfo.OperatorNo : 0;
                            if (IsFiliterAmt && commandinfo.Command_amt < FiliterAmt)
                                continue;
                            if (IsFiliterNAVRate && (commandinfo.Command_amt / account.NAV) < FiliterNAVRate / 100)
                                continue;
                            if (IsFiliterHKOrder && (commandinfo.Exchange_no == (int)Exchange.HKExt || commandinfo.Exchange_no == (int)Exchange.HK))
                                continue;
                            var buyparam = JSONHelper.CommandParamToJSON("NULL", account.ToAccouString(), account.NAV
                                   , tempitem.Current_qty, tempitem.Begin_qty, account.AvailableCommand
                                   , tempcommandQty > 0 ? "买入" : "卖出", "绝对数量", commandinfo.Order_qty.ToString(), "股"
                                   , "", commandinfo.Limit_price, commandinfo.Limit_price);
                            LogHelper.Logger.Info("基准篮子指令:" + buyparam + "[" + commandinfo.StockCode + "]");
                            commandinfo.Str_Temp = accountNo.ToString();
                            SendOrderInfoList.Add(commandinfo);
                        }
                    }
                }
                // Advances the target index inside the account loop, after both passes.
                accountNo = accountNo + 1;
                }
            }
            return SendOrderInfoList;
        }

        /// <summary>
        /// Returns the price for a price type from a quote. No quote, or type 99, gives 0, which
        /// callers treat as no limit and replace with the type 0 price for amounts. A price under
        /// 0.00001 falls back to type 0, then type 2. The result is rounded to the HK tick's
        /// decimal places for HK and HKExt, and to the code's Precision elsewhere.
        /// </summary>
        private double GetCommandPriceByConfig(int stockcodeno,int exch_no,int pricetype, QuotationData quto)
        {
            if (quto == null)
            {
                return 0;
            }
            if (pricetype == 99)
            {
                return 0;
            }
            double price = ContractCodeCenter.GetQutationPriceByPriceType(pricetype, quto.stockData,exch_no);
            if (price < 0.00001)
            {
                price = ContractCodeCenter.GetQutationPriceByPriceType(0, quto.stockData,exch_no);
                if (price < 0.00001)
                {
                    price = ContractCodeCenter.GetQutationPriceByPriceType(2, quto.stockData,exch_no);
                }
            }
            if (exch_no == (int)Exchange.HK || exch_no == (int)Exchange.HKExt)
            {
                var codeinfo = CodeDC.Ins.FastFindFirst(stockcodeno);
                double LastPrice = ContractCodeCenter.GetQutationPriceByPriceType(0, quto.stockData, exch_no);
                // Finds the HK tick band containing the type 0 price for the code's StockType,
                // using 1 when the code is not found. If no band matches, the tick stays at 0.001.
                var pricemodel = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o => o.begin_price <= LastPrice && LastPrice < o.end_price && (codeinfo == null ? 1 : codeinfo.CodeInfo.StockType) == o.stock_type);
                float pricestep = 0.001f;
                if (pricemodel != null)
                {
                    pricestep = (float)pricemodel.step_price;
                }
               int precision  =  GetPrecision(pricestep);
                // Rounds to the tick's number of decimals, not to a multiple of the tick: with a
                // tick of 0.05, 12.338 becomes 12.34. Math.Round applies banker's rounding at
                // exact midpoints.
                price = Math.Round(price, precision);
            }
            else
            {
                // Outside HK, a code missing from DataToNoMap leaves the price unrounded.
                var stockcode = DataToNoMap.Instance.GetStockCodeByNo(stockcodeno);
                if (stockcode != null)
                {
                    price = Math.Round(price, stockcode.Precision);
                }
            }
            return price;
        }
        /// <summary>
        /// Counts the digits after the decimal point in the tick's text: 0.001 gives 3, 0.05 gives
        /// 2, and 1 has no point and gives 0. The format keeps at most ten decimals and drops
        /// trailing zeros.
        /// </summary>
        private int GetPrecision(float priceTick)
        {
            string s = priceTick.ToString("0.##########");
            int index = s.IndexOf('.');
            if (index <= 0)
                return 0;
            return s.Length - index - 1;
        }
        /// <summary>
        /// 指令下达返回处理
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches this handler from the request first, so the same request does not call it
            // again.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            // With after_confirm on (the default), the reply goes to the feedback dialog's view
            // model carried on the request. Otherwise the matching row in SendCommandList is
            // updated here.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true))
            {
                var hintViewModel = req.HintViewModel as NewStockOrderHintViewModel;
                hintViewModel?.Instance_OnReceviedSwitchCommandCallBack(req, unpacker);
            }
            else
            {
                // Matches on StrTag, which holds the target index, so only the first row of that
                // target receives ReturnFlag and OrderMsg.
                var sendinfo = SendCommandList.FirstOrDefault(p => p.Str_Temp == req.StrTag);
                if (sendinfo != null)
                {
                    sendinfo.ReturnFlag = req.IsSuccess;
                    sendinfo.OrderMsg = req.ErrorMessage;
                    if (req.IsSuccess)
                    {
                        // On success, the reply is unpacked through TrdSecuAppr before the row's
                        // message is set.
                        TrdSecuAppr.GetFunctdsecuL_3_8Models(req, unpacker);
                        sendinfo.OrderMsg = "指令下达成功";
                    }
                    else
                    {
                        MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage, 0, 0, null, null, false);
                    }
                }
            }


            // Counts once per request, in both modes.
            if (req.IsSuccess)
            {
                SuceessCount++;
            }
            else
            {
                FailCount++;
            }
        }
        /// <summary>
        /// Sends one batch request per target account. Rows not flagged IsError are grouped by
        /// asset account, exchange group and product, and each group's fields are joined into
        /// parallel semicolon-terminated strings, buys first, then sells. A value's position in
        /// each string ties it to one row, so all six strings must be appended in the same order.
        /// </summary>
        private void SendCommandInfo(List<StockCommandInfoRsp> sendOrderInfos, object HintViewModel = null)
        {
            foreach (var accountItem in sendOrderInfos.Where(p => p.IsError == false).GroupBy(p => new { p.AssetAccoNo, p.Exch_group_No, p.Product_No }))
            {
                exch_no_str = new StringBuilder("");
                stock_code_str = new StringBuilder("");
                comm_dir_str = new StringBuilder("");
                limit_price_str = new StringBuilder("");
                comm_qty_str = new StringBuilder("");
                comm_amt_str = new StringBuilder("");

                // Every value, the last one included, is followed by a semicolon: two rows give
                // "A;B;".
                const string semicolon = "{0};";

                foreach (var item in accountItem.Where(p => p.Command_dir == 1))
                {
                    exch_no_str.AppendFormat(semicolon, item.Exchange_no);
                    stock_code_str.AppendFormat(semicolon, item.StockCode);
                    comm_dir_str.AppendFormat(semicolon, (int)YesOrNo.Yes);
                    limit_price_str.AppendFormat(semicolon, item.Limit_price);
                    comm_qty_str.AppendFormat(semicolon, item.Command_qty);
                    // The amount sent is Command_amt divided by HKRateDC.GetRate for the account,
                    // exchange and direction.
                    comm_amt_str.AppendFormat(semicolon, item.Command_amt / HKRateDC.Ins.GetRate(new AccountKey(item.Product_No,item.AssetAccoNo,item.Exch_group_No),item.Exchange_no,item.Command_dir));
                    
                }

                // Sells are appended after all buys, and comm_dir_str carries each row's direction
                // at the matching index.
                foreach (var item in accountItem.Where(p => p.Command_dir == (int)YesOrNo.No))
                {
                    exch_no_str.AppendFormat(semicolon, item.Exchange_no);
                    stock_code_str.AppendFormat(semicolon, item.StockCode);
                    comm_dir_str.AppendFormat(semicolon, (int)YesOrNo.No);
                    limit_price_str.AppendFormat(semicolon, item.Limit_price);
                    comm_qty_str.AppendFormat(semicolon, item.Command_qty);
                    comm_amt_str.AppendFormat(semicolon, item.Command_amt / HKRateDC.Ins.GetRate(new AccountKey(item.Product_No, item.AssetAccoNo, item.Exch_group_No), item.Exchange_no, item.Command_dir));
                       

                }

                // The batch number is taken from the operator once per group and stays 0 when no
                // operator info is returned.
                int batchNo = 0;
                var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                if (operatorInfo != null)
                {
                    batchNo = operatorInfo.GetMaxCommandBatchNo();
                }

                int priceKind = 0;
                int ctrlType = 0;
                string commRemark = " ";
                int commBeginDate = 0;
                // PB systems send InitDate as the end date; other systems send CommandEndDate as
                // yyyyMMdd. The end time is HHmmss in both cases.
                int commEndDate = ConfigDataCenter.IsPBSystem ? operatorInfo.InitDate : int.Parse(CommandEndDate.ToString("yyyyMMdd"));
                int commBeginTime = 0;
                int commEndTime = int.Parse(CommandEndDate.ToString("HHmmss"));
                ulong basketId = 0;
                ulong externalNo = 0;
                string commOperWay = ((int)OperWay.standardbasketsystem).ToString();// 0 API下单  26计划任务下单  24 基准交易系统下单

                // The account keys, StrTag and comm_remark_info come from the group's first row.
                // comm_frozen_amt sums the buys' Command_amt without the rate division applied to
                // comm_amt_str. HintViewModel lets the callback forward the reply to the feedback
                // dialog.
                ReqFunctdsecuL_3_8DTO functdsecuL_3_8Req = new ReqFunctdsecuL_3_8DTO(operatorInfo.CommonDTO)
                {
                    co_no = operatorInfo.CommonDTO.opor_co_no,
                    exch_group_no = accountItem.FirstOrDefault().Exch_group_No,
                    asset_acco_no = accountItem.FirstOrDefault().AssetAccoNo,
                    exch_no_str = exch_no_str.ToString(),
                    stock_code_str = stock_code_str.ToString(),
                    comm_batch_no = batchNo,
                    comm_executor = ConfigDataCenter.IsCommandNeedTrader ? this.OperatorInfo.OperatorNo : 0,
                    comm_dir_str = comm_dir_str.ToString(),
                    price_kind = priceKind,
                    ctrl_type = ctrlType,
                    limit_price_str = limit_price_str.ToString(),
                    comm_qty_str = comm_qty_str.ToString(),
                    comm_amt_str = comm_amt_str.ToString(),
                    comm_remark = commRemark,
                    comm_remark_info = accountItem.FirstOrDefault().Comm_Remark_Info,
                    comm_begin_date = commBeginDate,
                    comm_end_date = commEndDate,
                    comm_begin_time = commBeginTime,
                    comm_end_time = commEndTime,
                    basket_id = basketId,
                    external_no = externalNo,
                    comm_oper_way = commOperWay,
                    comm_frozen_amt = accountItem.Where(p => p.Command_dir == (int)YesOrNo.Yes).Sum(p => p.Command_amt),
                    StrTag = accountItem.FirstOrDefault().Str_Temp,
                    HintViewModel = HintViewModel,
                  
                };
                // A non-blank RemarkInfo is sent as the user name, today's date as yyyyMMdd, the
                // text, then ';' and a newline. A blank one sends an empty string.
                string remarkinfo = string.IsNullOrWhiteSpace(RemarkInfo) ? "" : ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + RemarkInfo + ";" + Environment.NewLine;
                functdsecuL_3_8Req.remark_info = remarkinfo;
                // Sending is asynchronous: true only means the request went out, and the outcome
                // arrives in Instance_OnReceviedCallBack. On false, msg is shown and the loop goes
                // on to the remaining groups.
                if (!operatorInfo.TradeLogic.AsyncSend(functdsecuL_3_8Req, out string msg, Instance_OnReceviedCallBack, 5000))//直接调用sdk
                {//异步直接调用SDK
                    base.AlertError(msg, 13);
                }

            }
        }
    }
}
