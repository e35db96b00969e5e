/*
 * Holds one account's capital row: its product, exchange group and asset account identity, its
 * amounts, margins, profits and assets, and its shareholder codes. Rows are refreshed in place, so
 * a grid row or selection keeps the same object: copy takes every settable figure of another row,
 * Update takes the identity and net assets from an AccountData, and UpdateCpital takes only the
 * available amounts. copy and Update compare NAV before and after and raise OnNAVChange only when
 * it moved; UpdateCpital never raises it. CalcFutuAmt derives the futures balances from the stored
 * parts and must run again after any of those parts changes.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class AccountModel
    {
        public double hk_thrgh_stock_asset { get; set; }
        public double AllAsset { get; set; }
        public string AssetAcco { get; set; }
        public string AssetAccoName { get; set; }
        public int AssetAccoNo { get; set; }
        public int AssetAccoType { get; set; }
        public double Available { get; set; }
        public double AvailableCommand { get; set; }
        public double Balance { get; set; }
        public double BalanceChange { get; set; }
        public double BeginAmt { get; set; }
        public double BeginEvaluNAVAsset { get; set; }
        public double BeginNAV { get; set; }
        public double BondAsset { get; set; }
        public string BusiLimitStr { get; set; }
        public double CashAsset { get; set; }
        public double CloseProfit { get; set; }
        public double Comm_capt_amt { get; set; }
        public double Comm_No_Limit_Price_Ratio { get; set; }
        public double Comm_releas_amt { get; set; }
        public double Commission { get; set; }
        public int CoNo { get; set; }
        public string CurrencyType { get; set; }
        public double CurrentAmt { get; set; }
        public double CurrMargin { get; set; }
        public double CurrMarginPropPdNav { get; set; }
        public int DefaultGroupFlag { get; set; }
        public double Deposit { get; set; }
        public int Exch_group_No { get; set; }
        public string ExchGroupName { get; set; }
        public int Exter_Comm_Flag { get; set; }
        public double FloatBalance { get; set; }
        /// <summary>
        /// Dynamic, so reads and writes are bound at run time; copy moves whatever object it holds.
        /// </summary>
        public dynamic FloatProfit { get; set; }
        public double Frozen_amt { get; set; }
        public double FrozenMargin { get; set; }
        public double FundAsset { get; set; }
        public double FutuAsset { get; set; }
        public double HKAvailable { get; set; }
        public bool IsEnable { get; set; }
        public double LimitActualPrice { get; set; }
        public double MarginAvailable { get; set; }
        public double MarginAvailableCommand { get; set; }
        public double MarginBeginAvailable { get; set; }
        public double MarginBeginAvailableCommand { get; set; }
        public double MarketValue { get; set; }
        public double MarketValuePropPdNav { get; set; }
        public double NAV { get; set; }
        public dynamic OldCloseProfit { get; set; }
        public int OperatorID { get; set; }
        public double OrderFree { get; set; }
        public double OtherAsset { get; set; }
        public double PD_Begin_Evalu_Nav_Asset { get; set; }
        public double PD_Evalu_Nav_Asset { get; set; }
        public double Pd_Nav { get; set; }
        public double PositionProfit { get; set; }
        public double PPNAV { get; set; }
        public double Pre_Frozen_amt { get; set; }
        public double Pre_margin { get; set; }
        public double Pre_UnFrozen_amt { get; set; }
        public double PreBalance { get; set; }
        public string Product_Name { get; set; }
        public int Product_No { get; set; }
        public double ProductFirstAsset { get; set; }
        public string ProductName { get; set; }
        public double ReferAvailable { get; set; }
        public double RepoAsset { get; set; }
        public double Risk { get; set; }
        public double StockAsset { get; set; }
        public double Strike_capt_amt { get; set; }
        public double Strike_releas_amt { get; set; }
        public double TotalMargin { get; set; }
        public double Trade_capt_amt { get; set; }
        public double Trade_frozen_amt { get; set; }
        public double Trade_releas_amt { get; set; }
        public double Trade_unfroz_amt { get; set; }
        /// <summary>
        /// Starts as an empty list; copy or a setter replaces it with another list object, which
        /// may then be shared.
        /// </summary>
        public List<TradeCode> TradeCodes { get; set; } = new List<TradeCode>();
        public double UnFrozen_amt { get; set; }
        public int Update_times { get; set; }
        public double Withdraw { get; set; }

        /// <summary>The account as the account filters match typed text against: product, exchange group and asset account names.</summary>
        public string AccountString
        {
            // Null names concatenate as empty text, so a row with product P1, no exchange group
            // name and asset account A1 reads "P1--A1".
            get { return Product_Name + "-" + ExchGroupName + "-" + AssetAccoName; }
        }

        /// <summary>The shareholder codes of the account's asset account.</summary>
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Info.HoldCode> HoldCodes { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Info.HoldCode>();
        /// <summary>
        /// A delegate field rather than an event, so assigning with = replaces earlier handlers;
        /// copy does not carry it over, since GetProperties returns properties only.
        /// </summary>
        public global::System.Action<global::WELVAVEX.Client.DataCenter.AccountModel, double> OnNAVChange;
        /// <summary>
        /// A futures account's figures after its profits changed: the balance (previous balance,
        /// deposits less withdrawals, close profit, less commission), the floating balance (with the
        /// position profit), its change, and the available amount (floating balance less the margin
        /// held and frozen).
        /// </summary>
        public void CalcFutuAmt()
        {
            // Each line reads the one computed above it, so the order must stay. E.g. PreBalance
            // 1000, Deposit 200, Withdraw 50, CloseProfit 30 and Commission 5 give Balance 1175.
            Balance = PreBalance + Deposit - Withdraw + CloseProfit - Commission;
            // With PositionProfit -75, FloatBalance becomes 1100.
            FloatBalance = Balance + PositionProfit;
            // Measured against the previous balance: here 1100 - 1000 = 100.
            BalanceChange = FloatBalance - PreBalance;
            // With CurrMargin 600 and FrozenMargin 100, Available is 400; nothing clamps it, so a
            // larger margin makes it negative.
            Available = FloatBalance - CurrMargin - FrozenMargin;
        }

        /// <summary>
        /// Takes every figure of another account row (a pushed or reloaded one), so that grid rows
        /// and selections keep their object; a changed NAV is announced through OnNAVChange.
        /// </summary>
        public void copy(global::WELVAVEX.Client.DataCenter.AccountModel obj)
        {
            // A null source or the row itself is ignored, so no figure changes and no NAV event
            // fires.
            if (obj == null || obj == this)
            {
                return;
            }
            // Taken before the loop, because the loop overwrites NAV.
            double oldNav = NAV;
            // Reflection over every public property of AccountModel, so any settable property
            // added to the class is copied as well.
            foreach (global::System.Reflection.PropertyInfo property in typeof(AccountModel).GetProperties())
            {
                // Indexers and get-only or set-only properties are skipped; here that excludes
                // AccountString, which has only a getter.
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    // Values are assigned as they are: lists such as TradeCodes and HoldCodes end
                    // up as the same objects in both rows, and dynamic members keep the source's
                    // object.
                    property.SetValue(this, property.GetValue(obj, null), null);
                }
            }
            // Fires OnNAVChange only when the copied NAV differs from the old one.
            RaiseNavChange(oldNav);
        }

        /// <summary>The account as the commands' parameters and the logs name it: product, exchange group and asset account names.</summary>
        public string ToAccouString()
        {
            // Same text as AccountString, so the two always agree.
            return AccountString;
        }

        /// <summary>
        /// Takes the product, exchange group and asset account of a kept account (its numbers,
        /// names, net assets, type, limits and shareholder codes); a changed NAV is announced
        /// through OnNAVChange.
        /// </summary>
        public void Update(global::WELVAVEX.Client.DataCenter.Data.AccountData newaccountInfo)
        {
            // A null record leaves the row unchanged and raises nothing.
            if (newaccountInfo == null)
            {
                return;
            }
            double oldNav = NAV;
            // Each of the three parts is optional: a null part keeps the row's current values for
            // it, so a partial record changes only what it carries.
            if (newaccountInfo.Product != null)
            {
                Product_No = (int)newaccountInfo.Product.No;
                Product_Name = (string)newaccountInfo.Product.Name;
                // After an update with a product part, both product name members hold the same
                // text.
                ProductName = Product_Name;
                CoNo = (int)newaccountInfo.Product.CoNo;
                // The product's net assets go to Pd_Nav, while NAV below takes the exchange
                // group's; only NAV drives OnNAVChange.
                Pd_Nav = (double)newaccountInfo.Product.NavAsset;
            }
            if (newaccountInfo.ExchGroup != null)
            {
                Exch_group_No = (int)newaccountInfo.ExchGroup.No;
                // The name comes from AccountDC's look-up of the new number, not from the record.
                ExchGroupName = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetExchGroupName(Exch_group_No);
                NAV = (double)newaccountInfo.ExchGroup.NavAsset;
            }
            if (newaccountInfo.AssetAccount != null)
            {
                AssetAccoNo = (int)newaccountInfo.AssetAccount.No;
                AssetAccoType = (int)newaccountInfo.AssetAccount.Type;
                AssetAccoName = (string)newaccountInfo.AssetAccount.Name;
                BusiLimitStr = (string)newaccountInfo.AssetAccount.BusiLimitStr;
                // A new list holding the record's codes, so later adds or removes on the record's
                // list do not reach this row; a null list gives an empty one.
                HoldCodes = new List<global::WELVAVEX.Client.DataCenter.Info.HoldCode>(newaccountInfo.AssetAccount.HoldCodeList ?? new List<global::WELVAVEX.Client.DataCenter.Info.HoldCode>());
            }
            RaiseNavChange(oldNav);
        }

        /// <summary>Takes the available amounts of the account's capital record (a CapitalData, or the loaded account row itself).</summary>
        public void UpdateCpital(object capital)
        {
            // A loaded account row is checked first, and only its six available and opening
            // amounts are taken; every other figure stays.
            var row = capital as AccountModel;
            if (row != null)
            {
                Available = row.Available;
                AvailableCommand = row.AvailableCommand;
                BeginAmt = row.BeginAmt;
                HKAvailable = row.HKAvailable;
                MarginAvailable = row.MarginAvailable;
                MarginAvailableCommand = row.MarginAvailableCommand;
                return;
            }
            // Otherwise a CapitalData is expected; any other object, or null, leaves the row
            // unchanged.
            var data = capital as global::WELVAVEX.Client.DataCenter.Data.CapitalData;
            if (data == null)
            {
                return;
            }
            // A null Available or HkAvailable becomes 0, so a record without it clears the row's
            // amount rather than keeping the old one.
            Available = data.Available == null ? 0 : (double)data.Available;
            AvailableCommand = data.AvailableCommand;
            BeginAmt = data.BeginAmt;
            HKAvailable = data.HkAvailable == null ? 0 : (double)data.HkAvailable;
            MarginAvailable = data.MarginAvailable;
            MarginAvailableCommand = data.MarginAvailableCommand;
        }

        /// <summary>
        /// Doubles are compared exactly: any change, however small, fires, and a NaN NAV counts as
        /// changed every time, since NaN never equals NaN.
        /// </summary>
        private void RaiseNavChange(double oldNav)
        {
            if (NAV != oldNav)
            {
                // Handlers run synchronously on the calling thread, before copy or Update returns.
                OnNAVChange?.Invoke(this, NAV);
            }
        }
    }
}
