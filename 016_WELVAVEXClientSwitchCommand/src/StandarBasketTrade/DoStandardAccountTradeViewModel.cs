/*
 * Builds a batch of stock orders that moves each selected target account toward a selected base
 * basket of positions, and sends the batch after the user confirms it. DoOK reads the base
 * positions and target accounts from StandardAccountTradeDataCenter and fills SendOrderdList with
 * one of three sizing methods, chosen by the selected mode. Each method scales the base holding,
 * subtracts the target's own holding, rounds to lots, prices the order from a quote and applies
 * the filters, then proposes sales of the target's other holdings. A feedback dialog raises
 * OnSendOrderInfo into SendCommandInfo, and replies come back to Instance_OnReceviedCallBack,
 * matched through Str_Temp tags.
 */
namespace WELVAVEX.Client.SwitchCommand.StandarBasketTrade
{
    using WELVAVEX.Client.Commom;
    using WELVAVEX.Client.Commom.Extensions;
    using WELVAVEX.Client.Commom.Helper;
    using WELVAVEX.Client.Commom.Model;
    using WELVAVEX.Client.Contract;
    using WELVAVEX.Client.DataCenter;
    using WELVAVEX.Client.DataCenter.Data;
    using WELVAVEX.Client.DataCenter.DC;
    using WELVAVEX.Client.MessageManager;
    using WELVAVEX.Client.SetParamDlg;
    using WELVAVEX.Client.TradingInfo;
    using WELVAVEX.ClientPlugin;
    using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
    using Microsoft.Practices.Prism.Mvvm;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Telerik.Windows.Controls;
    using InputMode = Telerik.Windows.Controls.InputMode;

    /// <summary>
    /// View model for the base-basket trade window. Its bindable properties hold the sizing mode,
    /// the ratio, the price types and the filters that the calculation methods read when DoOK runs.
    /// The properties are plain Prism SetProperty wrappers, so none of them checks ranges. A
    /// negative RatioValue, for example, reaches the formulas unchanged.
    /// </summary>
    public class DoStandardAccountTradeViewModel : LDWindowViewModel
    {
        private OrderQtyTypeInfo declareTypeInfo;
        private System.Collections.ObjectModel.ObservableCollection<System.DateTime> blackoutDates;
        /// <summary>
        /// Filled by DeclareTypeInfosInit. The selected entry's Qty_type becomes the price_type of
        /// each order sent to exchange 3 or 4.
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> declareTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        private Style backgroundBrush;
        /// <summary>
        /// Mode flags. DoOK tests IsSelectedCurr, then IsSelectedBegin, then IsSelectedNavRatio,
        /// then IsSelectedPdNavRatio, and the first flag that is true picks the sizing method. The
        /// constructor sets IsSelectedCurr.
        /// </summary>
        private bool isSelectedBegin;
        private bool isSelectedCurr;
        private bool isSelectedNavRatio;
        private bool isSelectedPdNavRatio;
        private double banlanceValue;
        private ObservableCollection<ParamNameValue> priceTypes = new ObservableCollection<ParamNameValue>();
        private ParamNameValue buyPriceType;
        private ParamNameValue sellPriceType;
        /// <summary>
        /// Percentage applied to the base holding. Every formula divides by 100, so a value of 50
        /// sizes the target at half the base.
        /// </summary>
        private double ratioValue;
        private bool _IsFiliterAmt;
        private double _FiliterAmt;
        private bool _IsFiliterNAVRate;
        /// <summary>
        /// Minimum order size as a percent of the account's NAV, used only when _IsFiliterNAVRate
        /// is set. The default of 0.05 becomes a ratio of 0.0005, so an account with a NAV of
        /// 10,000,000 drops any order under 5,000.
        /// </summary>
        private double _FiliterNAVRate = 0.05;
        private bool _IsFiliterHKOrder;
        private InputMode timeInputMode;
        /// <summary>
        /// Reset by DoOK before the confirm dialog and raised once per reply in
        /// Instance_OnReceviedCallBack.
        /// </summary>
        private int SuceessCount, FailCount, TotalSendCount;
        /// <summary>
        /// Section key for reading buy_price_type, sell_price_type and after_confirm from
        /// ConfigCenter. The lot-rounding keys are read from ConfigType.SwitchInStock instead.
        /// </summary>
        private ConfigType configtype = ConfigType.SwitchCommand;
        private ICommand okCommand;
        /// <summary>
        /// Holds the orders from the last calculation. SendCommandInfo receives this list through
        /// the feedback dialog, and the callback looks up entries in it by Str_Temp.
        /// </summary>
        private List<OrderInfoRsp> SendOrderdList = new List<OrderInfoRsp>();

        /// <summary>
        /// Sets up the picker mode, price types, declaration types, holidays and the default sizing
        /// mode before the window binds to the properties.
        /// </summary>
        public DoStandardAccountTradeViewModel()
        {
            // In a PB system the user picks only a date; otherwise the picker also offers a time.
            if (ConfigDataCenter.IsPBSystem)
            {
                this.TimeInputMode = InputMode.DatePicker;
            }
            else
            {
                this.TimeInputMode = InputMode.DateTimePicker;
            }
            var lastTradeDate = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            this.BaseDateInit();
            // Dates from GetNoTradeDateInfos(1) become the picker's blackout dates, so the user
            // cannot choose them.
            BlackoutDates = new ObservableCollection<DateTime>(ConfigCenter.Instance.GetNoTradeDateInfos(1));          
            // The current-position mode is the default, so DoOK uses CalcAccountByPositionQty
            // unless the user picks another mode.
            this.IsSelectedCurr = true;
            this.BackgroundBrush = LDStyle.TargetBorderStock;
        }
        public System.Collections.ObjectModel.ObservableCollection<OrderQtyTypeInfo> DeclareTypeInfos
        {
            get { return this.declareTypeInfos; }
            set { base.SetProperty<System.Collections.ObjectModel.ObservableCollection<OrderQtyTypeInfo>>(ref this.declareTypeInfos, value, "DeclareTypeInfos"); }
        }
        public OrderQtyTypeInfo DeclareTypeInfo
        {
            get { return this.declareTypeInfo; }
            set { base.SetProperty<OrderQtyTypeInfo>(ref this.declareTypeInfo, value, "DeclareTypeInfo"); }
        }

        public ObservableCollection<DateTime> BlackoutDates
        {
            get
            {
                // When the field is null, each read returns a new empty collection that is not
                // stored, so items added to it are lost.
                if (blackoutDates == null) return new ObservableCollection<DateTime>();
                return blackoutDates;
            }
            set { this.SetProperty<ObservableCollection<DateTime>>(ref this.blackoutDates, value, "BlackoutDates"); }
        }
        public System.Windows.Style BackgroundBrush
        {
            get
            {
                return this.backgroundBrush;
            }
            set
            {
                base.SetProperty<System.Windows.Style>(ref this.backgroundBrush, value, "BackgroundBrush");
            }
        }
        public bool IsSelectedBegin
        {
            get
            {
                return this.isSelectedBegin;
            }
            set
            {
                base.SetProperty<bool>(ref this.isSelectedBegin, value, "IsSelectedBegin");
            }
        }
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
        public bool IsSelectedNavRatio
        {
            get
            {
                return this.isSelectedNavRatio;
            }
            set
            {
                base.SetProperty<bool>(ref this.isSelectedNavRatio, value, "IsSelectedNavRatio");
            }
        }
        public bool IsSelectedPdNavRatio
        {
            get
            {
                return this.isSelectedPdNavRatio;
            }
            set
            {
                base.SetProperty<bool>(ref this.isSelectedPdNavRatio, value, "IsSelectedPdNavRatio");
            }
        }
        public double BanlanceValue
        {
            get
            {
                return this.banlanceValue;
            }
            set
            {
                base.SetProperty<double>(ref this.banlanceValue, value, "BanlanceValue");
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<ParamNameValue> PriceTypes
        {
            get { return this.priceTypes; }
            set { base.SetProperty<System.Collections.ObjectModel.ObservableCollection<ParamNameValue>>(ref this.priceTypes, value, "PriceTypes"); }
        }
        public ParamNameValue BuyPriceType
        {
            get { return this.buyPriceType; }
            set { base.SetProperty<ParamNameValue>(ref this.buyPriceType, value, "BuyPriceType"); }
        }
        public ParamNameValue SellPriceType
        {
            get { return this.sellPriceType; }
            set { base.SetProperty<ParamNameValue>(ref this.sellPriceType, value, "SellPriceType"); }
        }
        /// <summary>
        /// Percent scale for every sizing method; see ratioValue.
        /// </summary>
        public double RatioValue
        {
            get
            {
                return this.ratioValue;
            }
            set
            {
                base.SetProperty<double>(ref this.ratioValue, value, "RatioValue");
            }
        }
        public bool IsFiliterAmt
        {
            get
            {
                return this._IsFiliterAmt;
            }
            set
            {
                base.SetProperty<bool>(ref this._IsFiliterAmt, value, "IsFiliterAmt");
            }
        }
        public double FiliterAmt
        {
            get
            {
                return this._FiliterAmt;
            }
            set
            {
                base.SetProperty<double>(ref this._FiliterAmt, value, "FiliterAmt");
            }
        }
        public bool IsFiliterNAVRate
        {
            get
            {
                return this._IsFiliterNAVRate;
            }
            set
            {
                base.SetProperty<bool>(ref this._IsFiliterNAVRate, value, "IsFiliterNAVRate");
            }
        }
        /// <summary>
        /// Entered in percent and divided by 100 where it is compared; see _FiliterNAVRate.
        /// </summary>
        public double FiliterNAVRate
        {
            get
            {
                return this._FiliterNAVRate;
            }
            set
            {
                base.SetProperty<double>(ref this._FiliterNAVRate, value, "FiliterNAVRate");
            }
        }
        /// <summary>
        /// When set, every calculation method skips orders on exchanges 3 and 4, including the
        /// sales of unmatched holdings.
        /// </summary>
        public bool IsFiliterHKOrder
        {
            get
            {
                return this._IsFiliterHKOrder;
            }
            set
            {
                base.SetProperty<bool>(ref this._IsFiliterHKOrder, value, "IsFiliterHKOrder");
            }
        }
        public InputMode TimeInputMode
        {
            get
            {
                return timeInputMode;
            }
            set
            {
                base.SetProperty<InputMode>(ref this.timeInputMode, value, "TimeInputMode");
            }
        }

        /// <summary>
        /// Replaces DeclareTypeInfos with two entries, coded 9 and 10. BaseDateInit then selects
        /// the first one, so an order to exchange 3 or 4 gets price_type 9 unless the user changes
        /// it.
        /// </summary>
        private void DeclareTypeInfosInit()
        {
            List<OrderQtyTypeInfo> list = new List<OrderQtyTypeInfo>();
            list.Add(new OrderQtyTypeInfo("增强限价盘", 9));
            list.Add(new OrderQtyTypeInfo("竞价限价盘", 10));
            this.DeclareTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(list);
        }

        /// <summary>
        /// Fills the declaration types and the price-type list, then picks the buy and sell price
        /// types, using saved settings where they match an entry. The ParamTag of each entry is the
        /// price type that GetCommandPriceByConfig passes to
        /// ContractCodeCenter.GetQutationPriceByPriceType.
        /// </summary>
        public void BaseDateInit()
        {
            this.DeclareTypeInfosInit();
            this.DeclareTypeInfo = this.DeclareTypeInfos.FirstOrDefault();
            ParamNameValue nullPriceType = null;
            // The latest-price entry (tag 0) is the default for both buy and sell. It also matches
            // the first fallback in GetCommandPriceByConfig.
            nullPriceType = new ParamNameValue("最新价", "0", 0);
            this.PriceTypes.Add(nullPriceType);
            this.BuyPriceType = nullPriceType;
            this.SellPriceType = nullPriceType;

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

            // The saved value is compared with the entry's ParamValue string, for example "21". An
            // empty value, or one that matches no entry, leaves the default in place.
            string configValue = ConfigCenter.Instance.GetConfigStr(configtype, "buy_price_type");
            if (!string.IsNullOrEmpty(configValue))
            {
                ParamNameValue newPriceType = PriceTypes.FirstOrDefault(p => p.ParamValue == configValue);
                if (newPriceType != null)
                    this.BuyPriceType = newPriceType;
            }
            configValue = ConfigCenter.Instance.GetConfigStr(configtype, "sell_price_type");
            if (!string.IsNullOrEmpty(configValue))
            {
                ParamNameValue newPriceType = PriceTypes.FirstOrDefault(p => p.ParamValue == configValue);
                if (newPriceType != null)
                    this.SellPriceType = newPriceType;
            }
        }

        /// <summary>
        /// Created on first read and then reused. It is a parameterless DelegateCommand with no
        /// can-execute check, so the button is always enabled.
        /// </summary>
        public System.Windows.Input.ICommand OKCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    this.okCommand = new DelegateCommand(DoOK);
                }
                return this.okCommand;
            }

        }

