using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;

namespace WELVAVEX.ClientPlugin.Core
{
    /// <summary>
    /// The asset accounts' trading passes, from the pass numbers loaded after sign-in
    /// (AvailableMarginHelper.PassNoList, prodL.1.74). Those are per asset account, so they answer
    /// the key of exchange 0 only (the callers look up the exchange first, then 0); the pass's
    /// name is its name in the data dictionary ("pass_no"), else its number.
    /// </summary>
    public partial class AccountPassDC
    {
        public static AccountPassDC Ins { get; set; } = new AccountPassDC();

        public AccountPassData FastFindFirst(AccountPassKey key)
        {
            if (key == null || key.ExchangeNo != 0)
            {
                return null;
            }
            var row = AvailableMarginHelper.PassNoList?.FirstOrDefault(p => p.asset_acco_no == key.AssetAccoNo);
            if (row == null)
            {
                return null;
            }
            return new AccountPassData
            {
                PassNo = row.pass_no,
                PassName = DataDictionaryCenter.Instance.GetNameByFieldValue("pass_no", row.pass_no),
            };
        }
    }
}
