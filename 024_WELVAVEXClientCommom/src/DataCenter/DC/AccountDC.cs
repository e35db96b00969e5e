using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The accounts (AccountData) kept under their key of product, asset account and exchange
    /// group (AccountDC.Ins.FastFindFirst(new AccountKey(…))), with the exchange groups and the
    /// operators whose orders the signed-in operator may handle.
    /// </summary>
    public partial class AccountDC : KeyedDC<AccountKey, AccountData>
    {
        public AccountDC()
            : base(KeyOf)
        {
        }

        public static AccountDC Ins { get; set; } = new AccountDC();

        /// <summary>The exchange groups of the kept accounts.</summary>
        public List<ExchGroupData> ExchGroupDatas { get; set; } = new List<ExchGroupData>();

        /// <summary>The products of the kept accounts.</summary>
        public List<ProductData> ProductDatas { get; set; } = new List<ProductData>();

        /// <summary>The products, kept under their number (Prodc.FastFindFirst(productNo)).</summary>
        public KeyedDC<int, ProductData> Prodc { get; } = new KeyedDC<int, ProductData>(p => p.No);

        /// <summary>The operators and products the signed-in operator may act for.</summary>
        public OperatorSupportPdDC OperatorSupportPdDC
        {
            get { return OperatorSupportPdDC.Ins; }
        }

        /// <summary>The account of a product, asset account and exchange group, or null.</summary>
        public AccountData FindAccount(int productNo, int assetAccoNo, int exchGroupNo)
        {
            return FastFindFirst(new AccountKey(productNo, assetAccoNo, exchGroupNo));
        }

        /// <summary>As above, with the product number as text (the position rows carry it so).</summary>
        public AccountData FindAccount(string productNo, int assetAccoNo, int exchGroupNo)
        {
            int no;
            return int.TryParse(productNo, out no) ? FindAccount(no, assetAccoNo, exchGroupNo) : null;
        }

        /// <summary>Every kept account.</summary>
        public IList<AccountData> AllAccount()
        {
            return AllData();
        }

        /// <summary>The kept accounts of the securities desk: all but the futures asset accounts (type 2).</summary>
        public IList<AccountData> AllStockAccount()
        {
            return FindAll(a => a.AssetAccount == null || (int)a.AssetAccount.Type != 2);
        }

        /// <summary>The kept accounts of the futures desk: the futures asset accounts (type 2).</summary>
        public IList<AccountData> AllFutuAccount()
        {
            return FindAll(a => a.AssetAccount != null && (int)a.AssetAccount.Type == 2);
        }

        /// <summary>The type of an asset account (as its kept accounts carry it), or 0 when none is kept.</summary>
        public int GetAssetAccountType(int assetAccoNo)
        {
            AccountData account = Find(a => a.AssetAccount != null && (int)a.AssetAccount.No == assetAccoNo);
            return account == null ? 0 : (int)account.AssetAccount.Type;
        }

        private static AccountKey KeyOf(AccountData account)
        {
            return new AccountKey((int)account.Product.No, (int)account.AssetAccount.No, (int)account.ExchGroup.No);
        }
    }
}