        /// <summary>
        /// Validates the selection, builds SendOrderdList with the chosen mode, shows totals for
        /// confirmation, and then opens the feedback dialog that actually sends the orders.
        /// </summary>
        private void DoOK()
        {
            // Base positions come from StandardAccountTradeDataCenter. A null or empty list stops
            // here with an alert and a debug log, before any quotes are requested.
            var selectpositions = StandardAccountTradeDataCenter.Instance.GetSelectedPositionInfos();

            if (selectpositions == null || selectpositions.Count == 0)
            {
                Alert("所选账户持仓数量为0或未选择基准账户，请确认选择基准账户");
                LogHelper.Logger.Debug("基准篮子自由交易:所选账户持仓数量为0或未选择基准账户，请确认选择基准账户");
                return;
            }
            // Target accounts are required as well. A null or empty list stops with an alert.
            var accountinfos = StandardAccountTradeDataCenter.Instance.GetAccountInfos();
            if (accountinfos == null || accountinfos.Count == 0)
            {
                Alert("请选择目标账户，再经行下一步操作");
                LogHelper.Logger.Debug("基准篮子自由交易:请选择目标账户，再经行下一步操作");
                return;
            }
            StandardConfirmViewModel hintViewModel;
            // Each branch logs the targets, the base positions and every setting that affects
            // sizing before it calculates. The NAV-ratio branches differ only in the navFlag they
            // pass: 1 compares NAV and 2 compares Pd_Nav.
            if (IsSelectedCurr)
            {
                LogHelper.Logger.Debug("基准篮子自由交易:当前持仓 目标["
                    + string.Join(";", accountinfos.Select(o => o.ToAccouString()))
                    + "],基准["
                    + string.Join(";", selectpositions.Select(o => o.Product_Name + "-" + o.Exch_group_name + "-" + o.Asset_account_name + "-" + o.Stock_type)) + "]"
                    + BuyPriceType.ParamName + " " + SellPriceType.ParamName + " " + DeclareTypeInfo.Qty_type + " " + RatioValue + " " + IsFiliterAmt + " " + FiliterAmt + " " + IsFiliterNAVRate + " " + IsFiliterHKOrder + " " + FiliterNAVRate);
                SendOrderdList = CalcAccountByPositionQty(accountinfos, selectpositions);
            }
            else if (this.IsSelectedBegin)
            {
                LogHelper.Logger.Debug("基准篮子自由交易:按照期初 目标["
                    + string.Join(";", accountinfos.Select(o => o.ToAccouString()))
                    + "],基准["
                    + string.Join(";", selectpositions.Select(o => o.Product_Name + "-" + o.Exch_group_name + "-" + o.Asset_account_name + "-" + o.Stock_type)) + "]"
                    + BuyPriceType.ParamName + " " + SellPriceType.ParamName + " " + DeclareTypeInfo.Qty_type + " " + RatioValue + " " + IsFiliterAmt + " " + FiliterAmt + " " + IsFiliterNAVRate + " " + IsFiliterHKOrder + " " + FiliterNAVRate);
                SendOrderdList = CalcAccountByBeginPositionQty(accountinfos, selectpositions);
            }
            else if (IsSelectedNavRatio)
            {
                LogHelper.Logger.Debug("基准篮子自由交易:持仓净值比例 目标["
                    + string.Join(";", accountinfos.Select(o => o.ToAccouString()))
                    + "],基准["
                    + string.Join(";", selectpositions.Select(o => o.Product_Name + "-" + o.Exch_group_name + "-" + o.Asset_account_name + "-" + o.Stock_type)) + "]"
                    + BuyPriceType.ParamName + " " + SellPriceType.ParamName + " " + DeclareTypeInfo.Qty_type + " " + RatioValue + " " + IsFiliterAmt + " " + FiliterAmt + " " + IsFiliterNAVRate + " " + IsFiliterHKOrder + " " + FiliterNAVRate);
                SendOrderdList = CalcAccountByNavRatio(accountinfos, selectpositions, 1);
            }
            else if (IsSelectedPdNavRatio)
            {
                LogHelper.Logger.Debug("基准篮子自由交易:产品持仓净值比例 目标["
                    + string.Join(";", accountinfos.Select(o => o.ToAccouString()))
                    + "],基准["
                    + string.Join(";", selectpositions.Select(o => o.Product_Name + "-" + o.Exch_group_name + "-" + o.Asset_account_name + "-" + o.Stock_type)) + "]"
                    + BuyPriceType.ParamName + " " + SellPriceType.ParamName + " " + DeclareTypeInfo.Qty_type + " " + RatioValue + " " + IsFiliterAmt + " " + FiliterAmt + " " + IsFiliterNAVRate + " " + IsFiliterHKOrder + " " + FiliterNAVRate);
                SendOrderdList = CalcAccountByNavRatio(accountinfos, selectpositions, 2);
            }

            // An empty result, for example when every order was filtered out, ends with an alert
            // and shows no dialog.
            if (SendOrderdList.Count == 0)
            {
                Alert("可下达订单数量为0");
                return;
            }
            else
            {
                // The counters start at zero for this batch. The callback raises them when replies
                // arrive.
                this.SuceessCount = 0;
                this.FailCount = 0;
                this.TotalSendCount = 0;
                hintViewModel = new StandardConfirmViewModel();
                hintViewModel.IsShowErrorInfo = true;
                hintViewModel.BuyAmt = SendOrderdList.Where(o => o.Direction == 1).Sum(p => p.Order_amt);
                hintViewModel.SellAmt = SendOrderdList.Where(o => o.Direction == 2).Sum(p => p.Order_amt);
                // Direction 1 is a buy and 2 is a sell. For example, buys of 600,000 and sells of
                // 400,000 give a difference of 200,000.
                hintViewModel.BuySellDiff = SendOrderdList.Where(o => o.Direction == 1).Sum(p => p.Order_amt) - SendOrderdList.Where(o => o.Direction == 2).Sum(p => p.Order_amt);
                // The difference is divided by the summed NAV, and then by the summed Pd_Nav, of
                // all target accounts. A difference of 200,000 over a total NAV of 10,000,000
                // shows 0.02.
                hintViewModel.BuySellDiffRate = hintViewModel.BuySellDiff / accountinfos.Sum(o => o.NAV);
                hintViewModel.BuySellPDDiffRate = hintViewModel.BuySellDiff / accountinfos.Sum(o => o.Pd_Nav);
                hintViewModel.ShowOrderInfoRsps(SendOrderdList.OrderBy(o => o.Direction).ToList());
                // Only an explicit true from the confirm dialog continues. A cancel or a closed
                // window returns null or false, and nothing is sent.
                bool? result = this.ShowDialog<StandardConfirmView>(hintViewModel);
                if (result != true)
                {
                    return;
                }
                // The confirm view can flag orders with HasError. If every order is flagged,
                // nothing is sent. SendCommandInfo itself skips flagged orders.
                if (SendOrderdList.Count(p => !p.HasError) == 0)
                {
                    Alert("没有可下达的订单，请确认再尝试");
                }
                else
                {
                    // While this dialog is open it raises OnSendOrderInfo, which runs
                    // SendCommandInfo. The handler is removed once ShowDialog returns, so a dialog
                    // that is shown again does not send twice.
                    var newHintViewModel = new NewStockOrderHintViewModel(false);
                    newHintViewModel.OnSendOrderInfo += SendCommandInfo;
                    newHintViewModel.TitilText = "订单下达反馈";
                    newHintViewModel.IsSwitchCommand = true;

                    newHintViewModel.ShowOrderInfoRsps(this.SendOrderdList, this.SuceessCount, this.FailCount, newHintViewModel);
                    this.ShowDialog<NewStockOrderHintView>(newHintViewModel);
                    newHintViewModel.OnSendOrderInfo -= SendCommandInfo;
                    newHintViewModel = null;
                }
            }
        }
        /// <summary>
        /// Rounds a buy quantity to whole lots, following the SwitchInStock setting buy_zero_deal.
        /// Setting 1 rounds to the nearest lot. Setting 2 rounds up. Any other value truncates. For
        /// STAR-market codes the lot is forced to 200. For example, 250 shares with a lot of 100
        /// give 200, 300 and 200. Because Math.Round on decimal rounds a midpoint to even, 350
        /// shares give 400.
        /// </summary>
        public long BuyZeroDeal(long orderQty, int minUnit, bool isKcb)
        {
            if (isKcb)
            {
                minUnit = 200;
            }
            int zeroDeal = ConfigCenter.Instance.GetConfigInt(ConfigType.SwitchInStock, "buy_zero_deal");
            // Dividing as decimal keeps the fraction for Round and Ceiling. The last branch uses
            // integer division, which drops it.
            if (zeroDeal == 1)
                orderQty = ((long)Math.Round(orderQty / (decimal)minUnit, 0)) * minUnit;
            else if (zeroDeal == 2)
                orderQty = ((long)Math.Ceiling(orderQty / (decimal)minUnit)) * minUnit;
            else
                orderQty = (orderQty / minUnit) * minUnit;
            return orderQty;
        }
        /// <summary>
        /// Rounds a sell quantity with the SwitchInStock setting sell_zero_deal. Settings 1 and 2
        /// round to the nearest lot or up, and then, when checkPosi is set, snap to the position's
        /// Order_available_qty if the result lies within one lot of it. Any other setting truncates
        /// to whole lots.
        /// </summary>
        private long SellZeroDeal(long orderQty, int minUnit, StockPositionInfo posi, bool checkPosi)
        {
            int zeroDeal = ConfigCenter.Instance.GetConfigInt(ConfigType.SwitchInStock, "sell_zero_deal");
            if (zeroDeal == 1 || zeroDeal == 2)
            {
                orderQty = zeroDeal == 1 ? ((long)Math.Round(orderQty / (decimal)minUnit, 0)) * minUnit : ((long)Math.Ceiling(orderQty / (decimal)minUnit)) * minUnit;
                // Example: 250 shares, a lot of 100, setting 2, and 230 available. Rounding up
                // gives 300, which is 70 away from 230, less than one lot, so the result becomes
                // 230. The caller later truncates it to 200. CalculateHelper.ZeroJudge on the
                // difference also triggers the snap.
                if ((CalculateHelper.ZeroJudge((orderQty - posi.Order_available_qty)) || Math.Abs(orderQty - posi.Order_available_qty) < minUnit) && checkPosi)
                {
                    orderQty = (long)posi.Order_available_qty;
                }
            }
            else
            {
                orderQty = (orderQty / minUnit) * minUnit;
            }
            return orderQty;
        }


