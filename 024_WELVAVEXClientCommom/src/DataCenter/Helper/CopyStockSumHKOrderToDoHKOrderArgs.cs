/*
 * Holds the settings of one order, such as stock code, direction, price, quantity, batch number
 * and market flag, as plain settable properties with no logic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Helper
{
    public partial class CopyStockSumHKOrderToDoHKOrderArgs
    {
        public dynamic AllotType { get; set; }
        public dynamic ClientType { get; set; }
        public dynamic DeclareTypeInfo { get; set; }
        public dynamic GroupId { get; set; }
        public int HKOrderBatchNo { get; set; }
        public bool IsSHMarket { get; set; }
        public int OrderDir { get; set; }
        /// <summary>
        /// Nullable, so a price that is never set stays null instead of 0.
        /// </summary>
        public double? OrderPrice { get; set; }
        public dynamic OrderPriceTypeInfo { get; set; }
        public dynamic QtyType { get; set; }
        public dynamic StockCode { get; set; }
        public double? Voluem { get; set; }
    }
}
