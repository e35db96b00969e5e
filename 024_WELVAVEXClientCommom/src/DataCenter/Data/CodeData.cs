/*
 * Pairs a code's static info with its market data, and finds the stock positions held in that
 * code.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class CodeData
    {
        public global::WELVAVEX.Client.DataCenter.Data.CodeInfo CodeInfo { get; set; }
        public global::WELVAVEX.Client.DataCenter.Info.StockMarketData Maket { get; set; }
        /// <summary>The kept stock positions of the code (PosiDC.StockPosi).</summary>
        public PosiSet GetPosis()
        {
            // A missing CodeInfo falls back to code number 0, so GetPosis returns a set of the
            // positions whose codeNo is 0 rather than failing.
            int codeNo = CodeInfo == null ? 0 : CodeInfo.CodeNo;
            return new PosiSet(global::WELVAVEX.Client.DataCenter.DC.PosiDC.Ins.StockPosi.FindAll(p => p.codeNo == codeNo));
        }
    }
}
