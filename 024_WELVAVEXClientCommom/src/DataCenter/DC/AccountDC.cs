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

        /// <summary>The operators and products the signed-in operator may act for.</summary>
        public OperatorSupportPdDC OperatorSupportPdDC
        {
            get { return OperatorSupportPdDC.Ins; }
        }

        private static AccountKey KeyOf(AccountData account)
        {
            return new AccountKey((int)account.Product.No, (int)account.AssetAccount.No, (int)account.ExchGroup.No);
        }
    }
}
