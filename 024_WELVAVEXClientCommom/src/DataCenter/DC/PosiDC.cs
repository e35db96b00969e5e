using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Helper;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The positions: the stock positions (StockPosi) kept under their StockPosiKey, and the other desks' stores.</summary>
    public partial class PosiDC
    {
        public static PosiDC Ins { get; set; } = new PosiDC();

        public StockPosiDC StockPosi { get; } = new StockPosiDC();

        public dynamic FutuPosi { get; set; }

        public dynamic CombPosi { get; set; }

        public RzrqPosiDC RzrqPosi { get; } = new RzrqPosiDC();

        public DictionaryDataCollection<RzrqDetailPosiData, RzrqDetailPosiData> RzrqDetailPosi { get; } = new DictionaryDataCollection<RzrqDetailPosiData, RzrqDetailPosiData>(p => p);
    }

    /// <summary>The stock positions, kept under product, asset account, exchange group, code and invest type.</summary>
    public class StockPosiDC : DictionaryDataCollection<StockPosiKey, StockPosiData>
    {
        public StockPosiDC()
            : base(p => p.Key)
        {
        }

        /// <summary>The ordinary (invest type 1) position of a code in an account, or null.</summary>
        public StockPosiData FastFindFirst(int productNo, int assetAccoNo, int exchGroupNo, int codeNo)
        {
            return FastFindFirst(new StockPosiKey(productNo, assetAccoNo, exchGroupNo, codeNo));
        }

        public StockPosiData FastFindFirst(int productNo, int assetAccoNo, int exchGroupNo, int codeNo, int investType)
        {
            return FastFindFirst(new StockPosiKey(productNo, assetAccoNo, exchGroupNo, codeNo, investType));
        }

        public List<StockPosiData> FindAll(Predicate<StockPosiData> match)
        {
            return base.FindAll(p => match(p));
        }

        /// <summary>Reads the positions anew (Refresh).</summary>
        public void QueryData()
        {
            Refresh();
        }
    }
}
