using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.Commom.Exceptions
{
    /// <summary>
    /// One account row of the reverse repo screen: the account (AccountInfo, copied from the kept
    /// account data), its figures in units of ten thousand, and what the screen computes for it
    /// (order amount and quantity, frozen amount, fee terms, comment).
    /// </summary>
    public partial class AccountExpand
    {
        private bool _isSelect;
        private bool notifySelectChanged = true;

        public AccountExpand(AccountData account)
            : this(account, null)
        {
        }

        public AccountExpand(AccountData account, UnitGroupDetailModel detailUnit)
        {
            AccountInfo = new AccountModel();
            Comment = string.Empty;
            WeightRatio = detailUnit == null ? 0 : detailUnit.weight_ratio;
            UpDateInfo(account);
        }

        public AccountModel AccountInfo { get; set; }
        public double AvailableAmtW { get; set; }
        public double BondInterest { get; set; }
        public string Comment { get; set; }
        public double FrozenAmt { get; set; }
        public ulong Index { get; set; }

        /// <summary>Raises OnSelected when the value changes, unless SetSelect is setting it.</summary>
        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                if (_isSelect == value)
                {
                    return;
                }
                _isSelect = value;
                if (notifySelectChanged)
                {
                    OnSelected?.Invoke();
                }
            }
        }

        public double OrderAmt { get; set; }
        public long OrderQty { get; set; }
        public global::WELVAVEX.Client.Commom.Helper.ReverseFeeFactor ReverseFeeInfo { get; set; }
        public double WeightRatio { get; set; }
        public event Action OnSelected;

        /// <summary>Sets the selection without raising OnSelected.</summary>
        public void SetSelect(bool value)
        {
            notifySelectChanged = false;
            IsSelect = value;
            notifySelectChanged = true;
        }

        public double NAVW { get; set; }
        public double PdChangeAssetW { get; set; }
        public double PdNAVW { get; set; }

        /// <summary>
        /// Copies the account's product, exchange group, asset account and capital into AccountInfo
        /// and recomputes the figures in units of ten thousand.
        /// </summary>
        public void UpDateInfo(AccountData account)
        {
            if (account == null)
            {
                return;
            }
            AccountModel info = AccountInfo;
            if (account.Product != null)
            {
                info.Product_No = (int)account.Product.No;
                info.Product_Name = (string)account.Product.Name;
                info.Pd_Nav = (double)account.Product.NavAsset;
            }
            if (account.ExchGroup != null)
            {
                info.Exch_group_No = (int)account.ExchGroup.No;
                info.NAV = (double)account.ExchGroup.NavAsset;
            }
            if (account.AssetAccount != null)
            {
                info.AssetAccoNo = (int)account.AssetAccount.No;
                info.AssetAccoType = (int)account.AssetAccount.Type;
                info.BusiLimitStr = (string)account.AssetAccount.BusiLimitStr;
                info.HoldCodes = new List<global::WELVAVEX.Client.DataCenter.Info.HoldCode>();
                if (account.AssetAccount.HoldCodeList != null)
                {
                    foreach (global::WELVAVEX.Client.DataCenter.Info.HoldCode code in account.AssetAccount.HoldCodeList)
                    {
                        info.HoldCodes.Add(code);
                    }
                }
            }
            if (account.Capital != null)
            {
                info.Available = (double)account.Capital.Available;
            }
            UpdateFigures();
        }

        /// <summary>Takes the pushed capital of the account and recomputes the figures.</summary>
        public void UpDataInfo(CapitalData capital)
        {
            if (capital == null)
            {
                return;
            }
            AccountInfo.Available = (double)capital.Available;
            UpdateFigures();
        }

        private void UpdateFigures()
        {
            AccountModel info = AccountInfo;
            // Units of ten thousand: the available amount cut to whole cents first.
            AvailableAmtW = Math.Floor(info.Available * 100) / 100 / 10000.0;
            NAVW = info.NAV / 10000.0;
            PdNAVW = info.Pd_Nav / 10000.0;
        }
    }
}
