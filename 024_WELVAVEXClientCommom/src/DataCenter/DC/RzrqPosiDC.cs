using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Helper;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The margin (financing and lending) debt positions, kept as they come (a record carries no
    /// key of its own); FastFindFirst finds one by its account and code.
    /// </summary>
    public class RzrqPosiDC : DictionaryDataCollection<RzrqPosiData, RzrqPosiData>
    {
        public RzrqPosiDC()
            : base(p => p)
        {
        }

        /// <summary>The debt position of the key's account and code, or null.</summary>
        public RzrqPosiData FastFindFirst(RzrqPosiKey key)
        {
            return Find(p => p.codeNo == key.CodeNo && p.Account != null
                && (int)p.Account.Product.No == key.PdNo
                && (int)p.Account.AssetAccount.No == key.AssetAccoNo
                && (int)p.Account.ExchGroup.No == key.ExchGroupNo);
        }
    }
}
