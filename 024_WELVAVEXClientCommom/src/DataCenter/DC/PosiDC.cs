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

        /// <summary>The futures positions, a DictionaryDataCollection&lt;FutuPosiKey, FutuPosiData&gt; (as the screens cast it).</summary>
        public dynamic FutuPosi { get; set; } = new DictionaryDataCollection<FutuPosiKey, FutuPosiData>(TradingRecordLoads.FutuPosiKeyOf);

        public CombPosiDC CombPosi { get; } = new CombPosiDC();

        public RzrqPosiDC RzrqPosi { get; } = new RzrqPosiDC();

        public DictionaryDataCollection<RzrqDetailPosiData, RzrqDetailPosiData> RzrqDetailPosi { get; } = new DictionaryDataCollection<RzrqDetailPosiData, RzrqDetailPosiData>(p => p);
    }

    /// <summary>The combination (basket) positions, kept under combination, account and code.</summary>
    public class CombPosiDC : DictionaryDataCollection<string, CombPosiData>
    {
        public CombPosiDC()
            : base(p => p.Key)
        {
        }

        /// <summary>The positions of a combination.</summary>
        public List<CombPosiData> GetComboPosis(string comboCode)
        {
            return FindAll(p => p.CombCode == comboCode);
        }

        /// <summary>The position of a code of a combination in an account, or null.</summary>
        public CombPosiData GetComboPosi(string comboCode, int codeNo, int productNo, int exchGroupNo, int assetAccoNo)
        {
            return Find(p => p.CombCode == comboCode && p.codeNo == codeNo && p.Account != null
                && p.Account.Product.No == productNo && p.Account.ExchGroup.No == exchGroupNo && p.Account.AssetAccount.No == assetAccoNo);
        }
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
