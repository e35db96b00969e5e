/*
 * Carries one product position row: its account, code and exchange, invest type, and the begin,
 * current, held, order-available and command-available quantities.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class ProductPosiData
    {
        public global::WELVAVEX.Client.DataCenter.Data.AccountData Account { get; set; }
        public double BeginQty { get; set; }
        public double CurQty { get; set; }
        /// <summary>
        /// IsShow starts true, so a new row counts as visible until code clears it.
        /// </summary>
        public bool IsShow { get; set; } = true;
        public dynamic Code { get; set; }
        public int codeNo { get; set; }
        public double CommandRMBMarketValue { get; set; }
        public double CommAvailableQty { get; set; }
        public double CommBeginAvailableQty { get; set; }
        public dynamic ExchNo { get; set; }
        public double HoldQty { get; set; }
        public int InvestType { get; set; }
        public double OrderAvailableQty { get; set; }
        public dynamic ProductNo { get; set; }
    }
}
