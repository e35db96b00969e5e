using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    /// <summary>
    /// An account as the data centers key it: product, asset account and exchange group. Two
    /// keys with the same numbers are equal, so a new key finds the kept record.
    /// </summary>
    public partial class AccountKey : IEquatable<AccountKey>
    {
        public AccountKey(int product_No, int assetAccoNo, int exchGroupNo)
        {
            ProductNo = product_No;
            AssetAccountNo = assetAccoNo;
            ExchGroupNo = exchGroupNo;
        }

        public int AssetAccountNo { get; set; }
        public int ExchGroupNo { get; set; }
        public int ProductNo { get; set; }

        public bool Equals(AccountKey other)
        {
            return other != null && other.ProductNo == ProductNo && other.AssetAccountNo == AssetAccountNo && other.ExchGroupNo == ExchGroupNo;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AccountKey);
        }

        public override int GetHashCode()
        {
            return (ProductNo * 397 ^ AssetAccountNo) * 397 ^ ExchGroupNo;
        }

        public override string ToString()
        {
            return ProductNo + "-" + AssetAccountNo + "-" + ExchGroupNo;
        }
    }
}