        /// <summary>
        /// Drops a STAR-market buy that is smaller than the position's KCBMin_Qty by returning 0.
        /// The callers then skip the order because of their orderQty &lt;= 0 check.
        /// </summary>
        private long KcbBuyCheck(StockPositionInfo itemposition, long qty)
        {
            if (qty < itemposition.KCBMin_Qty)
                qty = 0;
            return qty;
        }
        /// <summary>
        /// Applies STAR-market minimums to a sell. If both the available quantity and the requested
        /// quantity are below KCBMin_Qty, it sells the available quantity truncated to
        /// command.MinUnit lots; for example, 150 available with a lot of 100 sells 100. If the
        /// available quantity reaches the minimum but the requested quantity does not, the result
        /// is 0. Otherwise the request is truncated to whole lots.
        /// </summary>
        private long KCBSellCheck(StockPositionInfo itemposition, long qty, OrderInfoRsp command)
        {
            if (itemposition.Order_available_qty < itemposition.KCBMin_Qty && qty < itemposition.KCBMin_Qty)
                // 修复 科创板解禁 可卖 股票 不 可以整卖的问题
                qty = (long)(itemposition.Order_available_qty) / command.MinUnit * command.MinUnit;
            else if (itemposition.Order_available_qty >= itemposition.KCBMin_Qty && qty < itemposition.KCBMin_Qty)
            {
                int zeroDeal = ConfigCenter.Instance.GetConfigInt(ConfigType.SwitchInStock, "sell_zero_deal");
                if (zeroDeal == 2)
                    qty = itemposition.KCBMin_Qty;
                else if (zeroDeal == 1)
                    qty = ((long)Math.Round(qty / (decimal)itemposition.KCBMin_Qty, 0)) * itemposition.KCBMin_Qty;
                qty = 0;
            }
            // 修复 科创板解禁 可卖 股票 不 可以整卖的问题
            else
                qty = qty / command.MinUnit * command.MinUnit;
            return qty;
        }

