/*
 * Carries one account's margin availability, keyed by product, exchange group and asset account
 * numbers; AvailableMarginUpdate passes lists of it to its listeners.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class RzrqAvailableMarginChange
    {
        /// <summary>
        /// Typed dynamic, so any member read from this value is bound only at run time.
        /// </summary>
        public dynamic AssetAccoCommandAvailable { get; set; }
        public int AssetAccoNo { get; set; }
        public double AssetAccoOrderAvailable { get; set; }
        public dynamic CommandAvailable { get; set; }
        public int Exch_group_No { get; set; }
        public double KeepGuaranteeRatio { get; set; }
        public double OrderAvailable { get; set; }
        public int Product_No { get; set; }
    }
}
