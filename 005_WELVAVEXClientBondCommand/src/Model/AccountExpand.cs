/*
 * Wraps one account record for display in a bond-command view. The constructor copies the incoming
 * AccountModel into its own AccountInfo and derives the scaled figures: available amount and net
 * asset value in units of ten thousand, plus the available rate. UpDateInfo later refreshes the
 * same instance from a newer record and recomputes those figures. CalcRatio turns the five
 * asset-class amounts into shares of their total. ToString builds the label shown for the account,
 * and its shape depends on a global display setting.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.ClientPlugin;
using System.Collections.Generic;

namespace WELVAVEX.Client.BondCommand.Model
{
    /// <summary>
    /// 账户信息 扩展
    /// </summary>
    public class AccountExpand : LDViewModelBase
    {
        #region 构造函数
        /// <summary>
        /// 账户信息 扩展
        /// </summary>
        /// <param name="baseinfo"></param>
        public AccountExpand(AccountModel baseinfo)
        {
            // The values go into a new AccountModel rather than holding baseinfo itself. Changes
            // to the source object therefore only reach this wrapper through UpDateInfo. The four
            // identifying numbers at the end are copied only here.
            AccountInfo = new AccountModel()
            {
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
                ExchGroupName = baseinfo.ExchGroupName,//交易组名
                FloatBalance = baseinfo.FloatBalance,
                FrozenMargin = baseinfo.FrozenMargin,
                Frozen_amt = baseinfo.Frozen_amt,
                IsEnable = baseinfo.IsEnable,
                MarketValue = baseinfo.MarketValue,
                NAV = baseinfo.NAV,
                OperatorID = baseinfo.OperatorID,
                OrderFree = baseinfo.OrderFree,
                PositionProfit = baseinfo.PositionProfit,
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
            };

            // Only CashAsset is taken from baseinfo. This class never assigns StockAsset,
            // BondAsset, FundAsset or OnRepurchase, so they stay 0 until a caller sets them before
            // CalcRatio.
            CashAsset = baseinfo.CashAsset;
            // The integer division by 100 truncates before the floating division by 100.0. For
            // example, if the conversion yields 1234567, this gives 12345 and then 123.45, so the
            // result keeps two decimals in units of ten thousand.
            AvailableAmtW = CalculateHelper.ConvertToInt64(baseinfo.AvailableCommand) / 100 / 100.0;
            // This is a plain floating division with no truncation. For example, a NAV of 1234500
            // gives 123.45.
            NAVW = baseinfo.NAV / 10000;
            // The threshold covers a NAV of zero, a negative NAV or a tiny positive NAV, which all
            // yield a rate of 0 instead of a division result. For example, an AvailableCommand of
            // 250000 over a NAV of 1000000 gives 0.25.
            AvailableRate = baseinfo.NAV < 0.000001 ? 0 : baseinfo.AvailableCommand / baseinfo.NAV;
        }
        #endregion
        #region 计算属性
        /// <summary>
        /// The field starts as null, but the constructor always assigns it, so code after
        /// construction can dereference AccountInfo.
        /// </summary>
        AccountModel accountInfo = null;
        /// <summary>
        /// 账户基本信息
        /// </summary>
        public AccountModel AccountInfo
        {
            get
            {
                return accountInfo;
            }

            set
            {
                SetProperty(ref accountInfo, value);
            }
        }

        /// <summary>
        /// This is kept separate from AccountInfo.CashAsset. Both the constructor and UpDateInfo
        /// assign the two from the same source value.
        /// </summary>
        double _cashAsset;
        /// <summary>
        /// 现金类资产
        /// </summary>
        public double CashAsset
        {
            get
            {
                return _cashAsset;
            }
            set
            {
                SetProperty(ref _cashAsset, value);
            }
        }

        /// <summary>
        /// CalcRatio reads this value along with the other asset amounts. Nothing in this class
        /// writes it.
        /// </summary>
        double _stockAsset;
        /// <summary>
        /// 股票类资产
        /// </summary>
        public double StockAsset
        {
            get
            {
                return _stockAsset;
            }
            set
            {
                SetProperty(ref _stockAsset, value);
            }
        }

        double _bondAsset;
        /// <summary>
        /// 债券类资产
        /// </summary>
        public double BondAsset
        {
            get
            {
                return _bondAsset;
            }
            set
            {
                SetProperty(ref _bondAsset, value);
            }
        }

        double _fundAsset;
        /// <summary>
        /// 基金类资产
        /// </summary>
        public double FundAsset
        {
            get
            {
                return _fundAsset;
            }
            set
            {
                SetProperty(ref _fundAsset, value);
            }
        }

        double _onrepurchase;
        /// <summary>
        /// 在途资金
        /// </summary>
        public double OnRepurchase
        {
            get
            {
                return _onrepurchase;
            }
            set
            {
                SetProperty(ref _onrepurchase, value);
            }
        }

        /// <summary>
        /// This and the four ratio properties below are written only by CalcRatio. They keep their
        /// last values, starting at 0, when the asset total is not positive.
        /// </summary>
        double _cashAssetRatio;
        /// <summary>
        /// 现金类资产占比
        /// </summary>
        public double CashAssetRatio
        {
            get
            {
                return _cashAssetRatio;
            }
            set
            {
                SetProperty(ref _cashAssetRatio, value);
            }
        }

        double _stockAssetRatio;
        /// <summary>
        /// 股票类资产占比
        /// </summary>
        public double StockAssetRatio
        {
            get
            {
                return _stockAssetRatio;
            }
            set
            {
                SetProperty(ref _stockAssetRatio, value);
            }
        }

        double _bondAssetRatio;
        /// <summary>
        /// 债券类资产占比
        /// </summary>
        public double BondAssetRatio
        {
            get
            {
                return _bondAssetRatio;
            }
            set
            {
                SetProperty(ref _bondAssetRatio, value);
            }
        }

        double _fundAssetRatio;
        /// <summary>
        /// 基金类资产占比
        /// </summary>
        public double FundAssetRatio
        {
            get
            {
                return _fundAssetRatio;
            }
            set
            {
                SetProperty(ref _fundAssetRatio, value);
            }
        }

        double _onrepurchaseRatio;
        /// <summary>
        /// 在途资金占比
        /// </summary>
        public double OnRepurchaseRatio
        {
            get
            {
                return _onrepurchaseRatio;
            }
            set
            {
                SetProperty(ref _onrepurchaseRatio, value);
            }
        }

        private double _AvailableAmtW;
        /// <summary>
        /// 可用(万)
        /// </summary>
        public double AvailableAmtW
        {
            get { return _AvailableAmtW; }
            set { SetProperty(ref _AvailableAmtW, value); }
        }

        private double _AvailableRate;
        /// <summary>
        /// 可用率
        /// </summary>
        public double AvailableRate
        {
            get { return _AvailableRate; }
            set { SetProperty(ref _AvailableRate, value); }
        }

        private double _NAVW;
        /// <summary>
        /// 总权益(万)
        /// </summary>
        public double NAVW
        {
            get { return _NAVW; }
            set { SetProperty(ref _NAVW, value); }
        }

        /// <summary>
        /// OrderAmt, OrderQty and BondInterest are not computed anywhere in this class. They only
        /// hold values assigned from outside.
        /// </summary>
        private double orderAmt;
        /// <summary>
        /// 委托金额
        /// </summary>
        public double OrderAmt
        {
            get { return orderAmt; }
            set { SetProperty(ref orderAmt, value); }
        }

        private long orderQty;
        /// <summary>
        /// 委托数量
        /// </summary>
        public long OrderQty
        {
            get { return orderQty; }
            set { SetProperty(ref orderQty, value); }
        }

        private double bondInterest;
        /// <summary>
        /// 债券1天利息
        /// </summary>
        public double BondInterest
        {
            get { return bondInterest; }
            set { SetProperty(ref bondInterest, value); }
        }
        #endregion
        #region 方法
        /// <summary>
        /// 刷新账户信息
        /// </summary>
        /// <param name="baseinfo"></param>
        public void UpDateInfo(AccountModel baseinfo)
        {
            // Updates go into the existing AccountInfo instance field by field rather than
            // replacing it. The AccountInfo setter never runs here, and any binding to the
            // instance keeps the same object.
            CashAsset = baseinfo.CashAsset;
            // AssetAcco, AssetAccoNo, Exch_group_No and Product_No are not copied here. The
            // wrapper therefore keeps the identity it was created with, even if baseinfo carries
            // different values.
            AccountInfo.AssetAccoName
                = baseinfo.AssetAccoName;
            AccountInfo.Available
                = baseinfo.Available;
            AccountInfo.AvailableCommand
                = baseinfo.AvailableCommand;
            AccountInfo.Balance
                = baseinfo.Balance;
            AccountInfo.BalanceChange
                = baseinfo.BalanceChange;
            AccountInfo.BondAsset
                = baseinfo.BondAsset;
            AccountInfo.BusiLimitStr
                = baseinfo.BusiLimitStr;
            AccountInfo.CashAsset
                = baseinfo.CashAsset;
            AccountInfo.CloseProfit
                = baseinfo.CloseProfit;
            AccountInfo.Commission
                = baseinfo.Commission;
            AccountInfo.Comm_capt_amt
                = baseinfo.Comm_capt_amt;
            AccountInfo.Comm_releas_amt
                = baseinfo.Comm_releas_amt;
            AccountInfo.CoNo
                = baseinfo.CoNo;
            AccountInfo.CurrencyType
                = baseinfo.CurrencyType;
            AccountInfo.CurrentAmt
                = baseinfo.CurrentAmt;
            AccountInfo.CurrMargin
                = baseinfo.CurrMargin;
            AccountInfo.DefaultGroupFlag
                = baseinfo.DefaultGroupFlag;
            AccountInfo.Deposit
                = baseinfo.Deposit;
            AccountInfo.ExchGroupName
                = baseinfo.ExchGroupName;
            AccountInfo.FloatBalance
                = baseinfo.FloatBalance;
            AccountInfo.FrozenMargin
                = baseinfo.FrozenMargin;
            AccountInfo.Frozen_amt
                = baseinfo.Frozen_amt;
            AccountInfo.IsEnable
                = baseinfo.IsEnable;
            AccountInfo.MarketValue
                = baseinfo.MarketValue;
            AccountInfo.NAV
                = baseinfo.NAV;
            AccountInfo.OperatorID
                = baseinfo.OperatorID;
            AccountInfo.OrderFree
                = baseinfo.OrderFree;
            AccountInfo.PositionProfit
                = baseinfo.PositionProfit;
            AccountInfo.PPNAV
                = baseinfo.PPNAV;
            AccountInfo.PreBalance
                = baseinfo.PreBalance;
            AccountInfo.Pre_margin
                = baseinfo.Pre_margin;
            AccountInfo.Product_Name
                = baseinfo.Product_Name;
            AccountInfo.Risk
                = baseinfo.Risk;
            AccountInfo.Strike_capt_amt
                = baseinfo.Strike_capt_amt;
            AccountInfo.Strike_releas_amt
                = baseinfo.Strike_releas_amt;
            AccountInfo.TotalMargin
                = baseinfo.TotalMargin;
            AccountInfo.TradeCodes
                = baseinfo.TradeCodes;
            AccountInfo.Trade_capt_amt
                = baseinfo.Trade_capt_amt;
            AccountInfo.Trade_frozen_amt
                = baseinfo.Trade_frozen_amt;
            AccountInfo.Trade_releas_amt
                = baseinfo.Trade_releas_amt;
            AccountInfo.Trade_unfroz_amt
                = baseinfo.Trade_unfroz_amt;
            AccountInfo.UnFrozen_amt
                = baseinfo.UnFrozen_amt;
            AccountInfo.Withdraw
                = baseinfo.Withdraw;
            // These three lines repeat the constructor's derivations, so the scaled figures follow
            // the refreshed record.
            AvailableAmtW = CalculateHelper.ConvertToInt64(baseinfo.AvailableCommand) / 100 / 100.0;
            NAVW = baseinfo.NAV / 10000;
            AvailableRate = baseinfo.NAV < 0.000001 ? 0 : baseinfo.AvailableCommand / baseinfo.NAV;
        }

        /// <summary>
        /// 计算占比数据
        /// </summary>
        public void CalcRatio()
        {
            // The total is the sum of the five asset-class properties, not AccountInfo.NAV. For
            // example, cash 30, stock 50, bond 20, fund 0 and on-repurchase 0 give a total of 100
            // and ratios of 0.3, 0.5, 0.2, 0 and 0.
            double AllAssetCount = CashAsset + StockAsset + BondAsset + FundAsset + OnRepurchase;

            // A total of zero or less skips the divisions entirely. This avoids a division by
            // zero, and the ratios keep whatever they held before.
            if (AllAssetCount > 0)
            {
                CashAssetRatio = CashAsset / AllAssetCount;
                StockAssetRatio = StockAsset / AllAssetCount;
                BondAssetRatio = BondAsset / AllAssetCount;
                FundAssetRatio = FundAsset / AllAssetCount;
                OnRepurchaseRatio = OnRepurchase / AllAssetCount;
            }
        }
        #endregion

        /// <summary>
        /// The list starts empty rather than null, so readers can enumerate it before any
        /// assignment.
        /// </summary>
        List<OperatorInfoModel> operatorList = new List<OperatorInfoModel>();
        /// <summary>
        /// 操作员列表
        /// </summary>
        public List<OperatorInfoModel> OperatorList
        {
            get
            {
                return operatorList;
            }
            set
            {
                SetProperty(ref operatorList, value);
            }
        }
        OperatorInfoModel selectedOperator;
        /// <summary>
        /// 当前选中的操作员
        /// </summary>
        public OperatorInfoModel SelectedOperator
        {
            get
            {
                return selectedOperator;
            }
            set
            {
                SetProperty(ref selectedOperator, value);
            }
        }
        /// <summary>
        /// The default is true, so multi-operator loading stays on unless a caller turns it off.
        /// </summary>
        bool needOperator = true;
        /// <summary>
        /// 是否需要加载多操作员
        /// </summary>
        public bool NeedOperator
        {
            get
            {
                return needOperator;
            }
            set
            {
                SetProperty(ref needOperator, value);
            }
        }

        /// <summary>
        /// 只显示产品名-资产账户名
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The global setting selects the label shape. For example, product "P1", group "G1"
            // and asset account "A1" give "P1-A1" when the group is hidden, and "P1-G1-A1"
            // otherwise.
            if(ConfigDataCenter.IsNotShowExchangeGroup)
            return string.Format("{0}-{1}", AccountInfo.Product_Name, AccountInfo.AssetAccoName);

            return string.Format("{0}-{1}-{2}", AccountInfo.Product_Name, AccountInfo.ExchGroupName, AccountInfo.AssetAccoName);
        }
    }
}
