/*
 * Drives a single-security command entry form: it lists the command accounts, tracks the chosen
 * account, security, direction and price, and turns the entered Volume into a share quantity
 * according to the selected quantity type. That quantity feeds the on-screen buyable or sellable
 * figures, the validation in CheckData, the optional pre-compliance risk trial, and the command
 * request built and sent asynchronously in DirectCommand. Capital, position, account and
 * combination pushes arrive through subscriptions and recompute the shown figures for the selected
 * account only. NeedUpdate gates recomputation while several properties change together. The form
 * setup is written back to _localConfig and saved on UnInit or on a stop-work event.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Converter;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom.Interface;
using Telerik.Windows.Controls;
using System.Windows.Documents;

namespace TradeBase.SingleComm
{
    /// <summary>
    /// Relies on inherited members such as Price, Volume, QtyTypeInfo, PriceMode, the direction
    /// flags IsSelectBuy, IsSelectSell and IsAimRatio, and _localConfig, and overrides the base
    /// hooks for validation, risk trial, submission and change notifications.
    /// </summary>
    public class SingleCommViewModel : TradeBaseViewModel
    {
        public int ModelCount;
        /// <summary>
        /// Raw list built in Init from the in-stock account data center; AccountInfos is a
        /// pinyin-sorted copy of it, and later pushes add to AccountInfos only.
        /// </summary>
        public List<AccountInfoModel> AccountInfoList;
        /// <summary>
        /// Soft warnings that CheckData collects, comma-separated and ending in a closing notice; a
        /// non-empty value forces the confirmation dialog in OrderConfirm and is shown above the
        /// order summary.
        /// </summary>
        string ErrorMsg = "";
        /// <summary>
        /// Set by CalcOneQtyv when a STAR Market quantity breaks the minimum-lot rule;
        /// DirectCommand either stops with it or asks the user to continue, depending on NeedStop.
        /// </summary>
        string KCBErrorMsg = "";
        /// <summary>
        /// Together with BuyLess and SellMore this flag comes from the achieve_goal setting, and
        /// exactly one of the three is true after the constructor or DoSetParam runs.
        /// </summary>
        private bool ApproachGoal;
        /// <summary>
        /// In target-ratio mode, BuyLess forces the quantity to 0 when the holding is already at or
        /// above the target, so that side never sells.
        /// </summary>
        private bool BuyLess;
        /// <summary>
        /// In target-ratio mode, SellMore forces the quantity to 0 when the holding is below the
        /// target, so that side never buys.
        /// </summary>
        private bool SellMore;
        /// <summary>
        /// Read from the link_hold setting; when true, the selected account is published so linked
        /// position views follow it.
        /// </summary>
        private bool _linkHold;
        /// <summary>
        /// When set together with KCBErrorMsg, DirectCommand shows the message and aborts instead
        /// of asking for confirmation; CalcOneQtyv sets it only for buys below the STAR minimum.
        /// </summary>
        private bool NeedStop;
        /// <summary>
        /// Upper and lower limit prices cached from the latest quotation; they cap the estimated
        /// market-order price in GetOrderCaclPrice and price the command amount of market orders in
        /// DirectCommand.
        /// </summary>
        private double UpPrice;
        private double DownPrice;
        /// <summary>
        /// The chosen shortcut value as a fraction, for example a shortcut of 50 gives 0.5, which
        /// SetVolumByCheck multiplies into Volume.
        /// </summary>
        private double CurrentDenominator = 1d;
        /// <summary>
        /// Cleared while a position double-click selects an account, so SelectAccount does not echo
        /// the selection back to the position view that caused it.
        /// </summary>
        private bool _needPush = true;
        private Telerik.Windows.Controls.InputMode timeInputMode;
        private ObservableCollection<DateTime> blackoutDates;
        /// <summary>
        /// 不可交易日期.
        /// </summary>
        public ObservableCollection<DateTime> BlackoutDates
        {
            // A null backing field yields a new empty collection on each read and nothing is
            // stored, so bindings see an empty list until a code is chosen.
            get
            {
                if (blackoutDates == null)
                    return new ObservableCollection<DateTime>();

                return blackoutDates;
            }
            set
            {
                SetProperty(ref blackoutDates, value, () => this.BlackoutDates);
            }
        }


        /// <summary>
        /// The client and config types must be set before Subscribe and Init, because both read
        /// _configType. IntSetConfig runs after Init so the saved account can be matched against
        /// the freshly built AccountInfos.
        /// </summary>
        public SingleCommViewModel()
        {
            _clientType = ClientType.Comm;
            _configType = ConfigType.SingleComm;
            Subscribe();
            DownExpandCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(OnDownExpandCommandExecuted);
            // PB systems let the end of the command carry a time of day; other systems pick only a
            // date, and DirectCommand then uses the 15:00 time set below.
            if (WELVAVEX.Client.Commom.ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = Telerik.Windows.Controls.InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode = Telerik.Windows.Controls.InputMode.DatePicker;
            }
            // InitDate is read as an eight-digit number whose first four digits are the year, the
            // next two the month and the last two the day; a shorter value makes Substring throw.
            var t = WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            CommandEndDate = new DateTime(int.Parse(t.Substring(0, 4)), int.Parse(t.Substring(4, 2)), int.Parse(t.Substring(6, 2)), 15, 0, 0);
            Init();

            // A setting of 1 selects BuyLess, 2 selects SellMore, and any other value, including
            // the default 3, selects ApproachGoal.
            var achieveGoal = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(_configType, "achieve_goal", 3);
            if (achieveGoal == 1)
            {
                BuyLess = true;
                SellMore = ApproachGoal = false;
            }
            else if (achieveGoal == 2)
            {
                SellMore = true;
                ApproachGoal = BuyLess = false;
            }
            else
            {
                ApproachGoal = true;
                BuyLess = SellMore = false;
            }

            IntSetConfig();

            // On a stop-work event the current form setup is saved through ForceToSave.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }


        public Microsoft.Practices.Prism.Commands.DelegateCommand<Object> DownExpandCommand
        {
            private set;
            get;
        }

        /// <summary>
        /// Clears the selection when the account drop-down is expanded, which also runs the
        /// AccountInfo setter with null, and moves focus to the control registered under the key
        /// AccountInfo.
        /// </summary>
        private void OnDownExpandCommandExecuted(Object obj)
        {
            AccountInfo = null;
            NotifyControlFocusHandler("AccountInfo");
        }


        /// <summary>
        /// Hides the base parameterless Init and calls the base overload for this config type
        /// first, so PriceMode, price types and shortcut keys are loaded before accounts are built.
        /// Accounts pass if the product filter accepts them and their asset account type is Normal
        /// or Option.
        /// </summary>
        public new void Init()
        {
            Init(_configType, false, false);
            AccountInfoList = new List<AccountInfoModel>();
            PriceMode = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "price_model", true);
            InitPriceType();
            ShortCutKeyInit();
            // With no account source the method returns here, which also skips the link-hold
            // publish and the combination list refresh at the end.
            if (AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts() == null) return;
            foreach (var account in AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts())
            {
                if (WELVAVEX.Client.DataCenter.FilterAccountHelper.filterCommandAccountByPdNo(account.Product_No))
                {
                    if (account.AssetAccoType == (int)AssetAccountType.Normal || account.AssetAccoType == (int)AssetAccountType.Option)
                    {
                        var info = new AccountInfoModel()
                        {
                            OperatorID = account.OperatorID,
                            TradeCodes = account.TradeCodes,
                            Product_No = account.Product_No,
                            AssetAccoNo = account.AssetAccoNo,
                            CoNo = account.CoNo,
                            Exch_group_Name = account.ExchGroupName,
                            Exch_group_No = account.Exch_group_No,
                            Product_Name = account.Product_Name,
                            AssetAccoName = account.AssetAccoName
                        };
                        // SetPinYin fills the PinYin key used right below to sort the drop-down.
                        info.SetPinYin();
                        AccountInfoList.Add(info);
                    }
                }
            }
            AccountInfos = new ObservableCollection<AccountInfoModel>(AccountInfoList.OrderBy(p => p.PinYin));
            _clientType = ClientType.Comm;
            // Assigning AccountInfo runs its setter, which loads operators, recomputes CalcAccount
            // and the shown figures; with an empty list the selection stays null.
            if (AccountInfos.Count() != 0)
            {
                AccountInfo = AccountInfos.FirstOrDefault();
            }
            // The current _linkHold value is the default, so a missing setting keeps whatever was
            // already there.
            _linkHold = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "link_hold", _linkHold);
            if (_linkHold && AccountInfo != null)
            {
                // Two separate targets are informed of the linked account: subscribers of the
                // selection event and the link-hold account data center.
                EventAggregator.GetEvent<PubSubEvent<SelectCommandAccountEventArgs>>().Publish(new SelectCommandAccountEventArgs()
                {
                    Product_No = AccountInfo.Product_No,
                    AssetAccoNo = AccountInfo.AssetAccoNo,
                    Exch_group_No = AccountInfo.Exch_group_No
                });
                LinkHoldAccountDataCenter.Instance.Init(new SelectCommandAccountEventArgs()
                {
                    Product_No = AccountInfo.Product_No,
                    AssetAccoNo = AccountInfo.AssetAccoNo,
                    Exch_group_No = AccountInfo.Exch_group_No
                });
            }
            // Refreshes the combination list at start-up; the handler ignores its argument, so
            // null is passed.
            InStockTradingDataCenter_OnStockGroupUnitUpdate(null);
        }

        /// <summary>
        /// Restores the form from the saved setup: the account must match on asset account,
        /// company, exchange group and product, or the first account is used. Dir 1 means buy, 2
        /// sell, 3 target ratio, and any other value falls back to buy.
        /// </summary>
        void IntSetConfig()
        {
            if (_localConfig != null)
            {
                if (AccountInfos != null)
                {
                    var account = AccountInfos.FirstOrDefault(o => o.AssetAccoNo == _localConfig.AssetAccoNo && o.CoNo == _localConfig.CoNo && o.Exch_group_No == _localConfig.Exch_group_No && o.Product_No == _localConfig.Product_No);
                    AccountInfo = account == null ? AccountInfos.FirstOrDefault() : account;
                }

                IsLockAccount = _localConfig.IsLockAccount;

                switch (_localConfig.Dir)
                {
                    case 1:
                        IsSelectBuy = true;
                        IsSelectSell = false;
                        IsAimRatio = false;
                        break;
                    case 2:
                        IsSelectBuy = false;
                        IsSelectSell = true;
                        IsAimRatio = false;
                        break;
                    case 3:
                        IsSelectBuy = false;
                        IsSelectSell = false;
                        IsAimRatio = true;
                        break;
                    default:
                        IsSelectBuy = true;
                        IsSelectSell = false;
                        IsAimRatio = false;
                        break;
                }
                IsLockDir = _localConfig.IsLockDir;
                IsLockQtyType = _localConfig.IsLockQtyType;
                IsLockOperator = _localConfig.IsLockOperator;
            }
        }

        /// <summary>
        /// Inverse of IntSetConfig, so the Dir codes must stay in step with it. Sell takes
        /// precedence over target, and anything else is saved as buy. _localConfig is used without
        /// a null check, so it must already be loaded.
        /// </summary>
        public void SaveSetConfig()
        {
            _localConfig.IsLockAccount = IsLockAccount;
            _localConfig.IsLockDir = IsLockDir;
            _localConfig.IsLockQtyType = IsLockQtyType;
            if (AccountInfo != null)
            {
                _localConfig.AssetAccoNo = AccountInfo.AssetAccoNo;
                _localConfig.Product_No = AccountInfo.Product_No;
                _localConfig.Exch_group_No = AccountInfo.Exch_group_No;
                _localConfig.CoNo = AccountInfo.CoNo;
            }

            if (IsSelectSell)
            {
                _localConfig.Dir = 2;
            }
            else
                if (IsAimRatio)
                {
                    _localConfig.Dir = 3;
                }
                else
                {
                    _localConfig.Dir = 1;
                }

            // Only target mode keeps the chosen quantity type as the goal type; the other modes
            // always store Nav_Ratio.
            if (IsAimRatio)
            {
                _localConfig.Goal_Qty_type = QtyTypeInfo.Qty_type;
            }
            else
            {
                _localConfig.Goal_Qty_type = QtyType.Nav_Ratio;
            }

            // 0 is stored when no operator is selected; IntSetConfig does not restore the
            // operator, which the AccountInfo setter later matches through OperatorNo.
            _localConfig.OperatorNo = OperatorInfo != null ? OperatorInfo.OperatorNo : 0;
            _localConfig.IsLockOperator = IsLockOperator;

            SetupTemplateHelper.SaveToServer(_localConfig, _configType);
        }



        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        /// <summary>
        /// Builds the quantity-type choices for the current direction. Target mode offers only
        /// ratio types, because the target is a share of an asset base. Buy and sell add absolute
        /// quantity, absolute amount and position-based types, and the begin-holding reserve type
        /// appears only for sell. The list is then filtered by the system function center before it
        /// is bound.
        /// </summary>
        protected override void QtyTypeInfosInit()
        {
            var items = new List<OrderQtyTypeInfo>();

            if (IsAimRatio)
            {
                items.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", QtyType.BeforeGroupNavPercent));
                items.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", QtyType.BeforeProductNavPercent));
                items.Add(new OrderQtyTypeInfo("交易组净值比例", QtyType.Nav_Ratio));
                items.Add(new OrderQtyTypeInfo("期初资产比例", QtyType.BeginAssetPercent));
                items.Add(new OrderQtyTypeInfo("产品期初资产比例", QtyType.ProductBeginAssetPercent));
            }
            else
            {
                items.Add(new OrderQtyTypeInfo("绝对数量", QtyType.Absolute_Qty));
                items.Add(new OrderQtyTypeInfo("绝对金额", QtyType.Absolute_Amount));
                items.Add(new OrderQtyTypeInfo("持仓比例", QtyType.Position_Ratio));
                items.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", QtyType.BeforeGroupNavPercent));
                items.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", QtyType.BeforeProductNavPercent));
                items.Add(new OrderQtyTypeInfo("交易组净值比例", QtyType.Nav_Ratio));
                items.Add(new OrderQtyTypeInfo("期初数量比例", QtyType.BeginQtyPercent));
                items.Add(new OrderQtyTypeInfo("期初资产比例", QtyType.BeginAssetPercent));
                items.Add(new OrderQtyTypeInfo("产品期初资产比例", QtyType.ProductBeginAssetPercent));
                if (IsSelectSell)
                {
                    items.Add(new OrderQtyTypeInfo("期初持仓预留比例", QtyType.BeginAmtPercent));
                }
                items.Add(new OrderQtyTypeInfo("期初可用比例", QtyType.BeginPercent));

            }
            items.Add(new OrderQtyTypeInfo("产品净值比例", QtyType.Pord_Ratio));
            items.Add(new OrderQtyTypeInfo("产品调整资产比例", QtyType.ADJUST_ASSET_PERCENT));

            items = SystemFunctionCenter.Instance.GetVaildList(items, true);

            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(items);
        }

        /// <summary>
        /// Bound to the account drop-down; replaced wholesale in Init and appended to by
        /// AccountDataChanged.
        /// </summary>
        private ObservableCollection<AccountInfoModel> accountInfos = new ObservableCollection<AccountInfoModel>();
        /// <summary>
        /// 可选的账户集合.
        /// </summary>
        /// <value>
        /// The account infos.
        /// </value>
        public ObservableCollection<AccountInfoModel> AccountInfos { get { return accountInfos; } set { SetProperty(ref accountInfos, value, () => AccountInfos); } }

        private bool _isAccountsDropDownOpen;

        public bool IsAccountsDropDownOpen
        {
            get
            {
                return _isAccountsDropDownOpen;
            }
            set
            {
                SetProperty(ref _isAccountsDropDownOpen, value, () => IsAccountsDropDownOpen);
            }
        }

        /// <summary>
        /// The setter always reruns even for the same value. When commands need a trader, it
        /// rebuilds OperatorInfos. On PB systems, workflow type 1 loads operators from the workflow
        /// keyed product-2, OneStepExecution hides the picker, and other types load product-3; only
        /// operators the user may see are added. Otherwise operators come from the matching
        /// exchange group. The default operator is chosen from the account's configured default,
        /// then the saved OperatorNo, then the first entry. Finally the selection is published,
        /// CalcAccount is reloaded, and the figures are recomputed.
        /// </summary>
        private AccountInfoModel accountInfo;
        /// <summary>
        /// 选中的账户.
        /// </summary>
        /// <value>
        /// The account information.
        /// </value>
        public AccountInfoModel AccountInfo { get { return accountInfo; } set { SetProperty(ref accountInfo, value, () => AccountInfo); if (value != null && WELVAVEX.Client.Commom.ConfigDataCenter.IsCommandNeedTrader) { OperatorInfos.Clear(); OperatorInfoModel opto; if (WELVAVEX.Client.Commom.ConfigDataCenter.IsPBSystem) { var workflow = WELVAVEX.Client.DataCenter.DataToNoMap.Instance.GetProductWorkFlowByNo(AccountInfo.Product_No); if (workflow != null) { if (workflow.workflow_type == 1) { IsOperatorVisiable = Visibility.Visible; var str = string.Format("{0}-{1}", AccountInfo.Product_No, 2); workflow = WELVAVEX.Client.DataCenter.DataToNoMap.Instance.GetProductWorkFlowByStr(str); foreach (var opno in workflow.opor_noList) { if (WELVAVEX.Client.DataCenter.DataToNoMap.Instance.CanSeeOperatorByOperatorNo(opno)) { OperatorInfos.Add(new OperatorInfoModel() { OperatorNo = opno, Operator_name = WELVAVEX.Client.DataCenter.DataToNoMap.Instance.GetOperatorNameByOperatorNo(opno) }); } } } else if (workflow.workflow_type == (int)WorkFlowType.OneStepExecution) { IsOperatorVisiable = Visibility.Collapsed; } else { IsOperatorVisiable = Visibility.Visible; var str = string.Format("{0}-{1}", AccountInfo.Product_No, 3); workflow = WELVAVEX.Client.DataCenter.DataToNoMap.Instance.GetProductWorkFlowByStr(str); foreach (var opno in workflow.opor_noList) { if (WELVAVEX.Client.DataCenter.DataToNoMap.Instance.CanSeeOperatorByOperatorNo(opno)) { OperatorInfos.Add(new OperatorInfoModel() { OperatorNo = opno, Operator_name = WELVAVEX.Client.DataCenter.DataToNoMap.Instance.GetOperatorNameByOperatorNo(opno) }); } } } } } else { foreach (var exchGroup in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas) { if (exchGroup.exch_group_no == value.Exch_group_No) { foreach (var item in exchGroup.OperatorInfoDatas) { OperatorInfos.Add(new OperatorInfoModel() { OperatorNo = item.OperatorNo, Operator_name = item.Operator_name }); } } } } var oper = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetAccountDefaultOper(accountInfo.ToAccouString()); opto = OperatorInfos.FirstOrDefault(o => o.OperatorNo.ToString() == oper); if (opto != null) { OperatorInfo = opto; } else { OperatorInfo = OperatorInfos.FirstOrDefault(p => p.OperatorNo == _localConfig.OperatorNo) == null ? OperatorInfos.FirstOrDefault() : OperatorInfos.FirstOrDefault(p => p.OperatorNo == _localConfig.OperatorNo); } } SelectAccount(); CalcAccount = GetAccountData(); VerifyChangeConfig(); CalcEnableDatav(); } }




        /// <summary>
        /// Position of the selected account in the selected security, used as the holding base for
        /// sell and target calculations; null when there is no holding or no selection.
        /// </summary>
        private StockPosiData calcPositon;
        /// <summary>
        /// 计算用的持仓.
        /// </summary>
        /// <value>
        /// The calc positon.
        /// </value>
        StockPosiData CalcPositon { get { return calcPositon; } set { SetProperty(ref calcPositon, value, () => CalcPositon); } }

        /// <summary>
        /// Account figures for the selected account, such as command-available cash, NAV and
        /// opening assets; never null when set from GetAccountData, which wraps a missing record
        /// instead.
        /// </summary>
        private AccountInfo calcAccount;
        /// <summary>
        /// 计算用的账户.
        /// </summary>
        /// <value>
        /// The calc account.
        /// </value>
        AccountInfo CalcAccount { get { return calcAccount; } set { SetProperty(ref calcAccount, value, () => CalcAccount); } }


        /// <summary>
        /// Recomputes the balance, buyable or sellable volume and derived order figure. It does
        /// nothing while NeedUpdate is false, so batch updates can suppress it and recompute once
        /// at the end.
        /// </summary>
        private void CalcEnableDatav()
        {
            if (!NeedUpdate)
            {
                return;

            }
            // Without a security or account only account-level figures can be shown; the enable
            // volume is zeroed and the derived order figure is refreshed.
            if (SelectedContractCode == null || AccountInfo == null)
            {
                AccountInfo account = CalcAccount;
                if (account != null)
                {
                    NavValue = account.NAV;
                    if (QtyTypeInfo != null)
                    {
                        if (QtyTypeInfo.Qty_type == QtyType.BeforeGroupNavPercent)
                        {
                            BeginEvaluNavValue = account.BeginEvaluNAVAsset;
                        }
                        else if (QtyTypeInfo.Qty_type == QtyType.BeforeProductNavPercent)
                        {
                            BeginEvaluNavValue = account.ProductBeginEvaluNAVAsset;
                        }
                    }
                    BanlanceValue = account.CommandAvailable;
                    EnableVolumeValue = 0;
                    CalaOrderVoume();
                }
                return;
            }
            var step = SelectedContractCode.MinUnit;
            AccountInfo account1 = CalcAccount;
            if (account1 != null)
            {
                if (QtyTypeInfo != null)
                {
                    if (QtyTypeInfo.Qty_type == QtyType.BeforeGroupNavPercent)
                    {
                        BeginEvaluNavValue = account1.BeginEvaluNAVAsset;
                    }
                    else if (QtyTypeInfo.Qty_type == QtyType.BeforeProductNavPercent)
                    {
                        BeginEvaluNavValue = account1.ProductBeginEvaluNAVAsset;
                    }
                }
                BanlanceValue = account1.CommandAvailable;
                // A plain sell shows the command-available quantity of the position, truncated to
                // a whole number, or 0 without a position.
                if (IsSelectSell && !IsAimRatio)
                {
                    EnableVolumeName = "可卖数量";
                    StockPosiData pos = CalcPositon;
                    if (pos != null)
                    {
                        EnableVolumeValue = (long)pos.CommAvailableQty;
                    }
                    else
                    {
                        EnableVolumeValue = 0;
                    }
                }
                else
                {
                    EnableVolumeName = "可买数量";
                    // In target mode the sign of CalcOneQtyv decides the label: 0 or a negative
                    // value counts as a sell and shows the position's available quantity, and a
                    // positive value shows buyable shares.
                    if (IsAimRatio)
                    {
                        long qty = 0; //买入 
                        if (Volume != null && Volume > 0.00001)
                        {
                            qty = CalcOneQtyv();
                        }
                        EnableVolumeName = qty < 0.00001 ? "可卖数量" : "可买数量";
                        StockPosiData pos = CalcPositon;
                        // Returns before CalaOrderVoume and the VolumeMaxnum update when the
                        // target needs a sell but no position exists.
                        if (pos == null && qty < 0.00001)
                        {
                            return;
                        }
                        if (qty < 0.00001) //卖 
                        {
                            EnableVolumeValue = (long)pos.CommAvailableQty;
                        }
                        else
                        {
                            // Market orders, with a price near 0, use the last price raised by the
                            // account's no-limit ratio as the price estimate.
                            double p;
                            if (Price < 0.00001)
                            {
                                p = _lastPrice * (1 + account1.CommNoLimitPriceRatio);
                            }
                            else
                            {
                                p = Price.Value;
                            }
                            // Rounds down to 100-share lots regardless of MinUnit: a balance of
                            // 105,000 at 10 gives 10,500 / 100 = 105, so 10,500 shares.
                            var p1 = BanlanceValue / p;
                            var p2 = p1 / 100;
                            EnableVolumeValue = (long)p2 * 100;
                        }

                    }
                    else
                    {
                        // A buy at a limit price rounds down to MinUnit lots: 50,000 / 12.3 =
                        // 4,065.04, divided by a step of 100 gives 40.65, truncated to 40, so
                        // 4,000 shares.
                        if (Price != null && Price > 0.00001)
                        {
                            var p1 = BanlanceValue / Price;
                            var p2 = p1 / step;
                            EnableVolumeValue = (long)(p2.Value) * step;
                        }
                        else
                        {
                            // At market price the estimated price from GetOrderCaclPrice, which is
                            // capped by the upper limit for buys, replaces the limit price in the
                            // same lot rounding.
                            var orderCaclPrice = GetOrderCaclPrice(Price.Value, account1.CommNoLimitPriceRatio);
                            EnableVolumeValue = ((long)(BanlanceValue / orderCaclPrice / step)) * step;
                        }
                    }

                }

            }
            CalaOrderVoume();

            // Caps the input: absolute quantity up to the enable volume, and absolute amount up to
            // the balance in units of ten thousand, for example 1,234,567 gives 123.
            if (QtyTypeInfo != null)
            {
                if (QtyTypeInfo.Qty_type == QtyType.Absolute_Qty)
                {
                    VolumeMaxnum = EnableVolumeValue;
                }
                else if (QtyTypeInfo.Qty_type == QtyType.Absolute_Amount)
                {
                    VolumeMaxnum = (long)(BanlanceValue / 10000);
                }
            }
        }

        /// <summary>
        /// 计算单笔试算用数量
        /// </summary>
        /// <returns>The one qtyv.</returns>
        private long CalcOneQtyv()
        {
            // Returns the command quantity derived from Volume and the quantity type. In target
            // mode it is signed, positive to buy and negative to sell. It has side effects: it
            // overwrites Price through GetPriceByGearSelected, resets KCBErrorMsg and NeedStop,
            // and for market prices stores the estimated price in AccountInfo.LimitActualPrice.
            // Any missing input returns 0.
            if (AccountInfo == null || QtyTypeInfo == null || CalcAccount == null || SelectedContractCode == null)
            {
                return 0;
            }

            KCBErrorMsg = "";
            NeedStop = false;
            long qty = 0;
            // When PriceMode is false this recalculates Price from the quote and the float ratio,
            // so every quantity calculation also refreshes the order price.
            Price = GetPriceByGearSelected();
            double priceV = GetOrderCaclPrice(Price.Value, CalcAccount.CommNoLimitPriceRatio);
            var account = CalcAccount;
            // The lot step falls back to 100 when the security is missing or its MinUnit is 0,
            // which also prevents division by zero in the rounding below.
            var step = 100;
            if (SelectedContractCode != null)
            {
                step = SelectedContractCode.MinUnit;
            }
            if (step == 0)
            {
                step = 100;
            }

            switch (QtyTypeInfo.Qty_type)
            {
                case QtyType.Absolute_Qty: //绝对数量
                    // Volume is the share count itself and is truncated to a whole number.
                    qty = (long)Volume;
                    break;
                case QtyType.Absolute_Amount: //绝对金额
                    if (priceV > 0.0000001)
                    {
                        // Volume is in units of ten thousand: 2.5 at 12.5 gives 25,000 / 12.5 =
                        // 2,000 shares; the small epsilon stops a result like 1,999.9999 from
                        // truncating to 1,999.
                        qty = (long)(Volume * 10000 / priceV + 0.000001);
                    }
                    break;
                case QtyType.Nav_Ratio: //交易组净值比例
                case QtyType.BeforeGroupNavPercent:  //交易组昨日估值净值比例
                case QtyType.BeforeProductNavPercent:  //产品昨日估值净值比例
                case QtyType.Pord_Ratio: //产品净值比例
                case QtyType.ADJUST_ASSET_PERCENT: //产品调整资产比例
                    // For market orders the estimated price is kept on the account model so
                    // DirectCommand can send it as the actual limit price.
                    if (Price < 0.00001)
                    {
                        //指令为市价
                        AccountInfo.LimitActualPrice = priceV;

                    }
                    if (account == null)
                    {
                        return 0;
                    }
                    // Volume is a percentage of the base chosen by GetNAVByQtyType: 5 percent of
                    // 2,000,000 at 20 gives 5,000 shares. Buys truncate plainly, while sells add
                    // an epsilon against floating-point loss.
                    var navVal = GetNAVByQtyType(account, QtyTypeInfo.Qty_type);
                    if (IsSelectBuy && priceV > 0) //买
                    {
                        qty = (long)(Volume / 100 * navVal / priceV);
                    }
                    else if (IsSelectSell && priceV > 0) //卖
                    {
                        qty = (long)(Volume / 100 * navVal / priceV + 0.000001);
                    }
                    else if (IsAimRatio) //目标
                    {
                        // Target mode compares the target value with the holding value at the last
                        // price, not at the order price, and divides the gap by the last price.
                        // With 10 percent of 1,000,000 and 3,000 shares at 20, the gap is 100,000
                        // - 60,000 = 40,000, giving +2,000; with 6,000 shares it gives -1,000.
                        var pos = CalcPositon;    //指令卖出产品下的持仓
                        double holdV = 0;
                        if (pos != null)
                        {
                            holdV = _lastPrice * pos.HoldQty;//至下单卖出产品下的有效持仓
                        }
                        // A last price of 0 leaves the quantity at 0, because neither the holding
                        // value nor the gap can be priced.
                        if (_lastPrice > 0.0000001)
                        {
                            var dtarv = ((double)Volume / 100 * navVal) - holdV; //目标市值(元)-有效持仓市值(元)
                            if (dtarv > 0.0000001)
                            {
                                // A positive gap means buying; SellMore allows only reductions, so
                                // the quantity stays 0.
                                if (SellMore)
                                {
                                    qty = 0;
                                }
                                else
                                {
                                    qty = (long)(dtarv / _lastPrice);
                                }
                            }
                            else if (BuyLess)
                            {
                                qty = 0;
                            }
                            else
                            {
                                qty = (long)(dtarv / _lastPrice);
                            }
                        }
                    }
                    break;
                case QtyType.Position_Ratio: //持仓比例
                    {
                        if (account == null)
                        {
                            return 0;
                        }
                        StockPosiData posi1 = CalcPositon; //指令函数卖出产品下的持仓
                        if (posi1 != null)
                        {
                            // Volume is a percentage of the shares held, for example 30 percent of
                            // 1,500 gives 450, with an epsilon against truncation loss.
                            qty = (long)((double)Volume / 100 * posi1.HoldQty + 0.000001);
                        }
                    }
                    break;
                case 5: //指令可用资金比例
                    if (account == null)
                    {
                        return 0;
                    }
                    if (priceV > 0)
                    {
                        // Volume is a percentage of the account's command-available cash,
                        // converted to shares at the estimated price.
                        qty = (long)(Volume / 100 * account.CommandAvailable / priceV);
                    }
                    break;
                case 6: //指令可用资金扣除预留金额
                    if (account == null)
                    {
                        return 0;
                    }
                    if (priceV > 0)
                    {
                        // Volume is a cash reserve in currency units kept back from the available
                        // cash: 100,000 available, 20,000 reserved at 10 gives 8,000 shares; a
                        // reserve above the cash gives a negative quantity, which the buy branch
                        // later clamps to 0.
                        qty = (long)((account.CommandAvailable - Volume) / priceV);
                    }
                    break;
                case QtyType.BeginQtyPercent: //期初数量比例
                    if (account == null)
                    {
                        return 0;
                    }
                    if (CalcPositon != null)
                    {
                        // Volume is a percentage of the opening quantity of the position.
                        qty = ((double)Volume / 100 * CalcPositon.BeginQty).ConvertToInt64();
                    }
                    break;
                case QtyType.BeginAmtPercent:  //期初持仓预留比例
                    // Sell only: it keeps Volume percent of the opening quantity and sells the
                    // rest of the holding. For example, 5,000 held, 4,000 at open and 25 percent
                    // gives 5,000 - 1,000 = 4,000.
                    if (priceV > 0 && IsSelectSell)
                    {
                        StockPosiData posi = CalcPositon; //指令函数卖出产品下的持仓
                        if (posi != null)
                        {
                            var holdQty = posi.HoldQty;
                            var beginQty = posi.BeginQty;
                            qty = ((holdQty - beginQty * (double)Volume / 100)).ConvertToInt64();
                        }
                    }
                    break;
                // Same shape as the NAV group, but on the account's opening assets; in target mode
                // the gap again uses the last price.
                case QtyType.BeginAssetPercent:  //期初资产比例
                    if (Price < 0.00001)
                    {
                        //指令为市价
                        AccountInfo.LimitActualPrice = priceV;

                    }
                    if (account == null)
                    {
                        return 0;
                    }
                    if (IsSelectBuy && priceV > 0) //买
                    {
                        qty = (long)(Volume / 100 * account.FirstAsset / priceV);
                    }
                    else if (IsSelectSell && priceV > 0) //卖
                    {
                        qty = (long)(Volume / 100 * account.FirstAsset / priceV + 0.000001);
                    }
                    else if (IsAimRatio) //目标
                    {
                        var pos = CalcPositon;    //指令卖出产品下的持仓
                        double holdV = 0;
                        if (pos != null)
                        {
                            holdV = _lastPrice * pos.HoldQty;//至下单卖出产品下的有效持仓
                        }
                        if (_lastPrice > 0.0000001)
                        {
                            var dtarv = ((double)Volume / 100 * account.FirstAsset) - holdV; //目标市值(元)-有效持仓市值(元)
                            if (dtarv > 0.0000001)
                            {
                                if (SellMore)
                                {
                                    qty = 0;
                                }
                                else
                                {
                                    qty = (long)(dtarv / _lastPrice);
                                }
                            }
                            else if (BuyLess)
                            {
                                qty = 0;
                            }
                            else
                            {
                                qty = (long)(dtarv / _lastPrice);
                            }
                        }
                    }
                    break;
                // Same shape again, but on the product-level opening assets.
                case QtyType.ProductBeginAssetPercent:  //产品期初资产比例
                    if (Price < 0.00001)
                    {
                        //指令为市价
                        AccountInfo.LimitActualPrice = priceV;

                    }
                    if (account == null)
                    {
                        return 0;
                    }
                    if (IsSelectBuy && priceV > 0) //买
                    {
                        qty = (long)(Volume / 100 * account.ProductFirstAsset / priceV);
                    }
                    else if (IsSelectSell && priceV > 0) //卖
                    {
                        qty = (long)(Volume / 100 * account.ProductFirstAsset / priceV + 0.000001);
                    }
                    else if (IsAimRatio) //目标
                    {
                        var pos = CalcPositon;    //指令卖出产品下的持仓
                        double holdV = 0;
                        if (pos != null)
                        {
                            holdV = _lastPrice * pos.HoldQty;//至下单卖出产品下的有效持仓
                        }
                        if (_lastPrice > 0.0000001)
                        {
                            var dtarv = ((double)Volume / 100 * account.ProductFirstAsset) - holdV; //目标市值(元)-有效持仓市值(元)
                            if (dtarv > 0.0000001)
                            {
                                if (SellMore)
                                {
                                    qty = 0;
                                }
                                else
                                {
                                    qty = (long)(dtarv / _lastPrice);
                                }
                            }
                            else if (BuyLess)
                            {
                                qty = 0;
                            }
                            else
                            {
                                qty = (long)(dtarv / _lastPrice);
                            }
                        }
                    }
                    break;
                case QtyType.BeginPercent:  //期初可用比例
                    // Runs only when ZeroJudge holds for the price estimate. A buy takes Volume
                    // percent of the opening available cash; a sell takes Volume percent of the
                    // opening position quantity.
                    if (priceV.ZeroJudge())
                    {
                        if (IsSelectBuy)
                        {
                            //买
                            qty = (long)(Volume / 100 * account.BeginAmt / priceV);
                        }
                        else if (IsSelectSell && CalcPositon != null)
                        {
                            //卖
                            qty = (long)(Volume / 100 * CalcPositon.BeginQty);
                        }
                    }

                    break;
                default:
                    break;
            }
            var account1 = CalcAccount;
            if (account1 == null)
            {
                return 0;
            }
            // Buy post-processing: the quantity is capped at the shares the command-available cash
            // can pay for, when the product's setting enforces that check. With 30,000 at 12 the
            // cap is 2,500, so 3,000 becomes 2,500, then rounds down to whole steps, giving 2,400
            // with a step of 200.
            if (IsSelectBuy)
            {
                double cashnum = 0;
                var check = true;
                var accountData = AccountDC.Ins.FastFindFirst(new AccountKey(account1.ProductNo, account1.AssetAccoNo, account1.ExchGroupNo));
                if (accountData != null)
                {
                    check = accountData.Product.CheckValidCommandCapitl(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
                }
                if (priceV > 0)
                {
                    cashnum = (account1.CommandAvailable / priceV).ConvertToInt64();
                }

                if (qty > cashnum && check)
                {
                    qty = (long)cashnum;
                }
                // The STAR minimum is checked before lot rounding and marks the order as blocking
                // through NeedStop.
                if (SelectedContractCode != null && ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode) && qty < SelectedContractCode.MinQty)
                {
                    KCBErrorMsg = "买入数量不符合科创板交易规则。";
                    NeedStop = true;
                }
                qty = (qty / step) * step;
                if (qty < 0)
                {
                    qty = 0;
                }
            }
            else if (IsSelectSell)
            {
                // Sell post-processing runs only with a position; without one the raw quantity is
                // returned as calculated.
                if (CalcPositon != null)
                {
                    var posi = CalcPositon;
                    if (posi == null)
                    {
                        qty = (qty / step) * step;
                        return qty;
                    }
                    // A request that overshoots the available quantity by less than one lot
                    // becomes the whole available quantity, so an odd-lot tail can be sold: 1,100
                    // against 1,050 available with a step of 100 gives 1,050.
                    if (qty > posi.CommAvailableQty && qty - posi.CommAvailableQty < step)
                    {
                        qty = (long)posi.CommAvailableQty;
                    }
                    if (SelectedContractCode != null && ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode))
                    {
                        // When the holding reaches the STAR minimum, a smaller quantity only
                        // warns. A holding below the minimum warns unless the whole holding is
                        // sold. Both cases then round down to the step.
                        if (posi.HoldQty >= SelectedContractCode.MinQty)
                        {
                            if (qty < SelectedContractCode.MinQty)
                            {
                                KCBErrorMsg = "卖出数量不符合科创板交易规则，是否继续下单？";
                            }
                            qty = (qty / step) * step;
                        }
                        else
                        {
                            if (qty != posi.HoldQty)
                            {
                                KCBErrorMsg = "卖出数量不符合科创板交易规则，是否继续下单？";
                            }
                            qty = (qty / step) * step;
                        }
                    }
                    else
                    {
                        // A quantity equal to the order-available quantity is left untouched, so a
                        // full odd-lot exit survives. Otherwise the sell_zero_deal setting chooses
                        // the rounding.
                        if (qty != posi.OrderAvailableQty)
                        {
                            int sellzero = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(ConfigType.TradeSettingView, "sell_zero_deal", 0);
                            if (sellzero == 1)
                            {
                                //四舍五入
                                qty = (long)Math.Round((double)qty / step, 0) * step;

                                if (qty - posi.CommAvailableQty > 0.000001)
                                {
                                    qty = (long)posi.CommAvailableQty;
                                }
                                if ((posi.CommAvailableQty - qty > 0.000001) && (posi.CommAvailableQty - qty < step))
                                {
                                    qty = (long)posi.CommAvailableQty;
                                }
                            }
                            else if (sellzero == 2)
                            {
                                //进一去零
                                qty = (long)Math.Ceiling((double)qty / step) * step;

                                if (qty - posi.CommAvailableQty > 0.000001)
                                {
                                    qty = (long)posi.CommAvailableQty;
                                }
                                if ((posi.CommAvailableQty - qty > 0.000001) && (posi.CommAvailableQty - qty < step))
                                {
                                    qty = (long)posi.CommAvailableQty;
                                }
                            }
                            else
                            {
                                // Any other setting truncates to whole lots.
                                qty = (qty / step) * step;
                            }
                        }
                    }
                    if (qty < 0)
                    {
                        qty = 0;
                    }
                }
            }
            else
            {
                // Target mode with a positive gap is treated like a buy: the same cash cap, STAR
                // check and lot rounding apply.
                if (qty > 0)
                {
                    double cashnum = 0;
                    var check = true;
                    var accountData = AccountDC.Ins.FastFindFirst(new AccountKey(account1.ProductNo, account1.AssetAccoNo, account1.ExchGroupNo));
                    if (accountData != null)
                    {
                        check = accountData.Product.CheckValidCommandCapitl(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
                    }
                    if (priceV > 0)
                    {
                        cashnum = (account1.CommandAvailable / priceV).ConvertToInt64();
                    }
                    if (qty > cashnum && check)
                    {
                        qty = (long)cashnum;
                    }
                    if (SelectedContractCode != null && ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode) && qty < SelectedContractCode.MinQty)
                    {
                        KCBErrorMsg = "买入数量不符合科创板交易规则。";
                        NeedStop = true;
                    }
                    qty = (qty / step) * step;
                }
                else
                {
                    // Target mode with a zero or negative gap is a sell. Integer division
                    // truncates toward zero, so -1,230 with a step of 100 becomes -1,200 on the
                    // plain rounding paths.
                    var posi = CalcPositon;
                    if (posi == null)
                    {
                        qty = (qty / step) * step;
                        return qty;
                    }
                    var absQty = Math.Abs(qty);
                    // Mirrors the sell tail rule on the absolute value: an overshoot of under one
                    // lot becomes the negative available quantity.
                    if (absQty > posi.CommAvailableQty && absQty - posi.CommAvailableQty < step)
                    {
                        qty = -1 * (long)posi.CommAvailableQty;
                    }
                    if (SelectedContractCode != null && ContractCodeCenter.IsSTARMarketCode(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode))
                    {
                        if (posi.HoldQty >= SelectedContractCode.MinQty)
                        {
                            if (absQty < SelectedContractCode.MinQty)
                            {
                                KCBErrorMsg = "卖出数量不符合科创板交易规则，是否继续下单？";
                            }
                            qty = (qty / step) * step;
                        }
                        else
                        {
                            if (absQty != posi.HoldQty)
                            {
                                KCBErrorMsg = "卖出数量不符合科创板交易规则，是否继续下单？";
                            }
                            qty = (qty / step) * step;
                        }
                    }
                    else
                    {
                        // Outside the STAR Market, if the odd part of the quantity differs from
                        // the holding's odd part, the quantity moves one lot further from zero.
                        // With 5,050 held, -1,230 gives -1,200 - 100 = -1,300, while -1,250 keeps
                        // its matching 50-share tail.
                        if (Math.Abs(qty % step) != posi.HoldQty % step)
                        {
                            qty = (qty / step) * step - step;
                            return qty;
                        }
                    }
                }
            }
            return qty;
        }

        /// <summary>
        /// Maps a quantity type to the asset base that its percentage applies to; unlisted types
        /// yield 0, which makes ratio quantities 0. The account must not be null. The
        /// adjusted-asset type reads the product's adjustment value from ProductAssetChangeDC
        /// rather than from the account.
        /// </summary>
        public double GetNAVByQtyType(AccountInfo account, int qtyType)
        {
            switch (qtyType)
            {
                case QtyType.Nav_Ratio://交易组净值
                    return account.NAV;
                case 8://期初净值
                    return account.BeginNAV;
                case QtyType.BeforeGroupNavPercent://交易组昨日估值净值比例
                    return account.BeginEvaluNAVAsset;
                case QtyType.BeforeProductNavPercent://产品昨日估值净值比例
                    return account.ProductBeginEvaluNAVAsset;
                case QtyType.Pord_Ratio://产品净值比例
                    return account.ProductNAV;
                case QtyType.BeginAssetPercent://期初资产比例
                    return account.FirstAsset;
                case QtyType.ProductBeginAssetPercent://产品期初资产比例
                    return account.ProductFirstAsset;
                case 17://全球配置总资产
                    return account.AllAsset;
                case QtyType.ADJUST_ASSET_PERCENT://产品调整资产
                    return ProductAssetChangeDC.Ins.GetChangeValueByProductNo(account.ProductNo);
            }

            return 0;
        }

        /// <summary>
        /// Opens the parameter dialog; only on OK does it reload this config type, the price mode,
        /// shortcut keys and values, price types, goal mode and link-hold flag. It then notifies
        /// other views of the same client type, and UpdatePriceByConfig resets Price from the new
        /// price types.
        /// </summary>
        public override void DoSetParam()
        {
            var vm = new StockBasicCommandaramDlgViewModel();
            var r = ShowDialog<StockBasicCommandaramDlgView>(vm);
            if (r == true)
            {
                LoadConfig(_configType);
                PriceMode = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "price_model", true);
                ShortCutKeyInit();
                ChangeKJQ();
                _localConfig.BuyPriceType = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(_configType, "buy_price_type", 0);
                _localConfig.SellPriceType = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(_configType, "sell_price_type", 0);
                var achieveGoal = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(_configType, "achieve_goal", 3);
                if (achieveGoal == 1)
                {
                    BuyLess = true;
                    SellMore = ApproachGoal = false;
                }
                else if (achieveGoal == 2)
                {
                    SellMore = true;
                    ApproachGoal = BuyLess = false;
                }
                else
                {
                    ApproachGoal = true;
                    SellMore = BuyLess = false;
                }
                _linkHold = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "link_hold", _linkHold);
                EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Publish(new OnParamChangedEventArgs() { ClientType = _clientType });
                UpdatePriceByConfig();
            }
        }

        private OperatorInfoModel _operatorInfo;
        /// <summary>
        /// Operators offered for the selected account; the AccountInfo setter clears and refills it
        /// on each change when a trader is required.
        /// </summary>
        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();
        /// <summary>
        /// 交易员列表.
        /// </summary>
        /// <value>
        /// The operator infos.
        /// </value>
        public ObservableCollection<OperatorInfoModel> OperatorInfos { get { return operatorInfos; } set { SetProperty(ref operatorInfos, value, () => OperatorInfos); } }
        /// <summary>
        /// 交易员.
        /// </summary>
        /// <value>
        /// The operator information.
        /// </value>
        public OperatorInfoModel OperatorInfo { get { return _operatorInfo; } set { if (_operatorInfo != value) SetProperty(ref _operatorInfo, value, () => OperatorInfo); } }


        /// <summary>
        /// In gear mode, when PriceMode is false, Price is recomputed from the quote field named by
        /// PriceType and shifted by FloatRatio percent, up for buys and down otherwise. A quote of
        /// 0 or less falls back to the last price. For example, 10.00 with a ratio of 1 gives 10.10
        /// for a buy or 9.90 for a sell.
        /// </summary>
        protected override double GetPriceByGearSelected()
        {
            if (RealTimeData != null && SelectedContractCode != null && !PriceMode)
            {
                double tick = this.FloatRatio ?? 0;
                if (PriceType != null)
                {
                    double p = RealTimeData.GetPrice(false, true, PriceType.ParamTag, PriceType.ParamTag);  //当价格为0 可能是盘中接受最新行情推送 导致 取到不合理的价格 因此换种方式取值
                    if (p <= 0)
                    {
                        p = RealTimeData.LastPrice;
                    }

                    var v = Math.Round(p * (1 + (IsSelectBuy ? 1 : -1) * tick / 100), SelectedContractCode.Precision);

                    // Bonds keep the shifted price; other securities are clamped between the lower
                    // and upper limit prices, so 10.10 with an upper limit of 10.05 becomes 10.05.
                    if (SelectedContractCode.IsBond)
                    {
                        Price = v;
                    }
                    else
                    {
                        Price = Math.Min(Math.Max(v, RealTimeData.LowerLimitPrice), RealTimeData.UpperLimitPrice);
                    }
                }
            }
            return Price.Value;
        }

        /// <summary>
        /// Same quote and float logic, but the direction can be forced: 0 follows the current buy
        /// flag, while +1 or -1 shift up or down. The result is returned without assigning Price
        /// and without limit clamping; DirectCommand uses it in target mode.
        /// </summary>
        private double GetPriceByGearSelected(int isBuy)
        {
            if (RealTimeData != null && SelectedContractCode != null && !PriceMode)
            {
                double tick = this.FloatRatio ?? 0;
                if (PriceType != null)
                {
                    double p = RealTimeData.GetPrice(false, true, PriceType.ParamTag, PriceType.ParamTag);  //当价格为0 可能是盘中接受最新行情推送 导致 取到不合理的价格 因此换种方式取值
                    if (p <= 0)
                    {
                        p = RealTimeData.LastPrice;
                    }
                    if (isBuy == 0)
                    {
                        return Math.Round(p * (1 + (IsSelectBuy ? 1 : -1) * tick / 100), SelectedContractCode.Precision);
                    }
                    else
                    {
                        return Math.Round(p * (1 + isBuy * tick / 100), SelectedContractCode.Precision);
                    }
                }
            }
            return Price.Value;
        }

        /// <summary>
        /// Sets up the Volume input and its labels for the current quantity type. Absolute quantity
        /// takes whole shares in MinUnit steps, capped by the enable volume, and shows the derived
        /// figure as money. Other types take two decimals in steps of 1: absolute amount is capped
        /// by the balance in units of ten thousand, and ratios are capped at 100 percent.
        /// </summary>
        private void ChangedQtyType()
        {
            if (QtyTypeInfo == null)
            {
                return;
            }
            if (QtyType.Absolute_Qty == QtyTypeInfo.Qty_type)
            {
                VolumeStepValue = SelectedContractCode != null ? SelectedContractCode.MinUnit : 100;
                VolumeDecimal = 0;
                VolumeMaxnum = EnableVolumeValue;
                VolumeUnit = SelectedContractCode != null ? SelectedContractCode.StockUnit : "股";
                OrderVoumeName = "指令金额";
                OrderVoumeUnit = "元";
                if (IsSelectBuy)
                {
                    ShortCutName = "可用资金";
                }
                else if (IsSelectSell)
                {
                    ShortCutName = "可卖数量";
                }
            }
            else
            {
                OrderVoumeName = "指令数量";
                VolumeStepValue = 1;
                VolumeDecimal = 2;
                if (QtyType.Absolute_Amount == QtyTypeInfo.Qty_type)
                {
                    VolumeMaxnum = (long)(BanlanceValue / 10000);
                    VolumeUnit = "万元";
                }
                else
                {
                    VolumeMaxnum = 100;
                    VolumeUnit = "%";
                }
                OrderVoumeUnit = SelectedContractCode != null ? SelectedContractCode.StockUnit : "股";
                // The shortcut label shows available cash or sellable quantity for absolute
                // amount, matching what SetVolumByCheck multiplies; ratio types show a generic
                // shortcut-ratio label.
                if (QtyType.Absolute_Amount == QtyTypeInfo.Qty_type)
                {
                    if (IsSelectBuy)
                    {
                        ShortCutName = "可用资金";
                    }
                    else if (IsSelectSell)
                    {
                        ShortCutName = "可卖数量";
                    }
                }
                else
                {
                    ShortCutName = "快捷比例";
                }
            }
        }


        private string _enableVolumeName = "可买数量";
        /// <summary>
        /// 可用数量名称.
        /// 买为可买数量：
        /// 卖为可卖数量；
        /// 目标为可买数量/可卖数量；
        /// </summary>
        /// <value>
        /// The name of the enable volume.
        /// </value>
        public string EnableVolumeName
        {
            get { return _enableVolumeName; }
            // Changing the label also refreshes EnableVolumeUnit from the selected security,
            // defaulting to shares, so the unit only updates when the name is reassigned.
            set
            {
                SetProperty(ref _enableVolumeName, value, () => EnableVolumeName);
                EnableVolumeUnit = SelectedContractCode != null ? SelectedContractCode.StockUnit : "股";
            }
        }

        private string _orderVoumeUnit;
        /// <summary>
        /// 指令数量单位.
        /// </summary>
        /// <value>
        /// The order voume unit.
        /// </value>
        public string OrderVoumeUnit
        {
            get { return _orderVoumeUnit; }
            set { SetProperty(ref _orderVoumeUnit, value, () => OrderVoumeUnit); }
        }

        private long _enableVolumeValue;
        /// <summary>
        /// 可用数量.
        /// </summary>
        /// <value>
        /// The enable voulume value.
        /// </value>
        public long EnableVolumeValue
        {
            get { return _enableVolumeValue; }
            set { SetProperty(ref _enableVolumeValue, value, () => EnableVolumeValue); }
        }

        private string enableVolumeUnit;
        /// <summary>
        /// 可用数量单位.
        /// </summary>
        /// <value>
        /// The enable voulume unit.
        /// </value>
        public string EnableVolumeUnit
        {
            get { return enableVolumeUnit; }
            set { SetProperty(ref enableVolumeUnit, value, () => EnableVolumeUnit); }
        }

        private string orderVoumeName = "指令金额";
        /// <summary>
        /// 指令数量名称.
        /// 限价-指令金额；
        /// 其他-指令数量；
        /// </summary>
        /// <value>
        /// The name of the order voume.
        /// </value>
        public string OrderVoumeName
        {
            get { return orderVoumeName; }
            set { SetProperty(ref orderVoumeName, value, () => OrderVoumeName); }
        }

        /// <summary>
        /// Derived figure shown beside Volume: an amount for one quantity type and an absolute
        /// share count otherwise, set by CalaOrderVoume.
        /// </summary>
        private double orderVoumeValue;
        /// <summary>
        /// 指令数量值.
        /// </summary>
        /// <value>
        /// The order voume value.
        /// </value>
        public double OrderVoumeValue { get { return orderVoumeValue; } set { SetProperty(ref orderVoumeValue, value, () => OrderVoumeValue); } }

        /// <summary>
        /// Holds the account's command-available cash; it is the base for buyable shares and for
        /// the absolute-amount input cap.
        /// </summary>
        private double banlanceValue;
        /// <summary>
        /// 余额值.
        /// </summary>
        /// <value>
        /// The banlance value.
        /// </value>
        public double BanlanceValue { get { return banlanceValue; } set { SetProperty(ref banlanceValue, value, () => BanlanceValue); } }

        private double navValue;
        /// <summary>
        /// 净值.
        /// </summary>
        /// <value>
        /// The nav value.
        /// </value>
        public double NavValue { get { return navValue; } set { SetProperty(ref navValue, value, () => NavValue); } }

        /// <summary>
        /// Shows the previous-day valuation NAV of the group or the product, depending on which of
        /// those two quantity types is selected; other types leave the last value in place.
        /// </summary>
        private double beginEvaluNavValue;
        /// <summary>
        /// 期初估值净值.
        /// </summary>
        /// <value>
        /// The begin evalu nav value.
        /// </value>
        public double BeginEvaluNavValue { get { return beginEvaluNavValue; } set { SetProperty(ref beginEvaluNavValue, value, () => BeginEvaluNavValue); } }

        /// <summary>
        /// Starts at 15:00 on the operator's initialization date. DirectCommand formats it into
        /// integer date and time fields, although on PB systems the date part is replaced by the
        /// initialization date.
        /// </summary>
        private DateTime _commandEndDate;
        public DateTime CommandEndDate
        {
            get { return _commandEndDate; }
            set { SetProperty(ref _commandEndDate, value, () => CommandEndDate); }
        }

        private string _remarkInfo;
        public string RemarkInfo
        {
            get { return _remarkInfo; }
            // Entries over 50 characters are kept but logged as an error message; the check runs
            // only when SetProperty reports a real change.
            set
            {
                if (SetProperty(ref _remarkInfo, value, () => RemarkInfo))
                {
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        if (value.Length > 50)
                        {
                            MessageLogCenter.Instance.AddErrorMessage("备注字段已输入超过50个字符，请注意");
                        }
                    }
                }

            }
        }


        /// <summary>
        /// Returns true when the form is not ready, after alerting; callers treat true as stop.
        /// </summary>
        public override bool ValidateControl()
        {
            if (SelectedContractCode == null)
            {
                Alert("请先选择一个代码！");
                return true;
            }
            else if (AccountInfo == null)
            {
                Alert("请先选择一个账户！");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies shortcut button index 0 to 4; another index throws. A ratio type sets Volume to
        /// the shortcut value itself, for example 50. Absolute quantity converts a share of cash or
        /// of the available position, and absolute amount converts to units of ten thousand.
        /// </summary>
        public void SetVolumByCheck(int index, bool resetcalc = false)
        {
            if (ValidateControl())
            {
                // Clears every shortcut selection and returns focus to the security code box when
                // no code or account is chosen.
                IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = false;
                NotifyControlFocusHandler(StockCodeBox);
                return;
            }
            if (QtyTypeInfo == null)
            {
                return;
            }
            var shortCutValues = new double[] { KJQty1, KJQty2, KJQty3, KJQty4, KJQty5 };
            CurrentDenominator = shortCutValues[index] / 100;
            // Reloads the account and position first, so the shortcut uses current figures;
            // GetAccountData never returns null, so CalcAccount can be dereferenced on the next
            // line.
            CalcAccount = GetAccountData();
            CalcPositon = GetHoldData();
            double orderCaclPrice = GetOrderCaclPrice(Price.Value, CalcAccount.CommNoLimitPriceRatio);
            double available = CalcAccount != null ? CalcAccount.CommandAvailable : 0;
            double availableQty = CalcPositon != null ? CalcPositon.CommAvailableQty : 0;
            switch (QtyTypeInfo.Qty_type)
            {
                case QtyType.Nav_Ratio:
                case QtyType.Position_Ratio:
                case 5:
                case QtyType.BeginQtyPercent:
                case 8:
                case QtyType.BeforeGroupNavPercent:
                case QtyType.BeforeProductNavPercent:
                case QtyType.Pord_Ratio:
                case QtyType.BeginAmtPercent:
                case QtyType.BeginAssetPercent:
                case QtyType.ProductBeginAssetPercent:
                case QtyType.BeginPercent:
                case QtyType.ADJUST_ASSET_PERCENT:
                    Volume = 100 * CurrentDenominator;
                    break;
                case QtyType.Absolute_Qty:
                    if (IsSelectBuy)
                    {
                        // A buy converts cash to shares: 200,000 available times 0.5 at a
                        // calculated price of 20 gives 5,000; a sell takes half of the available
                        // position quantity.
                        Volume = available * CurrentDenominator / orderCaclPrice;
                    }
                    else
                    {
                        Volume = availableQty * CurrentDenominator;
                    }
                    break;
                case QtyType.Absolute_Amount:
                    if (IsSelectBuy)
                    {
                        // A buy gives 200,000 / 10,000 times 0.5 = 10 units; a sell prices 3,000
                        // available shares at 20, giving 3,000 * 20 * 0.5 / 10,000 = 3 units.
                        Volume = available / 10000 * CurrentDenominator;
                    }
                    else
                    {
                        Volume = availableQty * orderCaclPrice * CurrentDenominator / 10000;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// With isdiffdir, after the base call, each direction uses its own five saved shortcut
        /// values: buy uses 1 to 5, sell 6 to 10 and target 11 to 15. Without it, values 1 to 5
        /// serve all directions.
        /// </summary>
        protected override void ChangeKJQ()
        {
            if (isdiffdir)
            {
                base.ChangeKJQ();
                if (IsSelectBuy)
                {
                    KJQty1 = Math.Round(_localConfig.ShortCutValue1, _quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue2, _quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue3, _quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue4, _quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue5, _quickQtyDec);
                }
                else if (IsSelectSell)
                {
                    KJQty1 = Math.Round(_localConfig.ShortCutValue6, _quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue7, _quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue8, _quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue9, _quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue10, _quickQtyDec);
                }
                else if (IsAimRatio)
                {
                    KJQty1 = Math.Round(_localConfig.ShortCutValue11, _quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue12, _quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue13, _quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue14, _quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue15, _quickQtyDec);
                }
            }
            else
            {
                KJQty1 = Math.Round(_localConfig.ShortCutValue1, _quickQtyDec);
                KJQty2 = Math.Round(_localConfig.ShortCutValue2, _quickQtyDec);
                KJQty3 = Math.Round(_localConfig.ShortCutValue3, _quickQtyDec);
                KJQty4 = Math.Round(_localConfig.ShortCutValue4, _quickQtyDec);
                KJQty5 = Math.Round(_localConfig.ShortCutValue5, _quickQtyDec);
            }
            // Clears the button selection and builds captions rounded to _quickQtyDec, with a
            // percent sign unless the matching ShortCutType flag is set; 33.333 with one decimal
            // shows 33.3%.
            IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = false;
            KJQty1_Content = Math.Round(KJQty1, _quickQtyDec) + (_localConfig.ShortCutType1 ? "" : "%");
            KJQty2_Content = Math.Round(KJQty2, _quickQtyDec) + (_localConfig.ShortCutType2 ? "" : "%");
            KJQty3_Content = Math.Round(KJQty3, _quickQtyDec) + (_localConfig.ShortCutType3 ? "" : "%");
            KJQty4_Content = Math.Round(KJQty4, _quickQtyDec) + (_localConfig.ShortCutType4 ? "" : "%");
            KJQty5_Content = Math.Round(KJQty5, _quickQtyDec) + (_localConfig.ShortCutType5 ? "" : "%");
        }

        /// <summary>
        /// Refreshes the input setup through ChangedQtyType, then fills OrderVoumeValue: for
        /// quantity type 1 it is the price times Volume, with the estimated price used for market
        /// orders, and for other types the absolute value of CalcOneQtyv in shares. Without an
        /// account, type or security it shows 0.
        /// </summary>
        private void CalaOrderVoume()
        {
            ChangedQtyType();
            double orderCaclPrice = 0;
            if (AccountInfo != null && QtyTypeInfo != null && SelectedContractCode != null)
            {
                OrderVoumeValue = 0;
                OrderVoumeUnit = "";
                if (QtyTypeInfo.Qty_type == 1)
                {
                    if (Price != null && Price > 0.0000001)
                    {
                        // For example a price of 12.5 and a Volume of 800 gives 10,000.
                        OrderVoumeValue = Price.Value * Volume.Value;
                    }
                    else
                    {
                        orderCaclPrice = GetOrderCaclPrice(Price.Value, GetAccountData().CommNoLimitPriceRatio);
                        OrderVoumeValue = orderCaclPrice * Volume.Value;
                    }
                    OrderVoumeUnit = "元";
                }
                else
                {
                    var qtyv = Math.Abs(CalcOneQtyv());
                    OrderVoumeValue = qtyv;
                    OrderVoumeUnit = OrderVoumeUnit = SelectedContractCode != null ? SelectedContractCode.StockUnit : "股";
                }
                if (SelectedContractCode == null)
                {
                    OrderVoumeValue = 0;
                }
            }
            else
            {
                OrderVoumeValue = 0;
            }
            // For market prices the selected account's LimitActualPrice receives the local
            // orderCaclPrice, which starts at 0 and is set only in the market branch of the amount
            // case.
            if (Price < 0.00001)
            {
                //指令为市价
                if (AccountInfo != null)
                {
                    AccountInfo.LimitActualPrice = orderCaclPrice;
                }
            }
        }

        /// <summary>
        /// Checks a positive quantity against resources: buys need qty no larger than
        /// command-available cash divided by the estimated price, and sells need qty no larger than
        /// the position's command-available quantity. Each check applies only when the product's
        /// settings enable capital or position control; otherwise true is returned.
        /// </summary>
        private bool CheckEnable(long Qty, bool Dir)
        {
            long CashNum = 0;
            AccountInfo account = CalcAccount;
            StockPosiData posi = CalcPositon;
            // The && binds before ||, so this fails for a missing account in any direction but for
            // a missing position only on a sell.
            if (account == null || posi == null && !Dir)
            {
                return false;
            }
            var productinfo = DataToNoMap.Instance.GetProductInfoByNo(AccountInfo.Product_No);
            bool check = true;
            bool checkpos = true;
            if (productinfo != null)
            {
                var oper = OperatorManager.Instance.GetOperatorInfo();
                check = productinfo.CheckValidCommandCapit(oper.Busi_config_str);
                checkpos = productinfo.CheckValidCommandPosi(oper.Busi_config_str);
            }
            var orderCaclPrice = GetOrderCaclPrice(Price.Value, account.CommNoLimitPriceRatio);
            if (Dir && check)
            {
                CashNum = (long)(account.CommandAvailable / orderCaclPrice);
                if (Qty > CashNum)
                {
                    return false;
                }
            }
            else if (!Dir && checkpos)
            {
                if (Qty > posi.CommAvailableQty)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Hard problems, such as a missing account, code, required operator, volume or quantity
        /// strategy, alert and return false. Soft problems, such as a price outside the limits, a
        /// zero quantity or insufficient resources, only append to ErrorMsg and still return true,
        /// so the order can go ahead after confirmation.
        /// </summary>
        private bool CheckData()
        {
            ErrorMsg = "";

            if (AccountInfo == null)
            {
                Alert("请选择一个账户");
                return false;
            }
            if (SelectedContractCode == null)
            {
                Alert("请输入证券代码！");
                return false;
            }
            if (OperatorInfo == null && IsOperatorVisiable == Visibility.Visible)
            {
                Alert("请选择交易员！");
                return false;
            }
            // A zero Volume is still accepted in target mode and for the begin-holding reserve
            // type, where 0 is a meaningful percentage.
            if (Volume <= 0.000001)
            {
                if (!IsAimRatio && QtyTypeInfo.Qty_type != QtyType.BeginAmtPercent)
                {
                    Alert("请输入数量参数！");
                    return false;
                }
            }
            if (QtyTypeInfo == null || QtyTypeInfos == null || QtyTypeInfos.Count == 0)
            {
                Alert("未设置数量策略，无法下达指令");
                return false;
            }
            // Without a quote the limit and quantity checks are skipped and validation passes.
            if (RealTimeData == null)
            {
                return true;
            }
            // Warns when a nonzero price is above a positive upper limit or below a positive lower
            // limit; a limit of 0 disables its side, and stock types 21 to 49 are exempt.
            if (Price != 0 && (Price > RealTimeData.UpperLimitPrice && RealTimeData.UpperLimitPrice > 0 || (RealTimeData.LowerLimitPrice > 0 && Price < RealTimeData.LowerLimitPrice)))
            {
                //不是可转债
                if (SelectedContractCode.StockType < 21 || SelectedContractCode.StockType > 49)
                {
                    string str = "订单价格超过涨跌停限制";
                    ErrorMsg += str + ",";
                }
            }
            // Target mode takes its direction from the sign of the quantity and checks the
            // absolute quantity, the same way DirectCommand will.
            bool dir = IsSelectBuy;
            long Qty = CalcOneQtyv();
            if (IsAimRatio)
            {
                dir = Qty > 0;
                Qty = Math.Abs(Qty);
            }
            if (Math.Abs(Qty) <= 0.000001)
            {
                string str = "";
                if (dir)
                {
                    str = "指令买入数量为0";
                }
                else
                {
                    str = "指令卖出数量为0";
                }
                ErrorMsg += str + ",";
            }
            if (!CheckEnable(Qty, dir))
            {
                string str = dir ? "指令可用资金不足" : "指令数量超过可卖数量";
                ErrorMsg += str + ",";
            }
            if (!ErrorMsg.Equals(""))
            {
                ErrorMsg += "指令下达可能不会成功!\n";
            }
            return true;
        }

        /// <summary>
        /// Returns the price used for cash and amount calculations. A limit price passes through
        /// unchanged. At market price the last price is shifted by the no-limit ratio as a
        /// fraction, up for buys and down otherwise. For example, 10 with 0.05 gives 10.50 for a
        /// buy, capped by an upper limit of 10.30, or 9.50 for a sell, raised to a lower limit of
        /// 9.70. A limit of 0 disables its clamp.
        /// </summary>
        private double GetOrderCaclPrice(double InPutPrice, double Comm_No_Limit_Price_Ratio)
        {
            if (QtyTypeInfo == null)
            {
                return 0;
            }
            double orderCaclPrice = InPutPrice;
            if (Price < 0.00001)
            {
                orderCaclPrice = Math.Round(_lastPrice * (1 + Comm_No_Limit_Price_Ratio * (IsSelectBuy ? 1 : -1)), SelectedContractCode.Precision);
                if (IsSelectBuy)
                {
                    if (UpPrice != 0)
                    {
                        orderCaclPrice = Math.Min(orderCaclPrice, UpPrice);
                    }
                }
                else if (IsSelectSell && DownPrice != 0)
                {
                    orderCaclPrice = Math.Max(orderCaclPrice, DownPrice);
                }
            }
            return orderCaclPrice;
        }



        /// <summary>
        /// Focus key of the security code input, used to return focus after alerts and responses.
        /// </summary>
        private string StockCodeBox = "RadAutoCompleteBoxStock";
        /// <summary>
        /// Response handler for the submitted command; it detaches itself first so a later response
        /// cannot reach it again. On success it parses the reply, alerts, and queues the configured
        /// clean-ups of code, price and Volume on the UI dispatcher; Volume clearing defaults to
        /// on. On failure it shows the server's error message, and focus returns to the code box
        /// either way.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack; //没有影响  但是我们一般把这句放在前头 避免下面程序无法执行
            if (req.IsSuccess)
            {
                TrdSecuAppr.GetFunctdsecuL_3_1Models(req, unpacker);
                Dispatcher.Invoke(() => { AlertSucceed("下达成功"); });
                if (WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "clean_code", false))
                {
                    Dispatcher.BeginInvoke(new Action(() => { RealTimeData = null; SelectedContractCode = null; CodeText = ""; EnableVolumeValue = 0; }));
                }
                if (WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "clean_price", false))
                {
                    Dispatcher.BeginInvoke(new Action(() => { if (IsSelectBuy) { EnableVolumeValue = 0; } Price = 0; }));
                }
                if (WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "clean_qty", true))
                {
                    Dispatcher.BeginInvoke(new Action(() => { Volume = 0; }));
                }
            }
            else
            {
                Dispatcher.Invoke(() => { AlertError(req.ErrorMessage); });
            }
            NotifyControlFocusHandler(StockCodeBox);
        }

        /// <summary>
        /// Accepts a quotation only for the selected security; any mismatch alerts and keeps the
        /// previous RealTimeData. The limits and last price cached here feed GetOrderCaclPrice and
        /// DirectCommand, and a last price of 0 falls back to the previous close.
        /// </summary>
        protected override void UpdateQuotation(QuotationData obj, string StockCode, int ExchangeNo)
        {
            PriceDecimal = obj.stockData.Decimal;
            PriceStepValue = ContractCodeCenter.GetStockStep(PriceDecimal);
            if (SelectedContractCode != null && obj.stockData != null && string.Compare(new string(obj.stockData.StockCode), SelectedContractCode.StockCode) == 0)
            {
                RealTimeData = new StockRealTime(SelectedContractCode.CodeNo, SelectedContractCode.StockName, obj.stockData);
            }
            else
            {
                Alert("无法获取证券信息!");
                return;
            }
            DownPrice = RealTimeData.LowerLimitPrice;
            UpPrice = RealTimeData.UpperLimitPrice;
            _lastPrice = RealTimeData.LastPrice;
            if (_lastPrice < 0.000001)
            {
                _lastPrice = RealTimeData.PrevClose;
            }
            // _autoPrice makes the price initialize once from the configured price type on the
            // next matching quotation.
            if (_autoPrice)
            {
                UpdatePriceByConfig();
                _autoPrice = false;
            }
        }

        /// <summary>
        /// Reloads the buy and sell price types and applies the one for the current direction: 0 is
        /// the last price, 1 is market (0), and 2 or any other value is the limit maximum for buys
        /// or minimum for sells. Target mode and a missing quote both leave Price at 0.
        /// </summary>
        private void UpdatePriceByConfig()
        {
            _localConfig.BuyPriceType = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(_configType, "buy_price_type", 0);
            _localConfig.SellPriceType = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(_configType, "sell_price_type", 0);
            double p = 0;
            if (RealTimeData != null)
            {
                if (IsSelectBuy)
                {
                    var priceType = _localConfig.BuyPriceType;
                    switch (priceType)
                    {
                        case 0:
                            p = RealTimeData.LastPrice;
                            break;
                        case 1:
                            p = 0; //市价
                            break;
                        case 2:
                            p = ContractCodeCenter.GetLimitMaxPrice(RealTimeData);
                            break;
                        default:
                            p = ContractCodeCenter.GetLimitMaxPrice(RealTimeData);
                            break;
                    }
                }
                else if (IsSelectSell)
                {
                    var priceType = _localConfig.SellPriceType;
                    switch (priceType)
                    {
                        case 0:
                            p = RealTimeData.LastPrice;
                            break;
                        case 1:
                            p = 0;//市价
                            break;
                        case 2:
                            p = ContractCodeCenter.GetLimitMinPrice(RealTimeData);
                            break;
                        default:
                            p = ContractCodeCenter.GetLimitMinPrice(RealTimeData);
                            break;
                    }
                }
            }
            Price = p;
        }

        /// <summary>
        /// Returns true without a dialog when confirmation is not needed, or when pre-order
        /// confirmation is switched off and there are no soft warnings. Otherwise it shows the
        /// account, code, direction, price and quantity with any warnings on top. focus_type 1
        /// focuses OK and any other value Cancel, and a confirmed summary is logged.
        /// </summary>
        private bool? OrderConfirm(ReqFunctdsecuL_3_70DTO order, bool isBuy, bool isNeedConfirm = true)
        {
            if (!isNeedConfirm)
            {
                return true;
            }
            if (!WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(_configType, "befor_confirm", true) && ErrorMsg.Equals(""))
            {
                //不需下单前确认且无风险提示时直接下达
                return true;
            }
            string name = string.Empty;
            if (isBuy)
            {
                name = "买入";
            }
            else
            {
                name = "卖出";
            }
            string contxt = AccountInfo + "\n证券代码：" + order.stock_code + "\n买卖方向：" + name + "\n指令价格：" + order.comm_limit_price
                    + "\n指令数量：" + order.comm_qty;
            int focustype = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(_configType, "focus_type", 1);
            var ButtonFocus = focustype == 1 ? CreateMessageBoxEventArg.DefaultButtonFocus.ButtonOK : CreateMessageBoxEventArg.DefaultButtonFocus.ButtonCancel;
            var panel = CreateStackPanel(ErrorMsg, contxt);
            var result = ConfirmObject(panel, "指令二次确认", ButtonFocus, false);
            if (result == true)
            {
                LogHelper.Logger.Info(contxt);
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the combination list from trading-group units that are not deleted and are
        /// public or owned by the current operator, and hides the combination picker. A leading
        /// none entry with code " " is inserted on the UI thread, and the previous code is
        /// reselected or the first entry is used.
        /// </summary>
        private void InStockTradingDataCenter_OnStockGroupUnitUpdate(StockGroupUnitModel obj)
        {
            var combocode = SelectComboInfo == null ? " " : SelectComboInfo.ComboCode;
            ComboInfos = new ObservableCollection<WELVAVEX.Client.Commom.StockGroupUnitModel>(TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupUnitInfos().Where(o => !o.IsDelete && (o.IsPublic == 1 || o.OporNo.ToString() == OperatorManager.Instance.GetOperatorInfo().OperatorAccount)));
            IsComboVisiable = System.Windows.Visibility.Collapsed;
            var allmodel = new StockGroupUnitModel();
            allmodel.CombName = "无";
            allmodel.ComboCode = " ";
            allmodel.IsAll = true;
            Dispatcher.Invoke(() =>
            {
                ComboInfos.Insert(0, allmodel);
                SelectComboInfo = ComboInfos.FirstOrDefault(o => o.ComboCode == combocode);
                if (SelectComboInfo == null) SelectComboInfo = ComboInfos.FirstOrDefault();
            });
        }

        /// <summary>
        /// Order matters: handlers are detached and the quote subscription dropped before the setup
        /// is saved and the base cleans up, so no push arrives while saving.
        /// </summary>
        public override void UnInit()
        {
            UnSubscribe();
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            SaveSetConfig();
            base.UnInit();
        }
        #region 下单

        /// <summary>
        /// Builds and sends one command. The quantity and direction come from CalcOneQtyv, and STAR
        /// warnings block or ask first. Then the request fields, price, end time, parameter record
        /// and amount are filled. With isRisk a risk-passed dialog is shown; otherwise OrderConfirm
        /// decides whether to ask.
        /// </summary>
        private void DirectCommand(bool isRisk = true, bool isNeedConfirm = true)
        {
            bool dir = IsSelectBuy;
            long Qty = CalcOneQtyv();
            if (IsAimRatio)
            {
                dir = Qty > 0;
                Qty = Math.Abs(Qty);
            }
            // NeedStop turns the STAR message into a blocking alert; otherwise the user may
            // continue.
            if (!string.IsNullOrWhiteSpace(KCBErrorMsg))
            {
                if (NeedStop)
                {
                    Alert(KCBErrorMsg);
                    return;
                }
                if (Confirm(KCBErrorMsg, "下单确认", CreateMessageBoxEventArg.DefaultButtonFocus.ButtonOK) == false)
                {
                    return;
                }
            }
            var oper = OperatorManager.Instance.GetOperatorInfo();
            var Order = new ReqFunctdsecuL_3_70DTO(oper.CommonDTO);
            Order.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(Order.CommonDTO.function_code);
            Order.comm_oper_way = "11";

            Order.co_no = Order.CommonDTO.opor_co_no;
            Order.pd_no = AccountInfo.Product_No;
            Order.exch_group_no = AccountInfo.Exch_group_No;
            Order.asset_acco_no = AccountInfo.AssetAccoNo;
            // The combination code is sent only while the picker is visible; otherwise the
            // placeholder " " is used.
            Order.combo_code = IsComboVisiable == Visibility.Visible ? SelectComboInfo.ComboCode : " ";

            if (!string.IsNullOrWhiteSpace(RemarkInfo))
            {
                // The remark is prefixed with the current user name and today's date in yyyyMMdd,
                // and ends with a semicolon and a newline.
                Order.remark_info = WELVAVEX.Client.Commom.ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + RemarkInfo + ";" + Environment.NewLine;
            }
            else
            {
                Order.remark_info = "";
            }

            if (SelectedContractCode != null)
            {
                Order.stock_code = SelectedContractCode.StockCode;      //证券代码
                Order.exch_no = SelectedContractCode.ExchangeNo;
            }
            else
            {
                Alert("无法获取证券信息!");
                return;
            }
            if (dir)
            {
                Order.comm_dir = WELVAVEX.Client.Contract.Base.OrderSideType.Buy;
            }
            else
            {
                Order.comm_dir = WELVAVEX.Client.Contract.Base.OrderSideType.Sell;
            }
            // NeedUpdate is cleared while Price is re-derived so the price change does not trigger
            // CalcEnableDatav, which would rerun CalcOneQtyv and could change the quantity already
            // taken.
            NeedUpdate = false;
            if (IsAimRatio)
            {
                int isBus = dir ? 1 : -1;
                // Target mode re-prices in the direction given by the quantity's sign, because the
                // form's own buy flag is not set in that mode.
                Price = GetPriceByGearSelected(isBus);
            }
            Price = Math.Round(Price.Value, SelectedContractCode.Precision); //科创板卖出数量并非一定符合为200整数倍 这里会产生数量与价格的值不一致 因此主动让它这样转换 
            /*Bug19363 目标调仓第二次下单数量异常。由于价格发生改变，重新计算下单数量，价格与数量被修改。部分情况下价格和数量发生细微变化，不影响下单数量计算，此处下完单手动恢复修改状态，避免二次计算使数量发生改变。*/
            NeedUpdate = true;
            Order.comm_qty = (double)Qty;                //指令数量
            Order.comm_limit_price = (double)Price; //指令价格
            // The actual limit price is sent only for market orders and comes from the estimate
            // that CalcOneQtyv stored on the account model.
            Order.limit_actual_price = Price < 0.00001 ? AccountInfo.LimitActualPrice : 0;
            // Executor 0 is sent when the operator picker is hidden, as for one-step workflows.
            Order.comm_executor = IsOperatorVisiable == Visibility.Visible ? OperatorInfo.OperatorNo : 0;//指令执行交易员


            string enddate = CommandEndDate.ToString("yyyyMMdd");
            string endtime = CommandEndDate.ToString("HHmmss");

            Order.comm_begin_date = 0;
            Order.comm_begin_time = 0;
            // PB systems always end on the operator's initialization date, while other systems use
            // the picked date; the time always comes from CommandEndDate.
            Order.comm_end_date = WELVAVEX.Client.Commom.ConfigDataCenter.IsPBSystem ? oper.InitDate : int.Parse(enddate);
            Order.comm_end_time = int.Parse(endtime);


            //下面开始计算指令参数记录

            string NoLimitRatio = "NULL";
            string AccoInfo = AccountInfo.ToAccouString();
            double CalcNAV = GetNAVByQtyType(GetAccountData(), QtyTypeInfo.Qty_type);
            double HoldAmt = CalcPositon == null ? 0 : CalcPositon.HoldQty;
            double BeginAmt = CalcPositon == null ? 0 : CalcPositon.BeginQty;
            // Type 5 sells record the position's available quantity; everything else records the
            // account's command-available cash.
            double AvAilableAmt = QtyTypeInfo.Qty_type == 5 && Order.comm_dir == WELVAVEX.Client.Contract.Base.OrderSideType.Sell ? CalcPositon.CommAvailableQty : (CalcAccount == null ? 0 : CalcAccount.CommandAvailable);
            string Direction = IsAimRatio ? "目标" : IsSelectBuy ? "买入" : "卖出";
            string OrderType = QtyTypeInfo.Name_type;
            string QtyNum = Volume.ToString();
            string Unit = VolumeUnit;
            string Remark = "";




            // Serializes the calculation inputs with the command, so the basis of the quantity can
            // be reviewed afterwards; the no-limit ratio field is recorded as the literal NULL.
            Order.comm_remark_info = JSONHelper.CommandParamToJSON(NoLimitRatio, AccoInfo, CalcNAV, HoldAmt, BeginAmt, AvAilableAmt, Direction, OrderType, QtyNum, Unit, Remark, Price.Value, _lastPrice);




            // Amount is the quantity times the limit price; market orders are then revalued at the
            // upper limit for buys and the lower limit for sells, so 1,000 shares bought with an
            // upper limit of 11 gives 11,000.
            Order.comm_amt = Order.comm_qty * (Order.comm_limit_price < 0.00001 ? Order.limit_actual_price : Order.comm_limit_price);//指令金额
            //市价
            if (Price < 0.00001)
            {
                if (Order.comm_dir == WELVAVEX.Client.Contract.Base.OrderSideType.Buy)
                {
                    Order.comm_amt = Order.comm_qty * (UpPrice);
                }
                else
                {
                    Order.comm_amt = Order.comm_qty * (DownPrice);
                }
            }

            string Nodir = dir ? "买入" : "卖出";
            string msg = AccountInfo + "\n证券代码：" + Order.stock_code + "\n买卖方向：" + Nodir + "\n指令价格：" + Order.comm_limit_price +
            "\n指令数量：" + Order.comm_qty.ToString("N0");

            var focustype = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(_configType, "focus_type", 1);
            var ButtonFocus = focustype == 1 ? CreateMessageBoxEventArg.DefaultButtonFocus.ButtonOK : CreateMessageBoxEventArg.DefaultButtonFocus.ButtonCancel;

            // The risk-passed dialog runs synchronously on the UI dispatcher because this path can
            // be reached from the risk trial's response callback.
            bool? isConfirm = false;
            if (isRisk)
            {
                Dispatcher.Invoke(() =>
                {
                    var panel = CreateStackPanel(ErrorMsg, msg);
                    isConfirm = this.ConfirmObject(panel, "风险试算通过,是否立即下达指令", ButtonFocus, true);
                });
            }
            else
            {
                isConfirm = OrderConfirm(Order, dir, isNeedConfirm);
            }
            if (isConfirm == true)
            {
                DoCommand(Order, oper);
            }
        }

        /// <summary>
        /// Sends the request asynchronously with a timeout argument of 5000; the result arrives in
        /// Instance_OnReceviedCallBack. A send that fails immediately is only logged.
        /// </summary>
        private void DoCommand(ReqFunctdsecuL_3_70DTO order, Operator operatorInfo)
        {
            string errorInfo;
            if (!operatorInfo.TradeLogic.AsyncSend(order, out errorInfo, Instance_OnReceviedCallBack, 5000))
            {
                MessageLogCenter.Instance.AddErrorMessage(errorInfo, null);
            }
        }

        #endregion

        public Telerik.Windows.Controls.InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set
            {
                SetProperty(ref timeInputMode, value, () => this.TimeInputMode);
            }
        }


        /// <summary>
        /// Never returns null: a missing or unknown account yields AccountInfo wrapped around null,
        /// so callers can read its figures without a check.
        /// </summary>
        public AccountInfo GetAccountData()
        {
            if (AccountInfo != null)
            {
                var d = AccountDC.Ins.FastFindFirst(new AccountKey(AccountInfo.Product_No, AccountInfo.AssetAccoNo, AccountInfo.Exch_group_No));
                if (d != null)
                {
                    return new AccountInfo(d);
                }
            }
            return new AccountInfo(null);
        }

        /// <summary>
        /// Returns null when no security or account is selected or no position exists for the
        /// product, asset account, exchange group and code.
        /// </summary>
        public StockPosiData GetHoldData()
        {
            if (SelectedContractCode != null && AccountInfo != null)
            {
                return PosiDC.Ins.StockPosi.FastFindFirst(AccountInfo.Product_No, AccountInfo.AssetAccoNo, AccountInfo.Exch_group_No, SelectedContractCode.CodeNo);
            }
            return null;
        }

        #region 风险试算
        /// <summary>
        /// Runs CheckData, then sends a pre-compliance trial with the same direction and quantity
        /// rules as DirectCommand; the reply is handled in Instance_OnRiskReceviedCallBack with a
        /// timeout argument of 10000.
        /// </summary>
        public override void DoRiskCalc()
        {
            if (CheckData())
            {
                bool dir = IsSelectBuy;
                long Qty = CalcOneQtyv();
                if (IsAimRatio)
                {
                    dir = Qty > 0;
                    Qty = Math.Abs(Qty);
                }
                var req = new WELVAVEX.Client.Contract.NewRequest.RequestrksecuL_4_7(WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                req.CommonDTO.menu_no = WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.co_no = req.CommonDTO.opor_co_no;
                req.pd_no = AccountInfo.Product_No;
                req.exch_group_no = AccountInfo.Exch_group_No;
                req.asset_acco_no = AccountInfo.AssetAccoNo;
                if (SelectedContractCode != null)
                {
                    req.exch_no = SelectedContractCode.ExchangeNo;
                    req.stock_code = SelectedContractCode.StockCode;
                }
                else
                {
                    Alert("无法获取证券信息!");
                    return;
                }
                if (dir)
                {
                    req.order_dir = WELVAVEX.Client.Contract.Base.OrderSideType.Buy;
                }
                else
                {
                    req.order_dir = WELVAVEX.Client.Contract.Base.OrderSideType.Sell;
                }
                req.order_qty = Qty;
                req.order_price = (double)Price;
                req.trig_stage_type = 1; // 前合规
                CommServiceHelper.Ins[Channel.Main].AsyncExecute(req, (result) => Instance_OnRiskReceviedCallBack(result), 10000);
            }
        }

        /// <summary>
        /// No result rows, or all rows with compli_trig_id 0 having action "0", means nothing was
        /// triggered, so the command goes straight to DirectCommand with its risk-passed dialog.
        /// Otherwise the triggered rules are listed. A confirmation then calls DirectCommand(false,
        /// false), skipping the second confirmation. Failures are only logged.
        /// </summary>
        private void Instance_OnRiskReceviedCallBack(WELVAVEX.Client.Contract.BaseResponse response)
        {
            if (response.IsSuccess)
            {
                var res = response as WELVAVEX.Client.Contract.NewResponse.ResponserksecuL_4_7;

                var count = res.DataList.Count();
                string strMsgInfo = "";
                //无风险
                if (count <= 0)
                {
                    DirectCommand();
                    return;
                }
                else
                {
                    if (res.DataList.Count(p => p.risk_rule_action == "0" && p.compli_trig_id == 0) == res.DataList.Count(o => o.compli_trig_id == 0))
                    {
                        DirectCommand();
                        return;
                    }
                    foreach (var item in res.DataList.Where(p => p.risk_rule_action != "0" && p.compli_trig_id == 0))
                    {
                        var risk_rule_action = item.risk_rule_action;
                        var remark_info = item.remark_info;
                        var name_rule_action = WELVAVEX.Client.DataCenter.DataDictionaryCenter.Instance.GetNameByFieldValue("risk_rule_action", risk_rule_action);
                        // Rows with an empty remark are left out of the list, while a remark of a
                        // single space is shown as none.
                        if (remark_info != "")
                        {

                            if (remark_info == " ")
                            {
                                remark_info = "无";
                            }
                            if (name_rule_action == "0")
                            {
                                name_rule_action = "无触发任何风险类型";
                            }
                            string context = string.Format("合规触发类型：{0}\n合规触发信息：{1}\n风险合规序号：{2}\n\n", name_rule_action, remark_info, item.client_risk_rule_id);
                            strMsgInfo += context;
                        }
                    }
                }

                int focustype = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigInt(_configType, "focus_type", 1);
                var ButtonFocus = focustype == 1 ? CreateMessageBoxEventArg.DefaultButtonFocus.ButtonOK : CreateMessageBoxEventArg.DefaultButtonFocus.ButtonCancel;

                bool? isConfirm = false;

                Dispatcher.Invoke(() =>
                {
                    var panel = CreateStackPanel("", strMsgInfo);
                    isConfirm = this.ConfirmObject(panel, "风险试算完毕,是否立即下达指令", ButtonFocus, true);
                });
                if (isConfirm != true)
                {
                    return;
                }
                DirectCommand(false, false);

            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(response.ErrorInfo);
            }

        }
        #endregion

        #region 检验并下单
        /// <summary>
        /// Validates first, then either runs the risk trial, which calls CheckData again and
        /// rebuilds ErrorMsg, or sends directly through the OrderConfirm path, depending on the
        /// saved BeforOrderDoRisk setting.
        /// </summary>
        public override void DoOK()
        {
            if (!CheckData())
            {
                return;
            }
            if (_localConfig.BeforOrderDoRisk)
            {
                DoRiskCalc();
            }
            else
            {
                DirectCommand(false);
            }
        }
        #endregion

        /// <summary>
        /// A new security brings the blackout dates of its exchange for the date picker and the
        /// cross button. The position is reloaded and a fresh quote requested before the figures
        /// are recomputed.
        /// </summary>
        protected override void OnStockCodeChanged(bool isChanged, WELVAVEX.Client.DataCenter.Data.CodeInfo code)
        {
            if (code != null)
            {
                CrossButtonVisibility = Visibility.Visible;
                BlackoutDates = new ObservableCollection<DateTime>(ConfigCenter.Instance.GetNoTradeDateInfos(code.ExchangeNo));
            }
            else
            {
                CrossButtonVisibility = Visibility.Hidden;
                BlackoutDates = new ObservableCollection<DateTime>();
            }
            CalcPositon = GetHoldData();
            ReqLastQuotation();
            CalcEnableDatav();
        }

        protected override void OnDirChanged(int dir)
        {
            base.OnDirChanged(dir);
            CalcEnableDatav();
        }

        public override void OnPriceChanged(bool isChanged, double value)
        {
            if (isChanged)
            {
                CalcEnableDatav();
            }
        }

        /// <summary>
        /// Volume is reset to 0 because its meaning changes between types, for example shares
        /// versus percent, and the value must not be reinterpreted.
        /// </summary>
        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            if (isChanged)
            {
                ChangedQtyType();
                Volume = 0;
                VerifyChangeConfig();
            }
        }

        /// <summary>
        /// Acts only for quantity type 27 with a nonzero product; the product's asset-change
        /// configuration check is queued on the UI dispatcher.
        /// </summary>
        public override void VerifyChangeConfig()
        {
            if (QtyTypeInfo == null || QtyTypeInfo.Qty_type != 27 || AccountInfo == null || AccountInfo.Product_No == 0)
            {
                return;
            }

            Dispatcher.BeginInvoke(new Action(() => ProductAssetChangeDC.Ins.VerifyChangeConfig(AccountInfo.Product_No)));
        }

        public override void OnVolumeChanged(bool isChanged, double value)
        {
            if (isChanged)
            {
                CalcEnableDatav();
            }
        }

        /// <summary>
        /// Tokens kept from Subscribe so UnSubscribe can detach exactly these handlers.
        /// </summary>
        SubscriptionToken CapitalToken;
        SubscriptionToken PosiToken;
        SubscriptionToken ExchGroupToken;
        SubscriptionToken AccountToken;
        SubscriptionToken CombSubscriToken;

        /// <summary>
        /// The data subscriptions use FilterData.All, so every push arrives and each handler
        /// filters for the selected account itself.
        /// </summary>
        protected override void Subscribe()
        {
            CapitalToken = DataChangedHelper.Subscribe<CapitalData>(FilterData.All, CapitalChanged);
            PosiToken = DataChangedHelper.Subscribe<StockPosiData>(FilterData.All, PosiDataChanged);
            AccountToken = DataChangedHelper.Subscribe<AccountData>(FilterData.All, AccountDataChanged);
            CombSubscriToken = DataChangedHelper.Subscribe<CombInfoData>(FilterData.All, CombPosiChanged);
            EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Subscribe(DoHoldLinkDisplay);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Subscribe(DoUpdateBySelectedPosition);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
        }

        protected override void UnSubscribe()
        {
            DataChangedHelper.Unsubscribe<CapitalData>(CapitalToken);
            DataChangedHelper.Unsubscribe<StockPosiData>(PosiToken);
            DataChangedHelper.Unsubscribe<AccountData>(AccountToken);
            DataChangedHelper.Unsubscribe<CombInfoData>(CombSubscriToken);
            EventAggregator.GetEvent<PubSubEvent<StockPosiInfoViewModelInitedEventArgs>>().Unsubscribe(DoHoldLinkDisplay);
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Unsubscribe(DoUpdateBySelectedPosition);
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
        }

        /// <summary>
        /// Runs on the plugin's work dispatcher. Every matching account model gets the new
        /// available cash for the drop-down, and only the selected model, compared by reference,
        /// replaces CalcAccount and triggers a recompute.
        /// </summary>
        private void CapitalChanged(DataChangedEventArgs<CapitalData> capitalData)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, (Action)(() =>
            {
                foreach (var capit in capitalData.Datas)
                {
                    AccountInfoModel account = AccountInfos.FirstOrDefault(o => o.Product_No == capit.GetAccount().Product.No
                        && capit.GetAccount().ExchGroup.No == o.Exch_group_No
                        && capit.GetAccount().AssetAccount.No == o.AssetAccoNo);

                    if (account != null)
                    {
                        account.Available = capit.Available;
                        if (account == AccountInfo)
                        {
                            CalcAccount = new AccountInfo(capit.Account);
                            CalcEnableDatav();
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Takes the first pushed position matching the selected code number, exchange group and
        /// asset account, then applies it on the UI dispatcher; pushes for other securities or
        /// accounts are ignored.
        /// </summary>
        private void PosiDataChanged(DataChangedEventArgs<StockPosiData> posiData)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, (Action)(() =>
            {
                if (posiData != null)
                {
                    if (SelectedContractCode != null)
                    {
                        if (AccountInfo != null)
                        {
                            var newPosition = posiData.Datas.FirstOrDefault(p => p.codeNo == SelectedContractCode.CodeNo && p.Account.ExchGroup.No == AccountInfo.Exch_group_No && p.Account.AssetAccount.No == AccountInfo.AssetAccoNo);
                            if (newPosition != null)
                            {
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    CalcPositon = newPosition;
                                    CalcEnableDatav();
                                }));
                            }

                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Accounts not yet listed are appended at the end without pinyin sorting. The selected
        /// account refreshes NAV, CalcAccount and the shown figures.
        /// </summary>
        private void AccountDataChanged(DataChangedEventArgs<AccountData> accountData)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, (Action)(() =>
            {
                foreach (var account in accountData.Datas)
                {
                    // Filtered, option or non-external-command accounts are skipped, and the rest
                    // of the batch is still handled.
                    if (!FilterAccountHelper.filterOrderAccountByPdNo(account.Product.No)) continue;
                    if (account.AssetAccount.Type == (int)AssetAccountType.Option) continue;
                    if (account.AssetAccount.ExterComm_flag != (int)FlagType.YES) continue;

                    var m = AccountInfos.FirstOrDefault(p => p.Product_No == account.Product.No && p.Exch_group_No == account.ExchGroup.No && p.AssetAccoNo == account.AssetAccount.No);
                    if (m == null)
                    {
                        AccountInfos.Add(new AccountInfoModel()
                        {
                            Product_Name = account.Product.Name,
                            AssetAccoName = account.AssetAccount.Name,
                            CoNo = account.Product.CoNo,
                            Exch_group_Name = account.ExchGroup.Name,
                            Product_No = account.Product.No,
                            AssetAccoNo = account.AssetAccount.No,
                            Exch_group_No = account.ExchGroup.No,
                            HoldCodeList = account.AssetAccount.HoldCodeList
                        });
                    }
                    if (m == AccountInfo)
                    {
                        NavValue = account.ExchGroup.NavAsset;
                        CalcAccount = new AccountInfo(account);
                        CalcEnableDatav();
                    }
                }
            }));
        }

        /// <summary>
        /// Rebuilds the combination list from the combination data center, keeping public entries
        /// and those owned by the current operator. The list is filled and the none entry prepended
        /// on the UI thread, and the previous code is kept selected when it still exists.
        /// </summary>
        public void CombPosiChanged(DataChangedEventArgs<CombInfoData> combDatas)
        {
            var combocode = SelectComboInfo == null ? " " : SelectComboInfo.ComboCode;
            var combList = CombInfoDC.Ins.FindAll(o => o.isPublic == 1 || o.OporNo.ToString() == OperatorManager.Instance.GetOperatorInfo().OperatorAccount);
            ComboInfos = new ObservableCollection<WELVAVEX.Client.Commom.StockGroupUnitModel>();
            var allmodel = new StockGroupUnitModel();
            allmodel.CombName = "无";
            allmodel.ComboCode = " ";
            allmodel.IsAll = true;
            Dispatcher.Invoke(() =>
            {

                foreach (var item in combList)
                {
                    ComboInfos.Add(new StockGroupUnitModel()
                    {
                        CombName = item.CombName,
                        ComboCode = item.ComboCode,
                        IsAll = false
                    });
                }
                ComboInfos.Insert(0, allmodel);
                SelectComboInfo = ComboInfos.FirstOrDefault(o => o.ComboCode == combocode);
                if (SelectComboInfo == null) SelectComboInfo = ComboInfos.FirstOrDefault();
            });
        }

        /// <summary>
        /// When a position view of the same client type finishes initializing, the current account
        /// is published again so the new view starts linked.
        /// </summary>
        private void DoHoldLinkDisplay(StockPosiInfoViewModelInitedEventArgs args)
        {
            if (args == null || args.ClientType != _clientType || AccountInfos == null)
            {
                return;
            }


            SelectAccount();


        }

        /// <summary>
        /// Publishes only when an account is selected, link-hold is on and pushing is not
        /// suppressed by a position double-click.
        /// </summary>
        private void SelectAccount()
        {
            if (AccountInfo != null && _linkHold && _needPush)
            {
                EventAggregator.GetEvent<PubSubEvent<AccountSelectionChangedEventArgs>>().Publish(new AccountSelectionChangedEventArgs()
                {
                    ClientType = _clientType,
                    AccountInfoList = new List<AccountBaseInfo>
                        {
                            new AccountBaseInfo
                            {
                                Product_No = AccountInfo.Product_No,
                                AssetAccoNo = AccountInfo.AssetAccoNo,
                                Exch_group_No = AccountInfo.Exch_group_No
                            }
                        }
                });
            }
        }

        /// <summary>
        /// Fills the form from a double-clicked position of this client type. NeedUpdate stays
        /// false while the account, code, direction, Volume and Price change, so the figures are
        /// recomputed once at the end.
        /// </summary>
        private void DoUpdateBySelectedPosition(DoubleClickStockPositionEventArgs args)
        {
            if (args == null || args.ClientType != _clientType)
            {
                return;
            }
            if (AccountInfos == null) { return; }
            NeedUpdate = false;
            _needPush = false;
            AccountInfo = AccountInfos.FirstOrDefault(p => p.Product_No == args.ProductNo && p.Exch_group_No == args.ExchGroupNo && p.AssetAccoNo == args.AssetAccoNo);
            _needPush = true;
            // No matching account leaves the selection null and returns without a recompute.
            if (AccountInfo == null)
            {
                NeedUpdate = true;
                return;
            }
            SelectedContractCode = CodeDC.Ins.FastFindFirst(args.StockCodeNo)?.CodeInfo;
            if (SelectedContractCode != null)
            {
                try
                {
                    CodeText = SelectedContractCode.StockCode;
                    // Switches to sell unless the direction is locked, since the clicked position
                    // is what can be sold.
                    if (!IsLockDir)
                    {
                        IsSelectBuy = false;
                        IsSelectSell = true;
                    }
                    switch (QtyTypeInfo.Qty_type)
                    {
                        case QtyType.Absolute_Qty:
                            // Volume is derived from the order-available quantity in the units of
                            // the current type: 1,000 shares at 10 with a NAV of 500,000 gives 2
                            // percent. Position ratio gives 300 / 1,200 * 100 = 25.
                            Volume = args.OrderAvaiQty;
                            break;
                        case QtyType.Absolute_Amount:
                            Volume = (args.OrderAvaiQty * Price) / 10000;
                            break;
                        case QtyType.Nav_Ratio:
                            var accountNAV = GetAccountData();
                            if (accountNAV == null) { return; }
                            if (accountNAV.NAV < 0.000001)
                            {
                                Volume = 0;
                            }
                            else
                            {
                                Volume = (args.OrderAvaiQty * Price) / accountNAV.NAV * 100;
                            }
                            // The NAV-based cases compute Volume with the existing Price before
                            // replacing Price with the last price.
                            Price = _lastPrice;
                            break;
                        case QtyType.Position_Ratio:
                            var accountPosi = GetHoldData();
                            // GetHoldData can return null, and this return inside try skips the
                            // final CalcEnableDatav even though finally restores NeedUpdate; the
                            // GetAccountData checks never fire, because that method never returns
                            // null.
                            if (accountPosi == null) { return; }
                            if (accountPosi.HoldQty < 0.000001)
                            {
                                Volume = 0;
                            }
                            else
                            {
                                Volume = (args.OrderAvaiQty) / accountPosi.HoldQty * 100;
                            }
                            break;
                        case QtyType.BeforeGroupNavPercent:
                            var beforeAccountEvaluNav = GetAccountData();
                            if (beforeAccountEvaluNav == null) { return; }
                            if (beforeAccountEvaluNav.BeginEvaluNAVAsset < 0.000001)
                            {
                                Volume = 0;
                            }
                            else
                            {
                                Volume = (args.OrderAvaiQty * Price) / beforeAccountEvaluNav.BeginEvaluNAVAsset * 100;
                            }
                            Price = _lastPrice;
                            break;
                        case QtyType.ADJUST_ASSET_PERCENT:
                            var beforeAccountAdjustAsset = GetAccountData();
                            if (beforeAccountAdjustAsset == null) { return; }
                            if (beforeAccountAdjustAsset.AllAsset < 0.000001)
                            {
                                Volume = 0;
                            }
                            else
                            {
                                Volume = (args.OrderAvaiQty * Price) / beforeAccountAdjustAsset.AllAsset * 100;
                            }
                            Price = _lastPrice;
                            break;
                        case QtyType.Pord_Ratio:
                            var accountProductNAV = GetAccountData();
                            if (accountProductNAV == null) { return; }
                            if (accountProductNAV.ProductNAV < 0.000001)
                            {
                                Volume = 0;
                            }
                            else
                            {
                                Volume = (args.OrderAvaiQty * Price) / accountProductNAV.ProductNAV * 100;
                            }
                            Price = _lastPrice;
                            break;
                        // These types leave Volume unchanged, so the form keeps the previous value
                        // for them.
                        case QtyType.BeforeProductNavPercent:
                            break;
                        case QtyType.BeginQtyPercent:
                            break;
                        case QtyType.BeginAssetPercent:
                            break;
                        case QtyType.ProductBeginAssetPercent:
                            break;
                        case QtyType.BeginPercent:
                            break;
                        case QtyType.BeginAmtPercent:
                            break;
                        default:
                            break;
                    }
                    NeedUpdate = true;
                }
                catch
                {
                    NeedUpdate = true;
                }
                finally
                {
                    NeedUpdate = true;
                }
            }
            NeedUpdate = true;
            CalcEnableDatav();
        }
    }
}
