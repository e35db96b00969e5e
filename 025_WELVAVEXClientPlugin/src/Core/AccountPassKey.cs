using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.Core
{
    /// <summary>An asset account's trading pass on one exchange (0: on every exchange).</summary>
    public partial class AccountPassKey
    {
        public AccountPassKey(int assetAccoNo, int exchangeNo)
        {
            AssetAccoNo = assetAccoNo;
            ExchangeNo = exchangeNo;
        }

        public int AssetAccoNo { get; }
        public int ExchangeNo { get; }
    }
}
