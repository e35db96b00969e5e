/*
 * Identifies a stock position by five numbers and compares keys by value, so two keys built from
 * the same numbers match each other as dictionary or set keys.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Key
{
    /// <summary>
    /// A stock position's key: product, asset account, exchange group, code and invest type
    /// (1, the ordinary holding, where the caller names none).
    /// </summary>
    public partial class StockPosiKey
    {
        /// <summary>
        /// The four-argument form sets InvestType to 1, so StockPosiKey(1, 2, 3, 4) equals
        /// StockPosiKey(1, 2, 3, 4, 1) but not a key built with invest type 2.
        /// </summary>
        public StockPosiKey(int product_No, int assetAccoNo, int exch_group_No, int stockcode)
            : this(product_No, assetAccoNo, exch_group_No, stockcode, 1)
        {
        }

        public StockPosiKey(int product_No, int assetAccoNo, int exch_group_No, int stockcode, int investType)
        {
            PdNo = product_No;
            AssetAccoNo = assetAccoNo;
            ExchGroupNo = exch_group_No;
            StockCodeNo = stockcode;
            InvestType = investType;
        }

        public int PdNo { get; private set; }

        public int AssetAccoNo { get; private set; }

        public int ExchGroupNo { get; private set; }

        public int StockCodeNo { get; private set; }

        public int InvestType { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as StockPosiKey;
            // The as cast turns null and other types into false; otherwise all five fields must
            // match.
            return other != null && other.PdNo == PdNo && other.AssetAccoNo == AssetAccoNo && other.ExchGroupNo == ExchGroupNo
                && other.StockCodeNo == StockCodeNo && other.InvestType == InvestType;
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 between the XORs makes field order matter, so keys with swapped
            // values usually hash apart; it reads the same five fields as Equals, keeping equal
            // keys' hashes equal.
            return ((((PdNo * 397) ^ AssetAccoNo) * 397 ^ ExchGroupNo) * 397 ^ StockCodeNo) * 397 ^ InvestType;
        }
    }
}
