/*
 * Carries one order batch's inputs. Most property names match the keys that JSONHelper's
 * order-batch copy texts write, such as StockCode, OrderDir, QtyType, Volume, AllotType and
 * OrderPrice.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class CopySumOrderDoOrderEventArgs
    {
        /// <summary>
        /// The dynamic properties are bound at run time, so a wrong member or type fails with a
        /// RuntimeBinderException only when that code runs.
        /// </summary>
        public dynamic AllotType { get; set; }
        public global::WELVAVEX.Client.Commom.Enums.ClientType ClientType { get; set; }
        public dynamic ExchangeNo { get; set; }
        public dynamic GroupId { get; set; }
        public int OrderDir { get; set; }
        public double? OrderPrice { get; set; }
        public dynamic OrderPriceTypeInfo { get; set; }
        public dynamic QtyType { get; set; }
        public dynamic StockCode { get; set; }
        public double? Volume { get; set; }
        public int OrderBatchNo { get; set; }
    }
}
