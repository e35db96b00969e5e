using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.HelperExtension;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The code table as the order screens read it: each code under its code number, found also
    /// by exchange and code; the Hong Kong connect codes of Shanghai and Shenzhen.
    /// </summary>
    public partial class CodeDC : KeyedDC<int, CodeData>
    {
        public CodeDC()
            : base(c => c.CodeInfo.CodeNo)
        {
        }

        public static CodeDC Ins { get; set; } = new CodeDC();

        /// <summary>The stock code table (ContractCodeCenter's).</summary>
        public List<StockCodeInfo> StockCodeInfos
        {
            get { return ContractCodeCenter.StockCodeInfos; }
        }

        /// <summary>The codes of the Shanghai Hong Kong connect market.</summary>
        public List<CodeInfo> SHHKCode
        {
            get { return CodesOf((int)EMarketNo.SH_C2); }
        }

        /// <summary>The codes of the Shenzhen Hong Kong connect market.</summary>
        public List<CodeInfo> SZHKCode
        {
            get { return CodesOf((int)EMarketNo.SZ_C2); }
        }

        /// <summary>The code with this code text on this exchange, or null.</summary>
        public CodeData FastFindFirst(int exchangeNo, string stockCode)
        {
            return Find(c => c.CodeInfo.ExchangeNo == exchangeNo && c.CodeInfo.StockCode == stockCode);
        }

        /// <summary>The last record (in order) that matches, or null.</summary>
        public CodeData FindLast(Func<CodeData, bool> match)
        {
            return AllData().LastOrDefault(match);
        }

        private List<CodeInfo> CodesOf(int exchangeNo)
        {
            return FindAll(c => c.CodeInfo.ExchangeNo == exchangeNo).Select(c => c.CodeInfo).ToList();
        }
    }
}
