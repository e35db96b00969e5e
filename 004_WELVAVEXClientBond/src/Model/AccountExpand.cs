/*
 * Wraps one account record for display and selection. The constructor builds its own AccountModel
 * from the source's fields. It then derives scaled figures (AvailableAmtW, NAVW, PdNAVW,
 * PdChangeAssetW), an available-to-NAV ratio and an optional weight ratio. UpDateInfo later
 * refreshes the same object in place from a newer record. The asset amounts and order fields are
 * set from outside, and CalcRatio turns the five asset amounts into shares of their sum. Settable
 * properties mostly go through SetProperty so bindings see changes, and selection changes raise
 * OnSelected unless SetSelect suppresses it.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using System;
using System.Windows;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Bond.Model
{
    public class AccountExpand : LDViewModelBase
    {
        private bool _isSelect;
        /// <summary>
        /// Sets IsSelect with NotifySelecteChanged switched off, so OnSelected is not raised for
        /// this change. The flag is switched back on afterwards, so only direct IsSelect
        /// assignments notify the owner.
        /// </summary>
        public void SetSelect(bool value)
        {
            this.NotifySelecteChanged = false;
            this.IsSelect = value;
            this.NotifySelecteChanged = true;
        }
        public bool IsSelect
        {
            get
            {
                return _isSelect;
            }
            set
            {
                // OnSelected fires only when SetProperty reports a real change and notifications
                // are enabled. Assigning the current value again invokes nothing.
                if (this.SetProperty(ref this._isSelect, value) && this.NotifySelecteChanged)
                {
                    this.OnSelected?.Invoke();
                }
            }
        }

        /// <summary>
        /// Guard read by the IsSelect setter; it is false only while SetSelect is running.
        /// </summary>
        private bool NotifySelecteChanged = true;

        /// <summary>
        /// Public delegate field taking no arguments. The owner assigns it, and it runs after a
        /// notified selection change.
        /// </summary>
        public Action OnSelected;

        private AccountModel accountInfo;
        private double _cashAsset;
        private double frozenAmt;
        private string comment;
        private double _stockAsset;
        private double _bondAsset;
        private double _fundAsset;
        private double _onrepurchase;
        private double _cashAssetRatio;
        private double _stockAssetRatio;
        private double _bondAssetRatio;
        private double _fundAssetRatio;
        private double _onrepurchaseRatio;
        private double _AvailableAmtW;
        private double _AvailableRate;
        private double _weightRatio;
        private double _pdChangeAssetW;
        private double _pdNAVW;
        private double _NAVW;


        public AccountExpand(AccountModel baseinfo, UnitGroupDetailModel ugdm = null)
        {
            // Builds a separate AccountModel from baseinfo's fields instead of keeping baseinfo
            // itself. Product_No, Exch_group_No, AssetAccoNo, AssetAcco, AssetAccoType and Pd_Nav
            // are set only here and are never refreshed by UpDateInfo.
            AccountInfo = new WELVAVEX.Client.DataCenter.AccountModel()
            {
                AssetAccoType = baseinfo.AssetAccoType,
                AssetAccoName = baseinfo.AssetAccoName,
                Available = baseinfo.Available,
                AvailableCommand = baseinfo.AvailableCommand,
                Balance = baseinfo.Balance,
                BalanceChange = baseinfo.BalanceChange,
                BondAsset = baseinfo.BondAsset,
                BusiLimitStr = baseinfo.BusiLimitStr,
                CashAsset = baseinfo.CashAsset,
                CloseProfit = baseinfo.CloseProfit,
                Commission = baseinfo.Commission,
                Comm_capt_amt = baseinfo.Comm_capt_amt,
                Comm_releas_amt = baseinfo.Comm_releas_amt,
                CoNo = baseinfo.CoNo,
                CurrencyType = baseinfo.CurrencyType,
                CurrentAmt = baseinfo.CurrentAmt,
                CurrMargin = baseinfo.CurrMargin,
                DefaultGroupFlag = baseinfo.DefaultGroupFlag,
                Deposit = baseinfo.Deposit,
                ExchGroupName = baseinfo.ExchGroupName,
                FloatBalance = baseinfo.FloatBalance,
                FrozenMargin = baseinfo.FrozenMargin,
                Frozen_amt = baseinfo.Frozen_amt,
                IsEnable = baseinfo.IsEnable,
                MarketValue = baseinfo.MarketValue,
                NAV = baseinfo.NAV,
                OperatorID = baseinfo.OperatorID,
                OrderFree = baseinfo.OrderFree,
                PositionProfit = baseinfo.PositionProfit,
                FloatProfit = baseinfo.FloatProfit,
                PPNAV = baseinfo.PPNAV,
                PreBalance = baseinfo.PreBalance,
                Pre_margin = baseinfo.Pre_margin,
                Product_Name = baseinfo.Product_Name,
                Risk = baseinfo.Risk,
                Strike_capt_amt = baseinfo.Strike_capt_amt,
                Strike_releas_amt = baseinfo.Strike_releas_amt,
                TotalMargin = baseinfo.TotalMargin,
                TradeCodes = baseinfo.TradeCodes,
                Trade_capt_amt = baseinfo.Trade_capt_amt,
                Trade_frozen_amt = baseinfo.Trade_frozen_amt,
                Trade_releas_amt = baseinfo.Trade_releas_amt,
                Trade_unfroz_amt = baseinfo.Trade_unfroz_amt,
                UnFrozen_amt = baseinfo.UnFrozen_amt,
                Withdraw = baseinfo.Withdraw,
                AssetAcco = baseinfo.AssetAcco,
                AssetAccoNo = baseinfo.AssetAccoNo,
                Exch_group_No = baseinfo.Exch_group_No,
                Product_No = baseinfo.Product_No,
                Pd_Nav = baseinfo.Pd_Nav
            };
            this.CashAsset = baseinfo.CashAsset;
            // ConvertToInt64 yields a whole number, and integer division by 100 drops its last two
            // digits before the division by 100.0. For example, a converted value of 1234567
            // becomes 12345 and then 123.45.
            this.AvailableAmtW = CalculateHelper.ConvertToInt64(baseinfo.Available) / 100 / 100.0;
            // NAV and Pd_Nav are divided by 10000, so a NAV of 5000000 gives an NAVW of 500.
            this.NAVW = baseinfo.NAV / 10000.0;
            this.PdNAVW = baseinfo.Pd_Nav / 10000.0;
            // The change value is looked up by product number in the ProductAssetChangeDC
            // singleton and scaled the same way. UpDateInfo does not refresh it.
            this.PdChangeAssetW = ProductAssetChangeDC.Ins.GetChangeValueByProductNo(baseinfo.Product_No) / 10000.0;
            // A NAV below 0.000001, including zero or a negative value, gives 0 instead of a
            // division. For example, Available 200 with NAV 1000 gives 0.2.
            this.AvailableRate = baseinfo.NAV < 0.000001 ? 0 : baseinfo.Available / baseinfo.NAV;
            // Assigned to the field directly, so no change notification is raised for Comment
            // here.
            this.comment = string.Empty;
            // Without a unit group detail the weight ratio is 0. It is set only at construction.
            WeightRatio = ugdm == null ? 0 : ugdm.weight_ratio;
        }

        public AccountModel AccountInfo
        {
            get
            {
                return accountInfo;
            }

            set
            {
                this.SetProperty(ref this.accountInfo, value);
            }
        }
        /// <summary>
        /// Plain auto-property that does not use SetProperty, so changing it raises no
        /// notification.
        /// </summary>
        public ReverseFeeFactor ReverseFeeInfo
        {
            get; set;
        }
        public double CashAsset
        {
            get
            {
                return _cashAsset;
            }

            set
            {
                this.SetProperty(ref this._cashAsset, value);
            }
        }

        public double FrozenAmt
        {
            get
            {
                return frozenAmt;
            }

            set
            {
                this.SetProperty(ref this.frozenAmt, value);
            }
        }

        public string Comment
        {
            get
            {
                return comment;
            }

            set
            {
                this.SetProperty(ref this.comment, value);
            }
        }

        /// <summary>
        /// Assigning the five asset amounts does not recompute the ratios. CalcRatio has to be
        /// called after they are set.
        /// </summary>
        public double StockAsset { get => _stockAsset; set => SetProperty(ref _stockAsset, value); }
        public double BondAsset { get => _bondAsset; set => SetProperty(ref _bondAsset, value); }
        public double FundAsset { get => _fundAsset; set => SetProperty(ref _fundAsset, value); }
        public double OnRepurchase { get => _onrepurchase; set => SetProperty(ref _onrepurchase, value); }
        public double CashAssetRatio { get => _cashAssetRatio; set => SetProperty(ref _cashAssetRatio, value); }
        public double StockAssetRatio { get => _stockAssetRatio; set => SetProperty(ref _stockAssetRatio, value); }
        public double BondAssetRatio { get => _bondAssetRatio; set => SetProperty(ref _bondAssetRatio, value); }
        public double FundAssetRatio { get => _fundAssetRatio; set => SetProperty(ref _fundAssetRatio, value); }
        public double OnRepurchaseRatio { get => _onrepurchaseRatio; set => SetProperty(ref _onrepurchaseRatio, value); }
        public double AvailableAmtW { get => _AvailableAmtW; set => SetProperty(ref _AvailableAmtW, value); }
        public double AvailableRate { get => _AvailableRate; set => SetProperty(ref _AvailableRate, value); }
        public double WeightRatio { get => _weightRatio; set => SetProperty(ref _weightRatio, value); }

        /// <summary>
        /// Plain auto-property with no change notification.
        /// </summary>
        public ulong Index { get; set; }

        public double PdChangeAssetW { get => _pdChangeAssetW; set => SetProperty(ref _pdChangeAssetW, value); }
        public double PdNAVW { get => _pdNAVW; set => SetProperty(ref _pdNAVW, value); }
        public double NAVW { get => _NAVW; set => SetProperty(ref _NAVW, value); }


        /// <summary>
        /// 更新帐户
        /// </summary>
        /// <param name="baseinfo"></param>
        public void UpDateInfo(AccountModel baseinfo)
        {
            // Updates the existing AccountInfo object in place rather than replacing it, so
            // bindings to AccountInfo keep the same reference. The product, exchange group and
            // asset account numbers stay as constructed, which keeps AccountHelper's matching on
            // them stable.
            CashAsset = baseinfo.CashAsset;
            AccountInfo.AssetAccoName = baseinfo.AssetAccoName;
            AccountInfo.Available = baseinfo.Available;
            AccountInfo.AvailableCommand = baseinfo.AvailableCommand;
            AccountInfo.Balance = baseinfo.Balance;
            AccountInfo.BalanceChange = baseinfo.BalanceChange;
            AccountInfo.BondAsset = baseinfo.BondAsset;
            AccountInfo.BusiLimitStr = baseinfo.BusiLimitStr;
            AccountInfo.CashAsset = baseinfo.CashAsset;
            AccountInfo.CloseProfit = baseinfo.CloseProfit;
            AccountInfo.Commission = baseinfo.Commission;
            AccountInfo.Comm_capt_amt = baseinfo.Comm_capt_amt;
            AccountInfo.Comm_releas_amt = baseinfo.Comm_releas_amt;
            AccountInfo.CoNo = baseinfo.CoNo;
            AccountInfo.CurrencyType = baseinfo.CurrencyType;
            AccountInfo.CurrentAmt = baseinfo.CurrentAmt;
            AccountInfo.CurrMargin = baseinfo.CurrMargin;
            AccountInfo.DefaultGroupFlag = baseinfo.DefaultGroupFlag;
            AccountInfo.Deposit = baseinfo.Deposit;
            AccountInfo.ExchGroupName = baseinfo.ExchGroupName;
            AccountInfo.FloatBalance = baseinfo.FloatBalance;
            AccountInfo.FrozenMargin = baseinfo.FrozenMargin;
            AccountInfo.Frozen_amt = baseinfo.Frozen_amt;
            AccountInfo.IsEnable = baseinfo.IsEnable;
            AccountInfo.MarketValue = baseinfo.MarketValue;
            AccountInfo.NAV = baseinfo.NAV;
            AccountInfo.OperatorID = baseinfo.OperatorID;
            AccountInfo.OrderFree = baseinfo.OrderFree;
            AccountInfo.PositionProfit = baseinfo.PositionProfit;
            AccountInfo.FloatProfit = baseinfo.FloatProfit;
            AccountInfo.PPNAV = baseinfo.PPNAV;
            AccountInfo.PreBalance = baseinfo.PreBalance;
            AccountInfo.Pre_margin = baseinfo.Pre_margin;
            AccountInfo.Product_Name = baseinfo.Product_Name;
            AccountInfo.Risk = baseinfo.Risk;
            AccountInfo.Strike_capt_amt = baseinfo.Strike_capt_amt;
            AccountInfo.Strike_releas_amt = baseinfo.Strike_releas_amt;
            AccountInfo.TotalMargin = baseinfo.TotalMargin;
            AccountInfo.TradeCodes = baseinfo.TradeCodes;
            AccountInfo.Trade_capt_amt = baseinfo.Trade_capt_amt;
            AccountInfo.Trade_frozen_amt = baseinfo.Trade_frozen_amt;
            AccountInfo.Trade_releas_amt = baseinfo.Trade_releas_amt;
            AccountInfo.Trade_unfroz_amt = baseinfo.Trade_unfroz_amt;
            AccountInfo.UnFrozen_amt = baseinfo.UnFrozen_amt;
            AccountInfo.Withdraw = baseinfo.Withdraw;
            // Same derivations as in the constructor. PdNAVW, PdChangeAssetW and WeightRatio keep
            // their constructed values.
            this.AvailableAmtW = CalculateHelper.ConvertToInt64(baseinfo.Available) / 100 / 100.0;
            this.NAVW = baseinfo.NAV / 10000.0;
            this.AvailableRate = baseinfo.NAV < 0.000001 ? 0 : baseinfo.Available / baseinfo.NAV;
        }

        public void CalcRatio()
        {
            // Sum of the five asset amounts. For example, cash 50, stock 30, bond 20 and nothing
            // else give 100 and ratios of 0.5, 0.3, 0.2, 0 and 0.
            var tmp = CashAsset + StockAsset + BondAsset + FundAsset + OnRepurchase;
            // When the sum is zero or negative, no division happens and every ratio keeps its
            // previous value.
            if (tmp > 0)
            {
                CashAssetRatio = CashAsset / tmp;
                StockAssetRatio = StockAsset / tmp;
                BondAssetRatio = BondAsset / tmp;
                FundAssetRatio = FundAsset / tmp;
                OnRepurchaseRatio = OnRepurchase / tmp;
            }
        }

        public override string ToString()
        {
            // A global setting decides whether the exchange group name appears between the product
            // name and the asset account name.
            if(ConfigDataCenter.IsNotShowExchangeGroup)
            {
                return $"{AccountInfo.Product_Name}-{AccountInfo.AssetAccoName}";
            }
			return $"{AccountInfo.Product_Name}-{AccountInfo.ExchGroupName}-{AccountInfo.AssetAccoName}";
        }

        /// <summary>
        /// Order figures with change notification; callers set them, and nothing here derives them.
        /// </summary>
        private double orderAmt;
        public double OrderAmt { get => orderAmt; set => SetProperty(ref orderAmt, value); }
        private double bondInterest;
        public double BondInterest { get => bondInterest; set => SetProperty(ref bondInterest, value); }
        private long orderQty;
        public long OrderQty { get => orderQty; set => SetProperty(ref orderQty, value); }
    }
}