        /// <summary>
        /// Current-position mode. For each target account and each eligible base position, it sizes
        /// the target at RatioValue percent of the base's Current_qty, minus what the target
        /// already holds. It then sells down the target's Invest_type 1 holdings that are not in
        /// the basket. The result is in account order, with base-driven orders before sales for
        /// each account.
        /// </summary>
        private List<OrderInfoRsp> CalcAccountByPositionQty(List<AccountModel> accounts, List<StockPositionInfo> positions)
        {
            List<OrderInfoRsp> orderList = new List<OrderInfoRsp>();
            // Shared by all accounts in this call, so every order's Str_Temp is unique within the
            // returned list. Instance_OnReceviedCallBack depends on that when it matches replies.
            int posindex = 0;
            foreach (var account in accounts)
            {
                foreach (var itemposition in positions)
                {
                    // Positions whose Stock_type is 27, 2, 26, 32, 30 or 57 are never sized. The
                    // same six values exclude holdings from the unmatched-sale pass below, so both
                    // lists must be changed together.
                    if (itemposition.Stock_type != 27 && itemposition.Stock_type != 2 && itemposition.Stock_type != 26 && itemposition.Stock_type != 32 && itemposition.Stock_type != 30 && itemposition.Stock_type != 57)
                    {
                        // Finds the target account's holding of the same stock number by product,
                        // exchange group and asset account. Null means the account holds none, so
                        // the whole scaled amount becomes a buy and no sell is possible.
                        var target = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfoLocked()
                           .FirstOrDefault(p => p.Product_No == account.Product_No && p.Exch_group_No == account.Exch_group_No && p.AssetAccoNo == account.AssetAccoNo && p.StockCodeNo == itemposition.StockCodeNo);

                        QuotationData newQuto = null;
                        var codeInfo =
                            DataToNoMap.Instance.GetStockCodeByNo(itemposition.StockCodeNo);
                        // In this method a stock without code info is logged and skipped. A stock
                        // with StopStatus "2" is logged as suspended and continues without a
                        // quote, so its newQuto stays null.
                        if( codeInfo!= null)
                        {
                            {
                                // A cached quote is preferred. A synchronous request is made only
                                // when the cache has none.
                                if (codeInfo.StopStatus != "2")
                                {
                                    newQuto = QuotationDataCenter.Instance.GetLastQuotation(itemposition.StockCodeNo, itemposition.Exchange_no, itemposition.StockCode);
                                    if (newQuto != null)
                                    {
                                        // Prices arrive as integers that are scaled by PriceUnit.
                                        // For example, a NewPrice of 12340 with a PriceUnit of
                                        // 1000 gives 12.34. A NewPrice of zero or less falls back
                                        // to PrevClose. UpdateHolding is called after each change
                                        // to Last_price.
                                        itemposition.Last_price = (double)newQuto.stockData.NewPrice / (double)newQuto.stockData.PriceUnit;
                                        if (newQuto.stockData.NewPrice <= 0)
                                            itemposition.Last_price = (double)newQuto.stockData.PrevClose / (double)newQuto.stockData.PriceUnit;
                                        itemposition.UpdateHolding();
                                    }
                                    else
                                    {
                                        // If the synchronous request also returns nothing, the
                                        // position is skipped for this account. An error is logged
                                        // only for exchanges 1, 2, 3, 4 and 6.
                                        newQuto = QuotationDataCenter.Instance.SyncRequestStockQuotation(itemposition.Exchange_no, itemposition.StockCode);
                                        if (newQuto != null)
                                        {
                                            itemposition.Last_price = (double)newQuto.stockData.NewPrice / (double)newQuto.stockData.PriceUnit;
                                            if (newQuto.stockData.NewPrice <= 0)
                                                itemposition.Last_price = (double)newQuto.stockData.PrevClose / (double)newQuto.stockData.PriceUnit;
                                            itemposition.UpdateHolding();
                                        }
                                        else
                                        {
                                            if (itemposition.Exchange_no == 1
                                                                   | itemposition.Exchange_no == 2
                                                                   | itemposition.Exchange_no == 3
                                                                   | itemposition.Exchange_no == 4
                                                                   | itemposition.Exchange_no == 6)
                                            {
                                                MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + "无法获取行情");
                                            }
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + ":已停牌");
                                }
                            }
                        }
                        else
                        {
                            // Skips a stock whose code number has no entry in DataToNoMap.
                            MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + ":无法获取该证券信息");
                            continue;
                        }

                        long orderQty = 0;
                        if (target != null)
                        {
                            // Example: the base holds 10,000 shares, RatioValue is 50 and the
                            // target holds 3,000, which gives a buy of 2,000. If the target held
                            // 7,000, the result would be -2,000, a sell. The cast to long
                            // truncates any fraction toward zero.
                            orderQty = (long)(itemposition.Current_qty * RatioValue / 100d - target.Current_qty);
                            LogHelper.Logger.Debug("基准篮子自由交易:数量计算" + itemposition.Current_qty + ";" + RatioValue + ";" + target.Current_qty);
                        }
                        else
                        {
                            orderQty = (long)(itemposition.Current_qty * RatioValue / 100d);
                            LogHelper.Logger.Debug("基准篮子自由交易:数量计算" + itemposition.Current_qty + ";" + RatioValue);
                        }

                        double calPrice;

                        // MinUnit defaults to 100 when the position reports a Min_Qty of 0. Later
                        // lot truncations use this MinUnit as well.
                        OrderInfoRsp orderinfo = new OrderInfoRsp() { HasError = false, MinUnit = itemposition.Min_Qty == 0 ? 100 : itemposition.Min_Qty, Product_Name = account.Product_Name, Exch_Group_Name = account.ExchGroupName, StockCode = itemposition.StockCode, StockName = itemposition.StockName, StockCodeNo = itemposition.StockCodeNo, Product_No = account.Product_No, Exch_group_No = account.Exch_group_No, Asset_account_No = account.AssetAccoNo, Exchange_no = itemposition.Exchange_no, Asset_Account_Name = account.AssetAccoName };
                        //买入
                        if (orderQty > 0)
                        {
                            // Buy path: round to lots first, then apply the STAR minimum. Here
                            // calPrice only carries the quantity from before each step into the
                            // debug log.
                            var isKCBStock = ContractCodeCenter.IsSTARMarketCode(itemposition.Exchange_no, itemposition.StockCode);
                            calPrice = orderQty;
                            // MinUnit comes from orderinfo, which uses 100 when the position's
                            // Min_Qty is 0. For STAR codes BuyZeroDeal replaces it with 200.
                            orderQty = BuyZeroDeal(orderQty, orderinfo.MinUnit, isKCBStock);
                            LogHelper.Logger.Debug("基准篮子自由交易:买零股判断" + orderQty + ";" + calPrice);
                            if (isKCBStock)
                            {
                                calPrice = orderQty;
                                orderQty = KcbBuyCheck(itemposition, orderQty);
                                LogHelper.Logger.Debug("基准篮子自由交易:买最小数量判断" + orderQty + ";" + calPrice);
                            }
                            // Rounding or the STAR minimum can reduce the buy to zero. The order
                            // is dropped then, before a price is looked up.
                            if (orderQty <= 0)
                                continue;
                            // The buy price uses the ParamTag of the selected BuyPriceType and the
                            // quote fetched above. A null quote gives a price of 0.
                            orderinfo.LimitPrice = GetCommandPriceByConfig(orderinfo.StockCodeNo, orderinfo.Exchange_no, BuyPriceType.ParamTag, newQuto);
                            orderinfo.Direction = 1;
                            orderinfo.VolumeTotalOriginal = orderQty;
                            // A STAR buy of fewer than 200 shares is dropped, whatever the
                            // rounding produced.
                            if (orderinfo.StockCode.Length > 0 && ContractCodeCenter.IsSTARMarketCode(orderinfo.Exchange_no, orderinfo.StockCode) && orderinfo.VolumeTotalOriginal < 200)
                            {
                                LogHelper.Logger.Debug("基准篮子自由交易:买STA数量判断" + orderinfo.VolumeTotalOriginal);
                                continue;
                            }
                        }
                        else if (orderQty < 0 && target != null)
                        {
                            // A sell is proposed only when the target holds the stock. A negative
                            // quantity with no holding falls to the final else and is skipped.
                            bool isSTASellStock = ContractCodeCenter.IsSTARMarketCode(itemposition.Exchange_no, itemposition.StockCode);
                            calPrice = orderQty;
                            // The sell helpers read a new StockPositionInfo built from target, and
                            // the cap below reads target itself.
                            var targetposition = new StockPositionInfo(target);
                            // The quantity is made positive before rounding. checkPosi is true, so
                            // a result within one lot of the available quantity snaps to it.
                            orderQty = SellZeroDeal(Math.Abs(orderQty), orderinfo.MinUnit, targetposition, true);
                            LogHelper.Logger.Debug("基准篮子自由交易:卖零股判断" + orderQty + ";" + calPrice);
                            // 科创板处理
                            if (isSTASellStock)
                            {
                                calPrice = orderQty;
                                // Applies the STAR-market sell rules to the rounded quantity. A
                                // result of 0 is dropped by the check that follows.
                                orderQty = KCBSellCheck(targetposition, orderQty, orderinfo);
                                LogHelper.Logger.Debug("基准篮子自由交易:卖最小数量判断" + orderQty + ";" + calPrice);
                            }
                            if (orderQty <= 0)
                                continue;

                            orderinfo.LimitPrice = GetCommandPriceByConfig(orderinfo.StockCodeNo, orderinfo.Exchange_no, SellPriceType.ParamTag, newQuto);
                            orderinfo.Direction = 2;
                            long doQty = Math.Abs(orderQty);
                            // Caps the sell at the target's own available quantity, then truncates
                            // it to whole MinUnit lots.
                            if (doQty > target.Order_available_qty)
                            {
                                doQty = (long)target.Order_available_qty;
                            }
                            LogHelper.Logger.Debug("基准篮子自由交易:卖可用数量判断" + orderQty + ";" + target.Order_available_qty + ";" + itemposition.Min_Qty);
                            doQty = (doQty / orderinfo.MinUnit) * orderinfo.MinUnit;
                            orderinfo.VolumeTotalOriginal = doQty;
                            // A sell that is smaller than one lot after the cap and truncation is
                            // dropped, even if the quantity the calculation asked for was larger.
                            if (doQty < orderinfo.MinUnit)
                            {
                                LogHelper.Logger.Debug("基准篮子自由交易:卖订单数量不足最小买卖单位");
                                continue;
                            }

                            // For a STAR stock with fewer than 200 shares available, the whole
                            // available quantity is sold, so the odd remainder goes out in one
                            // order. For example, with 150 available and a lot of 100, the 100
                            // becomes 150.
                            if (orderinfo.StockCode.Length > 0 && ContractCodeCenter.IsSTARMarketCode(orderinfo.Exchange_no, orderinfo.StockCode) && target.Order_available_qty < 200)
                            {
                                orderinfo.VolumeTotalOriginal = (long)target.Order_available_qty;
                                LogHelper.Logger.Debug("基准篮子自由交易:卖STA判断" + target.Order_available_qty);
                            }
                        }
                        else
                        {
                            continue;
                        }

                        // The notional amount is volume times limit price. A price of 0, from a
                        // missing quote or price type 99, gives an amount of 0.
                        orderinfo.Order_amt = orderinfo.VolumeTotalOriginal * orderinfo.LimitPrice;
                        // The filters are tried in order, and the first one that matches skips the
                        // order. Example: with the amount filter set at 5,000, an order of 4,000
                        // is skipped. With the NAV-rate filter at 0.05 and a NAV of 10,000,000,
                        // the threshold is 5,000.
                        if (this.IsFiliterAmt && orderinfo.Order_amt < this.FiliterAmt)
                        {
                            LogHelper.Logger.Debug("基准篮子自由交易:金额判断" + orderinfo.Order_amt + ";" + this.FiliterAmt);
                            continue;
                        }
                        else if (this.IsFiliterNAVRate && orderinfo.Order_amt / account.NAV < this.FiliterNAVRate / 100)
                        {
                            LogHelper.Logger.Debug("基准篮子自由交易:金额判断" + orderinfo.Order_amt + ";" + account.NAV + ";" + this.FiliterNAVRate);
                            continue;
                        }
                        else if (this.IsFiliterHKOrder && (orderinfo.Exchange_no == 3 || orderinfo.Exchange_no == 4))
                        {
                            continue;
                        }
                        // The JSON string records the account, NAV, the base's current and opening
                        // quantities, the available amount, the direction, the quantity and the
                        // price. It is logged and kept in Remark for the order lists.
                        string str = JSONHelper.CommandParamToJSON("NULL", account.ToAccouString(), account.NAV, (itemposition).Current_qty, (itemposition).Begin_qty, account.Available
                            , (orderinfo.Direction == 1 ? "买入" : "卖出"), "绝对数量", orderinfo.VolumeTotalOriginal.ToString(), "股", "", orderinfo.LimitPrice);
                        LogHelper.Logger.Info("基准篮子自由交易:" + str + "[" + itemposition.StockCode + "]");
                        // Numbering starts at 1. The tag is sent as the request's StrTag and comes
                        // back in the reply.
                        posindex++;
                        orderinfo.Str_Temp = posindex.ToString();
                        orderinfo.Remark = str;
                        orderList.Add(orderinfo);

                    }
                }
                // Second pass for this account: its Invest_type 1 holdings whose stock number is
                // not in the base list. Each one is proposed as a sale of the whole sellable
                // quantity.
                List<StockPositionInfo> unTradePositions = new List<StockPositionInfo>();
                // This is a deferred LINQ query. The loop below and both Count() calls each
                // enumerate it again.
                var currentPositions = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfoLocked()
                    .Where(p => p.Product_No == account.Product_No && p.Exch_group_No == account.Exch_group_No && p.AssetAccoNo == account.AssetAccoNo && p.Invest_type == 1);

                foreach (var tempitem in currentPositions)
                {
                    // Matching is by StockCodeNo only, so a stock that appears anywhere in the
                    // base list is left out of this sale pass.
                    if (positions.FirstOrDefault(p => p.StockCodeNo == tempitem.StockCodeNo) == null
                        && tempitem.Stock_type != 27 && tempitem.Stock_type != 2 && tempitem.Stock_type != 26 && tempitem.Stock_type != 32 && tempitem.Stock_type != 30 && tempitem.Stock_type != 57)
                    {
                        unTradePositions.Add(new StockPositionInfo(tempitem));
                    }
                }

                // Sales are built only when the account has matching holdings and at least one of
                // them is missing from the basket.
                if (currentPositions != null && currentPositions.Count() > 0 && unTradePositions.Count() != 0)
                {
                    foreach (var tempitem in unTradePositions)
                    {
                        QuotationData quto = null;
                        var codeInfo =
                            DataToNoMap.Instance.GetStockCodeByNo(tempitem.StockCodeNo);
                        if (codeInfo != null)
                        {
                            {
                                if (codeInfo.StopStatus != "2")
                                {
                                    // Quotes are requested only for exchanges 1, 2, 3, 4 and 6. A
                                    // holding on any other exchange keeps a null quote, so
                                    // GetCommandPriceByConfig prices it at 0.
                                    if (tempitem.Exchange_no == 1
                                        || tempitem.Exchange_no == 2
                                        || tempitem.Exchange_no == 3
                                        || tempitem.Exchange_no == 4
                                        || tempitem.Exchange_no == 6)
                                    {
                                        quto = QuotationDataCenter.Instance.GetLastQuotation(tempitem.StockCodeNo, tempitem.Exchange_no, tempitem.StockCode);
                                        if (quto == null)
                                        {
                                            quto = QuotationDataCenter.Instance.SyncRequestStockQuotation(tempitem.Exchange_no, tempitem.StockCode);
                                            if (quto == null)
                                            {
                                                MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + "无法获取行情");
                                                continue;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + "：已停牌");
                                }
                            }
                        }
                        else
                        {
                            MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + "：无法获取证券信息");
                            continue;
                        }

                        // Every order from this pass is a sell. The account keys and Exchange_no
                        // are filled in after the quantity checks.
                        OrderInfoRsp orderinfo = new OrderInfoRsp()
                        {
                            MinUnit = tempitem.Min_Qty == 0 ? 100 : tempitem.Min_Qty,
                            Product_Name = account.Product_Name,
                            Exch_Group_Name = account.ExchGroupName,
                            Direction = 2,
                            StockCode = tempitem.StockCode,
                            StockName = tempitem.StockName,
                            StockCodeNo = tempitem.StockCodeNo
                        };
                        // The sell quantity is the smaller of the current and available
                        // quantities, truncated to MinUnit lots. Anything below one lot is
                        // skipped.
                        long orderQty = (long)tempitem.Current_qty;
                        if (orderQty > tempitem.Order_available_qty)
                        {
                            orderQty = (long)tempitem.Order_available_qty;
                        }
                        orderQty = (orderQty / orderinfo.MinUnit) * orderinfo.MinUnit;
                        if (orderQty < orderinfo.MinUnit)
                            continue;
                        orderinfo.VolumeTotalOriginal = orderQty;
                        // Applies the same STAR whole-remainder rule as the base-driven sells,
                        // here reading the holding's own available quantity.
                        if (orderinfo.StockCode.Length > 0 && ContractCodeCenter.IsSTARMarketCode(orderinfo.Exchange_no, orderinfo.StockCode) && tempitem.Order_available_qty < 200)
                        {
                            orderinfo.VolumeTotalOriginal = (long)tempitem.Order_available_qty;
                        }
                        orderinfo.Product_No = account.Product_No;
                        orderinfo.Exch_group_No = account.Exch_group_No;
                        orderinfo.Asset_account_No = account.AssetAccoNo;
                        orderinfo.Asset_Account_Name = account.AssetAccoName;
                        orderinfo.Exchange_no = tempitem.Exchange_no;
                        // Sales of unmatched holdings are priced with the selected SellPriceType.
                        orderinfo.LimitPrice = GetCommandPriceByConfig(orderinfo.StockCodeNo, orderinfo.Exchange_no, SellPriceType.ParamTag, quto);
                        orderinfo.Order_amt = orderinfo.VolumeTotalOriginal * orderinfo.LimitPrice;
                        if (this.IsFiliterAmt && orderinfo.Order_amt < this.FiliterAmt)
                        {
                            continue;
                        }
                        else if (this.IsFiliterNAVRate && orderinfo.Order_amt / account.NAV < this.FiliterNAVRate / 100)
                        {
                            continue;
                        }
                        else if (this.IsFiliterHKOrder && (orderinfo.Exchange_no == 3 || orderinfo.Exchange_no == 4))
                        {
                            continue;
                        }
                        string str = JSONHelper.CommandParamToJSON("NULL", account.ToAccouString(), account.NAV, (tempitem).Current_qty, (tempitem).Begin_qty, account.Available
                            , "卖出", "绝对数量", orderinfo.VolumeTotalOriginal.ToString(), "股", "", orderinfo.LimitPrice);
                        posindex++;
                        LogHelper.Logger.Debug("基准篮子自由交易 直接卖出:" + str + "[" + tempitem.StockCode + "]");
                        orderinfo.Str_Temp = posindex.ToString();
                        orderinfo.Remark = str;
                        orderList.Add(orderinfo);
                    }
                }
            }
            return orderList;
        }



        /// <summary>
        /// Opening-position mode. Its structure matches CalcAccountByPositionQty, but the base
        /// quantity is Begin_qty rather than Current_qty, and a stock without code info is logged
        /// but still sized here. The same exclusions, rounding, STAR rules, filters and
        /// unmatched-holding sales apply, and posindex again spans all accounts.
        /// </summary>
        private List<OrderInfoRsp> CalcAccountByBeginPositionQty(List<AccountModel> accounts, List<StockPositionInfo> positions)
        {
            List<OrderInfoRsp> orderList = new List<OrderInfoRsp>();
            int posindex = 0;
            foreach (var account in accounts)
            {
                foreach (var itemposition in positions)
                {
                    if (itemposition.Stock_type != 27 && itemposition.Stock_type != 2 && itemposition.Stock_type != 26 && itemposition.Stock_type != 32 && itemposition.Stock_type != 30 && itemposition.Stock_type != 57)
                    {
                        var target = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfoLocked()
                           .FirstOrDefault(p => p.Product_No == account.Product_No && p.Exch_group_No == account.Exch_group_No && p.AssetAccoNo == account.AssetAccoNo && p.StockCodeNo == itemposition.StockCodeNo);

                        QuotationData newQuto = null;
                        var codeInfo =
                            DataToNoMap.Instance.GetStockCodeByNo(itemposition.StockCodeNo);
                        if (codeInfo != null)
                        {
                            {
                                if (codeInfo.StopStatus != "2")
                                {
                                    newQuto = QuotationDataCenter.Instance.GetLastQuotation(itemposition.StockCodeNo, itemposition.Exchange_no, itemposition.StockCode);
                                    if (newQuto != null)
                                    {
                                        itemposition.Last_price = (double)newQuto.stockData.NewPrice / (double)newQuto.stockData.PriceUnit;
                                        if (newQuto.stockData.NewPrice <= 0)
                                            itemposition.Last_price = (double)newQuto.stockData.PrevClose / (double)newQuto.stockData.PriceUnit;
                                        itemposition.UpdateHolding();
                                    }
                                    else
                                    {
                                        newQuto = QuotationDataCenter.Instance.SyncRequestStockQuotation(itemposition.Exchange_no, itemposition.StockCode);
                                        if (newQuto != null)
                                        {
                                            itemposition.Last_price = (double)newQuto.stockData.NewPrice / (double)newQuto.stockData.PriceUnit;
                                            if (newQuto.stockData.NewPrice <= 0)
                                                itemposition.Last_price = (double)newQuto.stockData.PrevClose / (double)newQuto.stockData.PriceUnit;
                                            itemposition.UpdateHolding();
                                        }
                                        else
                                        {
                                            if (itemposition.Exchange_no == 1
                                                                    | itemposition.Exchange_no == 2
                                                                    | itemposition.Exchange_no == 3
                                                                    | itemposition.Exchange_no == 4
                                                                    | itemposition.Exchange_no == 6)
                                            {
                                                MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + "无法获取行情");
                                            }
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + ":已停牌");
                                }
                            }
                        }
                        else
                        {
                            MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + "无法获取该证券信息");
                        }

                        long orderQty = 0;
                        if (target != null)
                        {
                            // Example: the base opened with 8,000 shares, RatioValue is 100 and
                            // the target now holds 5,000, which gives a buy of 3,000. Only the
                            // base side uses opening quantities; the target side is still its
                            // current holding.
                            orderQty = (long)(itemposition.Begin_qty * RatioValue / 100d - target.Current_qty);
                        }
                        else
                        {
                            orderQty = (long)(itemposition.Begin_qty * RatioValue / 100d);
                        }
                        OrderInfoRsp orderinfo = new OrderInfoRsp() { MinUnit = itemposition.Min_Qty == 0 ? 100 : itemposition.Min_Qty, Product_Name = account.Product_Name, Exch_Group_Name = account.ExchGroupName, StockCode = itemposition.StockCode, StockName = itemposition.StockName, StockCodeNo = itemposition.StockCodeNo, Product_No = account.Product_No, Exch_group_No = account.Exch_group_No, Asset_account_No = account.AssetAccoNo, Asset_Account_Name = account.AssetAccoName, Exchange_no = itemposition.Exchange_no };
                        //买入
                        if (orderQty > 0)
                        {
                            bool isKCBStock = ContractCodeCenter.IsSTARMarketCode(itemposition.Exchange_no, itemposition.StockCode);
                            orderQty = BuyZeroDeal(orderQty, orderinfo.MinUnit, isKCBStock);
                            if (isKCBStock)
                            {
                                orderQty = KcbBuyCheck(itemposition, orderQty);
                            }
                            if (orderQty <= 0)
                                continue;
                            orderinfo.LimitPrice = GetCommandPriceByConfig(orderinfo.StockCodeNo, orderinfo.Exchange_no, BuyPriceType.ParamTag, newQuto);
                            orderinfo.Direction = 1;
                            orderinfo.VolumeTotalOriginal = orderQty;
                            if (orderinfo.StockCode.Length > 0 && ContractCodeCenter.IsSTARMarketCode(orderinfo.Exchange_no, orderinfo.StockCode) && orderinfo.VolumeTotalOriginal < 200)
                            {
                                continue;
                            }
                        }
                        else if (orderQty < 0 && target != null)
                        {
                            bool isKCBStock = ContractCodeCenter.IsSTARMarketCode(itemposition.Exchange_no, itemposition.StockCode);
                            var targetposition = new StockPositionInfo(target);
                            orderQty = SellZeroDeal(Math.Abs(orderQty), orderinfo.MinUnit, targetposition, true);
                            // 科创板处理
                            if (isKCBStock)
                            {
                                orderQty = KCBSellCheck(targetposition, orderQty, orderinfo);
                            }
                            if (orderQty <= 0)
                                continue;
                            orderinfo.LimitPrice = GetCommandPriceByConfig(orderinfo.StockCodeNo, orderinfo.Exchange_no, SellPriceType.ParamTag, newQuto);
                            orderinfo.Direction = 2;
                            long doQty = Math.Abs(orderQty);
                            // Here the one-lot minimum is checked only when the available quantity
                            // caps the sell. A sell that is not capped goes straight to lot
                            // truncation.
                            if (doQty > target.Order_available_qty)
                            {
                                doQty = (long)target.Order_available_qty;
                                if (doQty < orderinfo.MinUnit)
                                    continue;
                            }
                            doQty = (doQty / orderinfo.MinUnit) * orderinfo.MinUnit;
                            orderinfo.VolumeTotalOriginal = doQty;

                            if (orderinfo.StockCode.Length > 0 && ContractCodeCenter.IsSTARMarketCode(orderinfo.Exchange_no, orderinfo.StockCode) && target.Order_available_qty < 200)
                            {
                                orderinfo.VolumeTotalOriginal = (long)target.Order_available_qty;
                            }
                        }
                        else
                        {
                            continue;
                        }

                        orderinfo.Order_amt = orderinfo.VolumeTotalOriginal * orderinfo.LimitPrice;
                        if (IsFiliterAmt && orderinfo.Order_amt < FiliterAmt)
                        {
                            continue;
                        }
                        else if (IsFiliterNAVRate && orderinfo.Order_amt / account.NAV < FiliterNAVRate / 100)
                        {
                            continue;
                        }
                        else if (IsFiliterHKOrder && (orderinfo.Exchange_no == 3 || orderinfo.Exchange_no == 4))
                        {
                            continue;
                        }
                        string str = JSONHelper.CommandParamToJSON("NULL", account.ToAccouString(), account.NAV, (itemposition).Current_qty, (itemposition).Begin_qty, account.Available
                            , (orderinfo.Direction == 1 ? "买入" : "卖出"), "绝对数量", orderinfo.VolumeTotalOriginal.ToString(), "股", "", orderinfo.LimitPrice);
                        LogHelper.Logger.Info("基准篮子自由交易:" + str + "[" + itemposition.StockCode + "]");
                        posindex++;
                        orderinfo.Str_Temp = posindex.ToString();
                        orderinfo.Remark = str;
                        orderList.Add(orderinfo);
                    }
                }
                // Same unmatched-holding sale pass as in CalcAccountByPositionQty, for this
                // account.
                List<StockPositionInfo> unTradePositions = new List<StockPositionInfo>();
                var currentPositions = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfoLocked()
                    .Where(p => p.Product_No == account.Product_No && p.Exch_group_No == account.Exch_group_No && p.AssetAccoNo == account.AssetAccoNo && p.Invest_type == 1);

                foreach (var tempitem in currentPositions)
                {
                    if (tempitem.Stock_type != 27 && tempitem.Stock_type != 2 && tempitem.Stock_type != 26 && tempitem.Stock_type != 32 && tempitem.Stock_type != 30 && tempitem.Stock_type != 57
                        && positions.FirstOrDefault(p => p.StockCodeNo == tempitem.StockCodeNo) == null)
                    {
                        unTradePositions.Add(new StockPositionInfo(tempitem));
                    }
                }

                if (currentPositions != null && currentPositions.Count() > 0 && unTradePositions.Count() != 0)
                {
                    foreach (var tempitem in unTradePositions)
                    {
                        QuotationData quto = null;
                        var codeInfo =
                            DataToNoMap.Instance.GetStockCodeByNo(tempitem.StockCodeNo);
                        if (codeInfo != null)
                        {
                            {
                                if (codeInfo.StopStatus != "2")
                                {
                                    if (tempitem.Exchange_no == 1
                                        || tempitem.Exchange_no == 2
                                        || tempitem.Exchange_no == 3
                                        || tempitem.Exchange_no == 4
                                        || tempitem.Exchange_no == 6)
                                    {
                                        quto = QuotationDataCenter.Instance.GetLastQuotation(tempitem.StockCodeNo, tempitem.Exchange_no, tempitem.StockCode);
                                        if (quto == null)
                                        {
                                            quto = QuotationDataCenter.Instance.SyncRequestStockQuotation(tempitem.Exchange_no, tempitem.StockCode);
                                            if (quto == null)
                                            {
                                                MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + "无法获取行情");
                                                continue;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + ":已停牌");
                                }
                            }
                        }
                        else
                        {
                            MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + ":无法获取证券信息");
                        }

                        OrderInfoRsp orderinfo = new OrderInfoRsp()
                        {
                            MinUnit = tempitem.Min_Qty == 0 ? 100 : tempitem.Min_Qty,
                            Product_Name = account.Product_Name,
                            Exch_Group_Name = account.ExchGroupName,
                            Direction = 2,
                            StockCode = tempitem.StockCode,
                            StockName = tempitem.StockName,
                            StockCodeNo = tempitem.StockCodeNo
                        };
                        long orderQty = (long)tempitem.Current_qty;
                        if (orderQty > tempitem.Order_available_qty)
                        {
                            orderQty = (long)tempitem.Order_available_qty;
                        }
                        orderQty = (orderQty / orderinfo.MinUnit) * orderinfo.MinUnit;
                        if (orderQty < orderinfo.MinUnit)
                            continue;
                        orderinfo.VolumeTotalOriginal = orderQty;
                        orderinfo.VolumeTotalOriginal = orderQty;
                        if (orderinfo.StockCode.Length > 0 && ContractCodeCenter.IsSTARMarketCode(orderinfo.Exchange_no, orderinfo.StockCode) && tempitem.Order_available_qty < 200)
                        {
                            orderinfo.VolumeTotalOriginal = (long)tempitem.Order_available_qty;
                        }
                        orderinfo.Product_No = account.Product_No;
                        orderinfo.Exch_group_No = account.Exch_group_No;
                        orderinfo.Asset_account_No = account.AssetAccoNo;
                        orderinfo.Asset_Account_Name = account.AssetAccoName;
                        orderinfo.Exchange_no = tempitem.Exchange_no;

                        orderinfo.LimitPrice = GetCommandPriceByConfig(orderinfo.StockCodeNo, orderinfo.Exchange_no, SellPriceType.ParamTag, quto);
                        orderinfo.Order_amt = orderinfo.VolumeTotalOriginal * orderinfo.LimitPrice;
                        if (this.IsFiliterAmt && orderinfo.Order_amt < this.FiliterAmt)
                        {
                            continue;
                        }
                        else if (this.IsFiliterNAVRate && orderinfo.Order_amt / account.NAV < this.FiliterNAVRate / 100)
                        {
                            continue;
                        }
                        else if (this.IsFiliterHKOrder && (orderinfo.Exchange_no == 3 || orderinfo.Exchange_no == 4))
                        {
                            continue;
                        }
                        string str = JSONHelper.CommandParamToJSON("NULL", account.ToAccouString(), account.NAV, (tempitem).Current_qty, (tempitem).Begin_qty, account.Available
                            , "卖出", "绝对数量", orderinfo.VolumeTotalOriginal.ToString(), "股", "", orderinfo.LimitPrice);
                        LogHelper.Logger.Info("基准篮子自由交易:" + str + "[" + tempitem.StockCode + "]");
                        posindex++;
                        orderinfo.Str_Temp = posindex.ToString();
                        orderinfo.Remark = str;
                        orderList.Add(orderinfo);
                    }
                }
            }
            return orderList;
        }
        /// <summary>
        /// NAV-ratio mode. It converts the base holding's value into a target quantity by scaling
        /// with the ratio of the target's NAV to the source account's NAV. navFlag 1 uses NAV and 2
        /// uses Pd_Nav. An empty position list returns an empty result.
        /// </summary>
        private List<OrderInfoRsp> CalcAccountByNavRatio(List<AccountModel> accounts, List<StockPositionInfo> positions, int navFlag)
        {
            List<OrderInfoRsp> orderList = new List<OrderInfoRsp>();
            int posindex = 0;
            if (positions.Count > 0)
            {
                // The source account is found from the first base position's product, group and
                // asset account only, so every base position is sized against that one account's
                // NAV.
                var srcAccount = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().FirstOrDefault(p => p.AssetAccoNo == positions.FirstOrDefault().AssetAccoNo && p.Exch_group_No == positions.FirstOrDefault().Exch_group_No && p.Product_No == positions.FirstOrDefault().Product_No);
                double srcNAV = srcAccount.NAV;
                if (navFlag == 2)
                {
                    srcNAV = srcAccount.Pd_Nav;
                }
                foreach (var account in accounts)
                {
                    // The target's NAV is read once per account and used for every position of
                    // that account.
                    double destNAV = account.NAV;
                    if (navFlag == 2)
                    {
                        destNAV = account.Pd_Nav;
                    }
                    foreach (var itemposition in positions)
                    {
                        if (itemposition.Stock_type != 27 && itemposition.Stock_type != 2 && itemposition.Stock_type != 26 && itemposition.Stock_type != 32 && itemposition.Stock_type != 30 && itemposition.Stock_type != 57)
                        {
                            var target = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfoLocked()
                               .FirstOrDefault(p => p.Product_No == account.Product_No && p.Exch_group_No == account.Exch_group_No && p.AssetAccoNo == account.AssetAccoNo && p.StockCodeNo == itemposition.StockCodeNo);
                            QuotationData newQuto = null;
                            var codeInfo =
                            DataToNoMap.Instance.GetStockCodeByNo(itemposition.StockCodeNo);
                            if (codeInfo != null)
                            {
                                {
                                    if (codeInfo.StopStatus != "2")
                                    {
                                        newQuto = QuotationDataCenter.Instance.GetLastQuotation(itemposition.StockCodeNo, itemposition.Exchange_no, itemposition.StockCode);
                                        if (newQuto != null)
                                        {
                                            itemposition.Last_price = (double)newQuto.stockData.NewPrice / (double)newQuto.stockData.PriceUnit;
                                            if (newQuto.stockData.NewPrice <= 0)
                                                itemposition.Last_price = (double)newQuto.stockData.PrevClose / (double)newQuto.stockData.PriceUnit;
                                            itemposition.UpdateHolding();
                                        }
                                        else
                                        {
                                            newQuto = QuotationDataCenter.Instance.SyncRequestStockQuotation(itemposition.Exchange_no, itemposition.StockCode);
                                            if (newQuto != null)
                                            {
                                                itemposition.Last_price = (double)newQuto.stockData.NewPrice / (double)newQuto.stockData.PriceUnit;
                                                if (newQuto.stockData.NewPrice <= 0)
                                                    itemposition.Last_price = (double)newQuto.stockData.PrevClose / (double)newQuto.stockData.PriceUnit;
                                                itemposition.UpdateHolding();
                                            }
                                            else
                                            {
                                                if (itemposition.Exchange_no == 1
                                                                    | itemposition.Exchange_no == 2
                                                                    | itemposition.Exchange_no == 3
                                                                    | itemposition.Exchange_no == 4
                                                                    | itemposition.Exchange_no == 6)
                                                {
                                                    MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + "无法获取行情");
                                                }
                                                continue;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + ":已停牌");
                                    }
                                }
                            }
                            else
                            {
                                MessageLogCenter.Instance.AddErrorMessage(itemposition.StockCode + ":无法获取证券信息");
                            }

                            // Holding values are recalculated before they are read. Exchanges 3
                            // and 4 use CalculateHoldPandlHK, and all others use
                            // CalculateHoldPandl.
                            if (itemposition.Exchange_no == 3
                                 || itemposition.Exchange_no == 4)
                            {
                                itemposition.CalculateHoldPandlHK();
                            }
                            else
                            {
                                itemposition.CalculateHoldPandl();
                            }
                            double holding_Amt = itemposition.Holding_amt;
                            // The holding amount is multiplied by the rate that HKRateDC returns
                            // for the position's exchange, so positions on different exchanges are
                            // compared in one value.
                            holding_Amt = itemposition.Holding_amt * HKRateDC.Ins.GetAvgRate(itemposition.Exchange_no);


                            long orderQty = 0;
                            if (target != null)
                            {
                                // Quantity = holding_Amt × RatioValue × destNAV / (srcNAV × 100 ×
                                // Calc_Price), minus the target's holding. Example: 100,000 × 100
                                // × 2,000,000 / (1,000,000 × 100 × 10) = 20,000 shares. A
                                // Calc_Price under 0.00001 leaves the quantity at 0, and the
                                // position is skipped.
                                if (itemposition.Calc_Price >= 0.00001)
                                    orderQty = (long)(holding_Amt * RatioValue * destNAV / (srcNAV * 100 * itemposition.Calc_Price) - target.Current_qty);
                            }
                            else if (itemposition.Calc_Price >= 0.00001)
                                orderQty = (long)(holding_Amt * RatioValue * destNAV / (srcNAV * 100 * itemposition.Calc_Price));

                            // Unlike the other modes, this order also carries Exchange_name.
                            OrderInfoRsp orderinfo = new OrderInfoRsp()
                            {
                                MinUnit = itemposition.Min_Qty == 0 ? 100 : itemposition.Min_Qty,
                                Product_Name = account.Product_Name,
                                Exch_Group_Name = account.ExchGroupName,
                                StockCode = itemposition.StockCode,
                                StockName = itemposition.StockName,
                                StockCodeNo = itemposition.StockCodeNo,
                                Product_No = account.Product_No,
                                Exch_group_No = account.Exch_group_No,
                                Asset_account_No = account.AssetAccoNo,
                                Asset_Account_Name = account.AssetAccoName,
                                Exchange_no = itemposition.Exchange_no,
                                Exchange_name = itemposition.Exchange_name
                            };
                            //买入
                            if (orderQty > 0)
                            {
                                bool isSTASellStock = ContractCodeCenter.IsSTARMarketCode(itemposition.Exchange_no, itemposition.StockCode);
                                orderQty = BuyZeroDeal(orderQty, orderinfo.MinUnit, isSTASellStock);
                                // 科创板买股判断
                                if (isSTASellStock)
                                {
                                    orderQty = KcbBuyCheck(itemposition, orderQty);
                                }
                                if (orderQty <= 0)
                                    continue;
                                orderinfo.Direction = 1;
                                orderinfo.VolumeTotalOriginal = orderQty;
                                orderinfo.LimitPrice = GetCommandPriceByConfig(orderinfo.StockCodeNo, orderinfo.Exchange_no, BuyPriceType.ParamTag, newQuto);
                                if (orderinfo.StockCode.Length > 0 && ContractCodeCenter.IsSTARMarketCode(orderinfo.Exchange_no, orderinfo.StockCode) && orderinfo.VolumeTotalOriginal < 200)
                                {
                                    continue;
                                }
                            }
                            else if (orderQty < 0 && target != null)
                            {
                                bool isKCBStock = ContractCodeCenter.IsSTARMarketCode(itemposition.Exchange_no, itemposition.StockCode);
                                var targetposition = new StockPositionInfo(target);
                                orderQty = SellZeroDeal(Math.Abs(orderQty), orderinfo.MinUnit, targetposition, true);
                                // 科创板判断
                                if (isKCBStock)
                                {
                                    orderQty = KCBSellCheck(targetposition, orderQty, orderinfo);
                                }
                                if (orderQty <= 0)
                                    continue;
                                orderinfo.Direction = 2;
                                long doQty = Math.Abs(orderQty);
                                if (doQty > target.Order_available_qty)
                                {
                                    doQty = (long)target.Order_available_qty;
                                }
                                doQty = (doQty / orderinfo.MinUnit) * orderinfo.MinUnit;
                                orderinfo.VolumeTotalOriginal = doQty;
                                // The price is fetched before the one-lot check, but an order
                                // under one lot is still dropped.
                                orderinfo.LimitPrice = GetCommandPriceByConfig(orderinfo.StockCodeNo, orderinfo.Exchange_no, SellPriceType.ParamTag, newQuto);
                                if (doQty < orderinfo.MinUnit)
                                {
                                    continue;
                                }
                                if (orderinfo.StockCode.Length > 0 && ContractCodeCenter.IsSTARMarketCode(orderinfo.Exchange_no, orderinfo.StockCode) && target.Order_available_qty < 200)
                                {
                                    orderinfo.VolumeTotalOriginal = (long)target.Order_available_qty;
                                }
                            }
                            else
                            {
                                continue;
                            }

                            orderinfo.Order_amt = orderinfo.VolumeTotalOriginal * orderinfo.LimitPrice;
                            if (this.IsFiliterAmt && orderinfo.Order_amt < this.FiliterAmt)
                            {
                                continue;
                            }
                            else if (this.IsFiliterNAVRate && orderinfo.Order_amt / account.NAV < this.FiliterNAVRate / 100)
                            {
                                continue;
                            }
                            else if (this.IsFiliterHKOrder && (orderinfo.Exchange_no == 3 || orderinfo.Exchange_no == 4))
                            {
                                continue;
                            }
                            string str = JSONHelper.CommandParamToJSON("NULL", account.ToAccouString(), account.NAV, (itemposition).Current_qty, (itemposition).Begin_qty, account.Available
                            , (orderinfo.Direction == 1 ? "买入" : "卖出"), "绝对数量", orderinfo.VolumeTotalOriginal.ToString(), "股", "", orderinfo.LimitPrice);
                            posindex++;
                            LogHelper.Logger.Info("基准篮子自由交易:" + str + "[" + itemposition.StockCode + "]");
                            orderinfo.Str_Temp = posindex.ToString();
                            orderList.Add(orderinfo);
                        }
                    }
                    // Same unmatched-holding sale pass as the other modes, built for each target
                    // account after its base positions.
                    List<StockPositionInfo> unTradePositions = new List<StockPositionInfo>();
                    var currentPositions = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfoLocked().Where(p => p.Product_No == account.Product_No && p.Exch_group_No == account.Exch_group_No && p.AssetAccoNo == account.AssetAccoNo && p.Invest_type == 1);

                    foreach (var tempitem in currentPositions)
                    {
                        if (positions.FirstOrDefault(p => p.StockCodeNo == tempitem.StockCodeNo) == null
                            && tempitem.Stock_type != 27 && tempitem.Stock_type != 2 && tempitem.Stock_type != 26 && tempitem.Stock_type != 32 && tempitem.Stock_type != 30 && tempitem.Stock_type != 57)
                        {
                            unTradePositions.Add(new StockPositionInfo(tempitem));
                        }
                    }

                    if (currentPositions != null && currentPositions.Count() > 0 && unTradePositions.Count() != 0)
                    {
                        foreach (var tempitem in unTradePositions)
                        {
                            QuotationData quto = null;
                            var codeInfo =
                            DataToNoMap.Instance.GetStockCodeByNo(tempitem.StockCodeNo);
                            if (codeInfo != null)
                            {
                                {
                                    if (codeInfo.StopStatus != "2")
                                    {
                                        if (tempitem.Exchange_no == 1
                                            || tempitem.Exchange_no == 2
                                            || tempitem.Exchange_no == 3
                                            || tempitem.Exchange_no == 4
                                            || tempitem.Exchange_no == 6)
                                        {
                                            quto = QuotationDataCenter.Instance.GetLastQuotation(tempitem.StockCodeNo, tempitem.Exchange_no, tempitem.StockCode);
                                            if (quto == null)
                                            {
                                                quto = QuotationDataCenter.Instance.SyncRequestStockQuotation(tempitem.Exchange_no, tempitem.StockCode);
                                                if (quto == null)
                                                {
                                                    MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + "无法获取行情");
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + ":已停牌");
                                    }
                                }
                            }
                            else
                            {
                                MessageLogCenter.Instance.AddErrorMessage(tempitem.StockCode + ":无法获取证券信息");
                            }
                            OrderInfoRsp orderinfo = new OrderInfoRsp()
                            {
                                MinUnit = tempitem.Min_Qty == 0 ? 100 : tempitem.Min_Qty,
                                Product_Name = account.Product_Name,
                                Exch_Group_Name = account.ExchGroupName,
                                Direction = 2,
                                StockCode = tempitem.StockCode,
                                StockName = tempitem.StockName,
                                StockCodeNo = tempitem.StockCodeNo
                            };
                            long orderQty = (long)tempitem.Current_qty;
                            if (orderQty > tempitem.Order_available_qty)
                            {
                                orderQty = (long)tempitem.Order_available_qty;
                            }
                            orderQty = (orderQty / orderinfo.MinUnit) * orderinfo.MinUnit;
                            if (orderQty < orderinfo.MinUnit)
                                continue;
                            orderinfo.VolumeTotalOriginal = orderQty;
                            orderinfo.VolumeTotalOriginal = orderQty;
                            if (orderinfo.StockCode.Length > 0 && ContractCodeCenter.IsSTARMarketCode(orderinfo.Exchange_no, orderinfo.StockCode) && tempitem.Order_available_qty < 200)
                            {
                                orderinfo.VolumeTotalOriginal = (long)tempitem.Order_available_qty;
                            }
                            orderinfo.Product_No = account.Product_No;
                            orderinfo.Exch_group_No = account.Exch_group_No;
                            orderinfo.Asset_account_No = account.AssetAccoNo;
                            orderinfo.Asset_Account_Name = account.AssetAccoName;
                            orderinfo.Exchange_no = tempitem.Exchange_no;
                            orderinfo.LimitPrice = GetCommandPriceByConfig(orderinfo.StockCodeNo, orderinfo.Exchange_no, SellPriceType.ParamTag, quto);
                            orderinfo.Order_amt = orderinfo.VolumeTotalOriginal * orderinfo.LimitPrice;
                            if (IsFiliterAmt && orderinfo.Order_amt < FiliterAmt)
                            {
                                continue;
                            }
                            else if (IsFiliterNAVRate && orderinfo.Order_amt / account.NAV < FiliterNAVRate / 100)
                            {
                                continue;
                            }
                            else if (this.IsFiliterHKOrder && (orderinfo.Exchange_no == 3 || orderinfo.Exchange_no == 4))
                            {
                                continue;
                            }
                            string str = JSONHelper.CommandParamToJSON("NULL", account.ToAccouString(), account.NAV, (tempitem).Current_qty, (tempitem).Begin_qty, account.Available
                            , "卖出", "绝对数量", orderinfo.VolumeTotalOriginal.ToString(), "股", "", orderinfo.LimitPrice);
                            posindex++;
                            LogHelper.Logger.Info("基准篮子自由交易:" + str + "[" + tempitem.StockCode + "]");
                            orderinfo.Str_Temp = posindex.ToString();
                            orderList.Add(orderinfo);
                        }
                    }
                    posindex++;
                }
            }
            return orderList;
        }

        /// <summary>
        /// Returns the limit price for a price-type tag from the given quote. It returns 0 when the
        /// quote is null or the tag is 99. If the chosen price is below 0.00001, it falls back to
        /// tag 0 and then to tag 2. The result is rounded to the exchange's tick precision.
        /// </summary>
        private double GetCommandPriceByConfig(int stockcodeno, int exch_no, int pricetype, QuotationData quto)
        {
            if (quto == null)
                return 0d;
            if (pricetype == 99)
                return 0d;
            double price = ContractCodeCenter.GetQutationPriceByPriceType(pricetype, quto.stockData, exch_no);
            // Example: when the chosen bid level is empty, the latest price (tag 0) is used, and
            // if that is also empty, the tag-2 price.
            if (price < 0.00001)
            {
                price = ContractCodeCenter.GetQutationPriceByPriceType(0, quto.stockData, exch_no);
                if (price < 0.00001)
                {
                    price = ContractCodeCenter.GetQutationPriceByPriceType(2, quto.stockData, exch_no);
                }
            }
            // Exchanges 3 and 4 round to the decimals of the price step from
            // HKMinimumPriceDataCenter. The band is chosen by the tag-0 price and the stock type,
            // and a missing code entry counts as stock type 1.
            if (exch_no == 3
                    || exch_no == 4)
            {
                var codeinfo = CodeDC.Ins.FastFindFirst(stockcodeno);
                var LastPrice = ContractCodeCenter.GetQutationPriceByPriceType(0, quto.stockData, exch_no);
                var hkPriceFiltermodel = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o => o.begin_price <= LastPrice && LastPrice < o.end_price && (codeinfo == null ? 1 : codeinfo.CodeInfo.StockType) == o.stock_type);
                // With no matching band the step stays 0.001, which rounds to 3 decimals.
                float stepPrice = 0.001f;
                if (hkPriceFiltermodel != null)
                {
                    stepPrice = (float)hkPriceFiltermodel.step_price;
                }
                int p = GetPrecision(stepPrice);
                price = Math.Round(price, p);
            }
            else
            {
                // Other exchanges round to the Precision of the code entry. Without an entry the
                // price stays unrounded.
                var cdeinfo = DataToNoMap.Instance.GetStockCodeByNo(stockcodeno);
                if (cdeinfo != null)
                {
                    price = Math.Round(price, cdeinfo.Precision);
                }
            }
            return price;
        }

        /// <summary>
        /// Counts the decimals of a price step from its text form. For example, 0.005 gives
        /// "0.005", whose dot is at index 1, so the result is 5 - 1 - 1 = 3. A whole step such as 1
        /// has no dot and gives 0.
        /// </summary>
        private int GetPrecision(float priceTick)
        {
            string sn = priceTick.ToString("0.##########");
            int index = sn.IndexOf('.');
            return index > 0 ? sn.Length - index - 1 : 0;
        }

        /// <summary>
        /// Handles the reply to one sent order. It either passes the reply to the feedback dialog
        /// or records it on the matching entry in SendOrderdList, and it always updates the success
        /// and failure counts.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // The handler removes itself from the request first, so each request is handled once.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            // after_confirm defaults to true. In that case the NewStockOrderHintViewModel attached
            // to the request by SendCommandInfo handles the reply.
            if (ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true))
            {
                NewStockOrderHintViewModel viewmdoel = req.HintViewModel as NewStockOrderHintViewModel;
                if (viewmdoel != null)
                    viewmdoel.Instance_OnReceviedCallBack(req, unpacker);
            }
            else
            {
                // Str_Temp was copied into the request's StrTag, so the reply finds its order by
                // that tag. Tags are unique within one calculated list.
                var orderinfo = SendOrderdList.FirstOrDefault(p => p.Str_Temp == req.StrTag);
                if (orderinfo != null)
                {
                    orderinfo.ReturnFlag = req.IsSuccess;
                    orderinfo.OrderMsg = req.ErrorMessage;
                    if (req.IsSuccess)
                    {
                        TrdSecuAppr.GetFunctdsecuL_3_8Models(req, unpacker);
                        orderinfo.OrderMsg = "订单下达成功";
                    }
                    else
                        MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
                }
            }
            // Both paths update the counters, so they cover every reply whatever the after_confirm
            // setting.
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
        /// 下单
        /// </summary>
        private void SendCommandInfo(List<OrderInfoRsp> sendOrderInfos, object HintViewModel = null)
        {
            // Orders flagged HasError are left out. The rest are grouped by stock, asset account,
            // product and exchange group, and GetOrderBatchNo is called once per group before that
            // group's orders are sent.
            foreach (var sendCommands in sendOrderInfos.Where(o => !o.HasError).GroupBy(p => new { p.StockCode, p.Asset_account_No, p.Product_No, p.Exch_group_No }))
            {
                var userInfo = OperatorManager.Instance.GetOperatorInfo();
                if (userInfo != null)
                {
                    userInfo.GetOrderBatchNo();
                }
                var templist = sendCommands.ToList();
                foreach (var itemCommand in templist)
                {
                    // Each request is built from the operator's CommonDTO. Its menu number is
                    // looked up from the request's function code.
                    ReqFunctdsecuL_4_138DTO reqDWTrans2DTO = new ReqFunctdsecuL_4_138DTO(userInfo.CommonDTO);
                    reqDWTrans2DTO.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqDWTrans2DTO.CommonDTO.function_code);
                    reqDWTrans2DTO.order_oper_way = "89";
                    reqDWTrans2DTO.exch_group_no = itemCommand.Exch_group_No;
                    reqDWTrans2DTO.asset_acco_no = itemCommand.Asset_account_No;
                    reqDWTrans2DTO.combo_code = itemCommand.ComboCode;
                    reqDWTrans2DTO.exch_no = itemCommand.Exchange_no;
                    reqDWTrans2DTO.stock_code = itemCommand.StockCode;
                    reqDWTrans2DTO.order_dir = itemCommand.Direction;
                    reqDWTrans2DTO.order_qty = itemCommand.VolumeTotalOriginal;
                    reqDWTrans2DTO.order_price = itemCommand.LimitPrice;
                    // Exchanges 3 and 4 take the price_type of the declaration type chosen in the
                    // window. Every other exchange sends price_type 1.
                    if (reqDWTrans2DTO.exch_no == 3 || reqDWTrans2DTO.exch_no == 4)
                    {
                        reqDWTrans2DTO.price_type = this.DeclareTypeInfo.Qty_type;
                    }
                    else
                    {
                        reqDWTrans2DTO.price_type = 1;
                    }
                    reqDWTrans2DTO.order_batch_no = itemCommand.Batch_no;
                    // The StrTag and the attached HintViewModel are what let
                    // Instance_OnReceviedCallBack match the reply to its order and dialog.
                    reqDWTrans2DTO.StrTag = itemCommand.Str_Temp;
                    reqDWTrans2DTO.IntTag = itemCommand.Product_No;

                    reqDWTrans2DTO.HintViewModel = HintViewModel;
                    string lastMsg;
                    // Sends asynchronously with a timeout argument of 5000 and registers the reply
                    // handler. If the send itself fails, the message is shown and the loop moves
                    // on to the next order.
                    if (!userInfo.TradeLogic.AsyncSend(reqDWTrans2DTO, out lastMsg, Instance_OnReceviedCallBack, 5000))
                    {
                        AlertError(lastMsg);
                    }
                }
            }
        }
    }
}
