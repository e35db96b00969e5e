/*
 * Holds one trading account's identity, exchange-group binding, fund, margin, fee and asset
 * figures as bindable properties, together with the list of securities accounts under it. Each
 * property setter passes its backing field by reference to SetProperty from LDViewModelBase
 * instead of assigning it, so every change goes through that base method. CopyFromAccountModel
 * fills an instance from an AccountModel field by field and appends one TradeCodeViewModel for
 * each entry in that model's TradeCodes. ToString builds the display label from the product,
 * exchange-group and fund-account names, and takes its format from
 * ConfigDataCenter.IsNotShowExchangeGroup at the moment it is called.
 */
using WELVAVEX.Client.DataCenter;
using System.Collections.ObjectModel;
using WELVAVEX.Client.Commom;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.Basket.Model
{
    /// <summary>
    /// No member here computes one figure from another. Every amount, ratio and flag holds exactly
    /// what was last assigned, either by a caller or by CopyFromAccountModel, so related values can
    /// disagree until all of them are set.
    /// </summary>
    public class AccountInfoViewModel : LDViewModelBase
    {
        /// <summary>
        /// Backing fields keep the language defaults until they are set: 0 for int and double,
        /// false for bool and null for string. The null names matter for ToString on an instance
        /// that has not been filled yet.
        /// </summary>
        private int _Exch_group_No;
        /// <summary>
        /// 交易组号
        /// </summary>
        public int Exch_group_No
        {
            get
            {
                return _Exch_group_No;
            }
            set
            {
                // The field is passed by ref so that SetProperty itself writes it. Assigning
                // _Exch_group_No directly, here or in any setter below, would skip whatever that
                // base method does on a change. Every property of this class except TradeCodes
                // follows the same pattern.
                SetProperty(ref _Exch_group_No, value);
            }
        }

        /// <summary>
        /// The ToString guard checks this name even when the exchange group is hidden from the
        /// label. With IsNotShowExchangeGroup true and this name blank, the label loses its dash:
        /// Product_Name "P" and AssetAccoName "A" give "PA" instead of "P-A".
        /// </summary>
        private string _ExchGroupName;
        /// <summary>
        /// 交易组名
        /// </summary>
        public string ExchGroupName
        {
            get
            {
                return _ExchGroupName;
            }
            set
            {
                SetProperty(ref _ExchGroupName, value);
            }
        }

        private int _CoNo;
        /// <summary>
        /// 管理公司
        /// </summary>
        public int CoNo
        {
            get
            {
                return _CoNo;
            }
            set
            {
                SetProperty(ref _CoNo, value);
            }
        }

        private int _OperatorID;
        /// <summary>
        /// 操作员编号
        /// </summary>
        public int OperatorID
        {
            get
            {
                return _OperatorID;
            }
            set
            {
                SetProperty(ref _OperatorID, value);
            }
        }

        /// <summary>
        /// Only Product_Name appears in ToString. This number is stored and copied but is not read
        /// anywhere in this class.
        /// </summary>
        private int _Product_No;
        /// <summary>
        /// 产品代码
        /// </summary>
        public int Product_No
        {
            get
            {
                return _Product_No;
            }
            set
            {
                SetProperty(ref _Product_No, value);
            }
        }

        private string _Product_Name;
        /// <summary>
        /// 产品名称
        /// </summary>
        public string Product_Name
        {
            get
            {
                return _Product_Name;
            }
            set
            {
                SetProperty(ref _Product_Name, value);
            }
        }

        /// <summary>
        /// The numeric AssetAccoNo and the string AssetAcco are kept as separate values. Nothing
        /// here checks that they refer to the same account.
        /// </summary>
        private int _AssetAccoNo;
        /// <summary>
        /// 资金账户编号
        /// </summary>
        public int AssetAccoNo
        {
            get
            {
                return _AssetAccoNo;
            }
            set
            {
                SetProperty(ref _AssetAccoNo, value);
            }
        }

        private string _AssetAcco;
        /// <summary>
        /// 资金账户
        /// </summary>
        public string AssetAcco
        {
            get
            {
                return _AssetAcco;
            }
            set
            {
                SetProperty(ref _AssetAcco, value);
            }
        }

        /// <summary>
        /// This is the last part of the ToString label, after the product name and, when shown, the
        /// exchange-group name.
        /// </summary>
        private string _AssetAccoName;
        /// <summary>
        /// 资金账户名字
        /// </summary>
        public string AssetAccoName
        {
            get
            {
                return _AssetAccoName;
            }
            set
            {
                SetProperty(ref _AssetAccoName, value);
            }
        }

        /// <summary>
        /// Kept as an opaque string that no member here parses. Each TradeCodeViewModel carries its
        /// own busi_limit_str, which is copied separately and never merged with this one.
        /// </summary>
        private string _busilimitstr;
        /// <summary>
        /// 交易权限，请查看字段定义
        /// </summary>
        public string BusiLimitStr
        {
            get
            {
                return _busilimitstr;
            }
            set
            {
                SetProperty(ref _busilimitstr, value);
            }
        }

        /// <summary>
        /// An int flag whose values are not interpreted anywhere in this class. It is only stored
        /// and copied.
        /// </summary>
        private int _defaultgroupflag;
        /// <summary>
        /// 默认交易组标志
        /// </summary>
        public int DefaultGroupFlag
        {
            get
            {
                return _defaultgroupflag;
            }
            set
            {
                SetProperty(ref _defaultgroupflag, value);
            }
        }

        //出资账号列表
        public ObservableCollection<TradeCodeViewModel> TradeCodes { get; set; }


        /// <summary>
        /// Frozen and unfrozen amounts are two independent doubles. Neither setter adjusts the
        /// other, Available or AvailableCommand, so any net figure has to be worked out by whoever
        /// reads them.
        /// </summary>
        private double _frozen_amt;
        /// <summary>
        /// 资金冻结
        /// </summary>
        public double Frozen_amt
        {
            get
            {
                return _frozen_amt;
            }
            set
            {
                SetProperty(ref _frozen_amt, value);
            }
        }

        private double _unfrozen_amt;
        /// <summary>
        /// 资金解冻
        /// </summary>
        public double UnFrozen_amt
        {
            get
            {
                return _unfrozen_amt;
            }
            set
            {
                SetProperty(ref _unfrozen_amt, value);
            }
        }

        /// <summary>
        /// Amounts in this class are doubles and are copied unchanged from AccountModel, with no
        /// rounding applied here. Any rounding for display has to happen in a binding or a
        /// formatter.
        /// </summary>
        private double _balance;
        /// <summary>
        /// 当前权益
        /// </summary>
        public double Balance
        {
            get
            {
                return _balance;
            }
            set
            {
                SetProperty(ref _balance, value);
            }
        }

        private double _floatbalance;
        /// <summary>
        /// 当前浮动权益
        /// </summary>
        public double FloatBalance
        {
            get
            {
                return _floatbalance;
            }
            set
            {
                SetProperty(ref _floatbalance, value);
            }
        }

        private double _marketvalue;
        /// <summary>
        /// 市值权益
        /// </summary>
        public double MarketValue
        {
            get
            {
                return _marketvalue;
            }
            set
            {
                SetProperty(ref _marketvalue, value);
            }
        }

        private double _prebalance;
        /// <summary>
        /// 昨结存
        /// </summary>
        public double PreBalance
        {
            get
            {
                return _prebalance;
            }
            set
            {
                SetProperty(ref _prebalance, value);
            }
        }

        /// <summary>
        /// This value is not derived from Balance and PreBalance. With Balance 1050 and PreBalance
        /// 1000, BalanceChange still holds whatever was last assigned, not 50.
        /// </summary>
        private double _balancechange;
        /// <summary>
        /// 本日权益增减
        /// </summary>
        public double BalanceChange
        {
            get
            {
                return _balancechange;
            }
            set
            {
                SetProperty(ref _balancechange, value);
            }
        }

        private double _closeprofit;
        /// <summary>
        /// 平仓盈亏
        /// </summary>
        public double CloseProfit
        {
            get
            {
                return _closeprofit;
            }
            set
            {
                SetProperty(ref _closeprofit, value);
            }
        }

        private double _positionprofit;
        /// <summary>
        /// 持仓盈亏
        /// </summary>
        public double PositionProfit
        {
            get
            {
                return _positionprofit;
            }
            set
            {
                SetProperty(ref _positionprofit, value);
            }
        }

        private double _commission;
        /// <summary>
        /// 手续费
        /// </summary>
        public double Commission
        {
            get
            {
                return _commission;
            }
            set
            {
                SetProperty(ref _commission, value);
            }
        }

        private double _orderfree;
        /// <summary>
        /// 报单费
        /// </summary>
        public double OrderFree
        {
            get
            {
                return _orderfree;
            }
            set
            {
                SetProperty(ref _orderfree, value);
            }
        }

        private double _pre_margin;
        /// <summary>
        /// 昨日保证金余额
        /// </summary>
        public double Pre_margin
        {
            get
            {
                return _pre_margin;
            }
            set
            {
                SetProperty(ref _pre_margin, value);
            }
        }

        /// <summary>
        /// TotalMargin is a separate stored value, not the sum of CurrMargin and FrozenMargin. With
        /// 800 current and 200 frozen, TotalMargin reads 1000 only if 1000 was assigned.
        /// </summary>
        private double _currmargin;
        /// <summary>
        /// 占用保证金
        /// </summary>
        public double CurrMargin
        {
            get
            {
                return _currmargin;
            }
            set
            {
                SetProperty(ref _currmargin, value);
            }
        }

        private double _frozenmargin;
        /// <summary>
        /// 冻结保证金
        /// </summary>
        public double FrozenMargin
        {
            get
            {
                return _frozenmargin;
            }
            set
            {
                SetProperty(ref _frozenmargin, value);
            }
        }

        private double _totalmargin;
        /// <summary>
        /// 全部保证金
        /// </summary>
        public double TotalMargin
        {
            get
            {
                return _totalmargin;
            }
            set
            {
                SetProperty(ref _totalmargin, value);
            }
        }

        private double _comm_capt_amt;
        /// <summary>
        /// 手续费冻结
        /// </summary>
        public double Comm_capt_amt
        {
            get
            {
                return _comm_capt_amt;
            }
            set
            {
                SetProperty(ref _comm_capt_amt, value);
            }
        }

        private double _comm_releas_amt;
        /// <summary>
        /// 手续费解冻
        /// </summary>
        public double Comm_releas_amt
        {
            get
            {
                return _comm_releas_amt;
            }
            set
            {
                SetProperty(ref _comm_releas_amt, value);
            }
        }

        private double _trade_frozen_amt;
        /// <summary>
        /// 交易金额冻结
        /// </summary>
        public double Trade_frozen_amt
        {
            get
            {
                return _trade_frozen_amt;
            }
            set
            {
                SetProperty(ref _trade_frozen_amt, value);
            }
        }

        private double _trade_unfroz_amt;
        /// <summary>
        /// 交易金额解冻
        /// </summary>
        public double Trade_unfroz_amt
        {
            get
            {
                return _trade_unfroz_amt;
            }
            set
            {
                SetProperty(ref _trade_unfroz_amt, value);
            }
        }

        private double _trade_capt_amt;
        /// <summary>
        /// 交易扣费金额
        /// </summary>
        public double Trade_capt_amt
        {
            get
            {
                return _trade_capt_amt;
            }
            set
            {
                SetProperty(ref _trade_capt_amt, value);
            }
        }

        private double _trade_releas_amt;
        /// <summary>
        /// 交易退费金额
        /// </summary>
        public double Trade_releas_amt
        {
            get
            {
                return _trade_releas_amt;
            }
            set
            {
                SetProperty(ref _trade_releas_amt, value);
            }
        }

        private double _strike_capt_amt;
        /// <summary>
        /// 行权费用
        /// </summary>
        public double Strike_capt_amt
        {
            get
            {
                return _strike_capt_amt;
            }
            set
            {
                SetProperty(ref _strike_capt_amt, value);
            }
        }

        private double _strike_releas_amt;
        /// <summary>
        /// 行权不扣费金额
        /// </summary>
        public double Strike_releas_amt
        {
            get
            {
                return _strike_releas_amt;
            }
            set
            {
                SetProperty(ref _strike_releas_amt, value);
            }
        }

        /// <summary>
        /// Available, AvailableCommand and Withdraw are each set on their own. Lowering one, for
        /// example after freezing funds, leaves the others untouched until they are assigned too.
        /// </summary>
        private double _available;
        /// <summary>
        /// 可用资金
        /// </summary>
        public double Available
        {
            get
            {
                return _available;
            }
            set
            {
                SetProperty(ref _available, value);
            }
        }

        private double _availablecommand;
        /// <summary>
        /// 可下委托资金
        /// </summary>
        public double AvailableCommand
        {
            get
            {
                return _availablecommand;
            }
            set
            {
                SetProperty(ref _availablecommand, value);
            }
        }

        private double _deposit;
        /// <summary>
        /// 入金
        /// </summary>
        public double Deposit
        {
            get
            {
                return _deposit;
            }
            set
            {
                SetProperty(ref _deposit, value);
            }
        }

        private double _withdraw;
        /// <summary>
        /// 可提资金
        /// </summary>
        public double Withdraw
        {
            get
            {
                return _withdraw;
            }
            set
            {
                SetProperty(ref _withdraw, value);
            }
        }

        /// <summary>
        /// The setter only stores the value it is given. The ratio above is not evaluated in this
        /// class, so a change to TotalMargin, CurrMargin, Balance or PreBalance leaves Risk as it
        /// was until Risk itself is reassigned.
        /// </summary>
        private double _risk;
        /// <summary>
        /// 风险度=ROUND(IIF(权益>0,100*保证金总额/权益，100*当前保证金/昨结),4)
        /// </summary>
        public double Risk
        {
            get
            {
                return _risk;
            }
            set
            {
                SetProperty(ref _risk, value);
            }
        }

        private double _currentamt;
        /// <summary>
        /// 当前余额
        /// </summary>
        public double CurrentAmt
        {
            get
            {
                return _currentamt;
            }
            set
            {
                SetProperty(ref _currentamt, value);
            }
        }

        private double _pre_frozen_amt;
        /// <summary>
        /// 昨冻结资金
        /// </summary>
        public double Pre_Frozen_amt
        {
            get
            {
                return _pre_frozen_amt;
            }
            set
            {
                SetProperty(ref _pre_frozen_amt, value);
            }
        }

        private double _pre_unfrozen_amt;
        /// <summary>
        /// 昨解冻资金
        /// </summary>
        public double Pre_UnFrozen_amt
        {
            get
            {
                return _pre_unfrozen_amt;
            }
            set
            {
                SetProperty(ref _pre_unfrozen_amt, value);
            }
        }

        /// <summary>
        /// A plain string beside the amounts. No amount here is converted or checked against it.
        /// </summary>
        private string _currencytype;
        /// <summary>
        /// 货币类型
        /// </summary>
        public string CurrencyType
        {
            get
            {
                return _currencytype;
            }
            set
            {
                SetProperty(ref _currencytype, value);
            }
        }

        /// <summary>
        /// No member here reads this flag, so ToString and CopyFromAccountModel behave the same for
        /// a disabled account.
        /// </summary>
        private bool _isenable;
        /// <summary>
        /// 账号有效性
        /// </summary>
        public bool IsEnable
        {
            get
            {
                return _isenable;
            }
            set
            {
                SetProperty(ref _isenable, value);
            }
        }

        /// <summary>
        /// NAV and PPNAV are stored side by side. No change or ratio between them is computed here.
        /// </summary>
        private double _nav;
        /// <summary>
        /// 当前净值
        /// </summary>
        public double NAV
        {
            get
            {
                return _nav;
            }
            set
            {
                SetProperty(ref _nav, value);
            }
        }

        private double _ppnav;
        /// <summary>
        /// 前日净值
        /// </summary>
        public double PPNAV
        {
            get
            {
                return _ppnav;
            }
            set
            {
                SetProperty(ref _ppnav, value);
            }
        }

        /// <summary>
        /// The asset figures from CashAsset through OtherAsset are not added into MarketValue,
        /// Balance or any total in this class.
        /// </summary>
        private double _cashasset;
        /// <summary>
        /// 现金资产
        /// </summary>
        public double CashAsset
        {
            get
            {
                return _cashasset;
            }
            set
            {
                SetProperty(ref _cashasset, value);
            }
        }

        private double _bondasset;
        /// <summary>
        /// 债券资产
        /// </summary>
        public double BondAsset
        {
            get
            {
                return _bondasset;
            }
            set
            {
                SetProperty(ref _bondasset, value);
            }
        }

        private double _stockasset;
        /// <summary>
        /// 股票资产
        /// </summary>
        public double StockAsset
        {
            get
            {
                return _stockasset;
            }
            set
            {
                SetProperty(ref _stockasset, value);
            }
        }

        private double _fundasset;
        /// <summary>
        /// 基金资产
        /// </summary>
        public double FundAsset
        {
            get
            {
                return _fundasset;
            }
            set
            {
                SetProperty(ref _fundasset, value);
            }
        }

        private double _futuasset;
        /// <summary>
        /// 期货资产
        /// </summary>
        public double FutuAsset
        {
            get
            {
                return _futuasset;
            }
            set
            {
                SetProperty(ref _futuasset, value);
            }
        }

        private double _repoasset;
        /// <summary>
        /// 逆回购资金
        /// </summary>
        public double RepoAsset
        {
            get
            {
                return _repoasset;
            }
            set
            {
                SetProperty(ref _repoasset, value);
            }
        }

        private double _otherasset;
        /// <summary>
        /// 其他资产
        /// </summary>
        public double OtherAsset
        {
            get
            {
                return _otherasset;
            }
            set
            {
                SetProperty(ref _otherasset, value);
            }
        }

        /// <summary>
        /// CopyFromAccountModel overwrites this like any other field and never compares it with the
        /// incoming value. Copying an older model after a newer one therefore replaces the newer
        /// figures.
        /// </summary>
        private int _update_times;
        /// <summary>
        /// 更新时戳
        /// </summary>
        public int Update_times
        {
            get
            {
                return _update_times;
            }
            set
            {
                SetProperty(ref _update_times, value);
            }
        }

        /// <summary>
        /// TradeCodes is created here so that CopyFromAccountModel can add to it without a null
        /// check. The property has a public setter that does not go through SetProperty. A
        /// replacement collection therefore bypasses that base method, and null makes the next copy
        /// throw at Add.
        /// </summary>
        public AccountInfoViewModel()
        {
            this.TradeCodes = new ObservableCollection<TradeCodeViewModel>();
        }

        /// <summary>
        /// With all three names present, the label is "P-G-A", or "P-A" when the exchange group is
        /// hidden. With any name blank, the parts are joined with no separator.
        /// </summary>
        public override string ToString()
        {
            // IsNullOrWhiteSpace treats null, empty and spaces-only strings alike, so a name of "
            // " counts as missing and switches the label to the format without dashes.
            if (!string.IsNullOrWhiteSpace(this.Product_Name) && !string.IsNullOrWhiteSpace(this.ExchGroupName) && !string.IsNullOrWhiteSpace(this.AssetAccoName))
            {
                if (ConfigDataCenter.IsNotShowExchangeGroup)
                {
                    return string.Format("{0}-{1}", Product_Name, AssetAccoName);
                }
                else
                {
                    return string.Format("{0}-{1}-{2}", Product_Name, ExchGroupName, AssetAccoName);
                }
            }
            else
            {
                // At least one name is blank here. string.Format writes a null argument as empty
                // text, so Product_Name "P", ExchGroupName null and AssetAccoName "A" give "PA",
                // and an unfilled instance gives an empty string.
                if (ConfigDataCenter.IsNotShowExchangeGroup)
                {
                    return string.Format("{0}{1}", Product_Name, AssetAccoName);
                }
                else
                {
                    return string.Format("{0}{1}{2}", Product_Name, ExchGroupName, AssetAccoName);
                }
            }
        }

        /// <summary>
        /// A null accountModel fails at the first property read, before anything is assigned.
        /// Otherwise the scalar fields are overwritten in the order listed, and then the trade
        /// codes are appended.
        /// </summary>
        public void CopyFromAccountModel(AccountModel accountModel)
        {
            // The copy assigns through the public setters, not the backing fields, so each value
            // passes through SetProperty just as an edit from a caller would.
            this.Exch_group_No = accountModel.Exch_group_No;
            this.ExchGroupName = accountModel.ExchGroupName;
            this.CoNo = accountModel.CoNo;
            this.OperatorID = accountModel.OperatorID;
            this.Product_No = accountModel.Product_No;
            this.Product_Name = accountModel.Product_Name;
            this.AssetAccoNo = accountModel.AssetAccoNo;
            this.AssetAcco = accountModel.AssetAcco;
            this.AssetAccoName = accountModel.AssetAccoName;
            this.BusiLimitStr = accountModel.BusiLimitStr;
            this.DefaultGroupFlag = accountModel.DefaultGroupFlag;
            this.Frozen_amt = accountModel.Frozen_amt;
            this.UnFrozen_amt = accountModel.UnFrozen_amt;
            this.Balance = accountModel.Balance;
            this.FloatBalance = accountModel.FloatBalance;
            this.MarketValue = accountModel.MarketValue;
            this.PreBalance = accountModel.PreBalance;
            this.BalanceChange = accountModel.BalanceChange;
            this.CloseProfit = accountModel.CloseProfit;
            this.PositionProfit = accountModel.PositionProfit;
            this.Commission = accountModel.Commission;
            this.OrderFree = accountModel.OrderFree;
            this.Pre_margin = accountModel.Pre_margin;
            this.CurrMargin = accountModel.CurrMargin;
            this.FrozenMargin = accountModel.FrozenMargin;
            this.TotalMargin = accountModel.TotalMargin;
            this.Comm_capt_amt = accountModel.Comm_capt_amt;
            this.Comm_releas_amt = accountModel.Comm_releas_amt;
            this.Trade_frozen_amt = accountModel.Trade_frozen_amt;
            this.Trade_unfroz_amt = accountModel.Trade_unfroz_amt;
            this.Trade_capt_amt = accountModel.Trade_capt_amt;
            this.Trade_releas_amt = accountModel.Trade_releas_amt;
            this.Strike_capt_amt = accountModel.Strike_capt_amt;
            this.Strike_releas_amt = accountModel.Strike_releas_amt;
            this.Available = accountModel.Available;
            this.AvailableCommand = accountModel.AvailableCommand;
            this.Deposit = accountModel.Deposit;
            this.Withdraw = accountModel.Withdraw;
            this.Risk = accountModel.Risk;
            this.CurrentAmt = accountModel.CurrentAmt;
            this.Pre_Frozen_amt = accountModel.Pre_Frozen_amt;
            this.Pre_UnFrozen_amt = accountModel.Pre_UnFrozen_amt;
            this.CurrencyType = accountModel.CurrencyType;
            this.IsEnable = accountModel.IsEnable;
            this.NAV = accountModel.NAV;
            this.PPNAV = accountModel.PPNAV;
            this.CashAsset = accountModel.CashAsset;
            this.BondAsset = accountModel.BondAsset;
            this.StockAsset = accountModel.StockAsset;
            this.FundAsset = accountModel.FundAsset;
            this.FutuAsset = accountModel.FutuAsset;
            this.RepoAsset = accountModel.RepoAsset;
            this.OtherAsset = accountModel.OtherAsset;
            this.Update_times = accountModel.Update_times;
            // Entries are appended to the existing TradeCodes, which is never cleared here.
            // Copying into an instance that already holds codes, or copying twice, keeps the old
            // entries next to the new ones. A null TradeCodes on the model throws here, after
            // every scalar field has already been overwritten.
            foreach (var item in accountModel.TradeCodes)
            {
                // Each source entry becomes a new TradeCodeViewModel, so setting properties on
                // these entries later does not change the model's items. The eight properties map
                // one to one by name.
                var tradeCodeModel = new TradeCodeViewModel()
                {
                    stock_acco_no = item.stock_acco_no,
                    exch_no = item.exch_no,
                    stock_acco = item.stock_acco,
                    stock_acco_name = item.stock_acco_name,
                    stock_acco_status = item.stock_acco_status,
                    stock_acco_apoint_status = item.stock_acco_apoint_status,
                    allow_stock_type = item.allow_stock_type,
                    busi_limit_str = item.busi_limit_str,
                };
                this.TradeCodes.Add(tradeCodeModel);
            }
        }
    }
}
