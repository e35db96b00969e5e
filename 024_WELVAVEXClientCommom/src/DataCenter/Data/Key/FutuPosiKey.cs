using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Key
{
    /// <summary>
    /// The key of a futures position (PosiDC.FutuPosi): product, asset account, exchange group,
    /// contract code number, the asset account as the screens pass it a second time, long/short
    /// direction and hedge type; equal when all parts are.
    /// </summary>
    public partial class FutuPosiKey
    {
        private readonly string text;

        public FutuPosiKey(int product_No, int assetAccoNo, int exch_group_No, int stockcodeNo, object assetAccoNo4, int order_dir, int hedgeType)
        {
            text = Kept.Key(product_No, assetAccoNo, exch_group_No, stockcodeNo, assetAccoNo4, order_dir, hedgeType);
        }

        public override bool Equals(object obj)
        {
            FutuPosiKey other = obj as FutuPosiKey;
            return other != null && other.text == text;
        }

        public override int GetHashCode()
        {
            return text.GetHashCode();
        }
    }
}
