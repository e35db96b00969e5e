/*
 * Gives the baskets one shared static store, keyed by each basket's Id.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.DataCenter.Helper;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>The baskets, kept under their id.</summary>
    public partial class BasketDC
    {
        /// <summary>
        /// Settable, so a caller can swap the store every reader shares.
        /// </summary>
        public static DictionaryDataCollection<ulong, BasketData> Ins { get; set; } = new DictionaryDataCollection<ulong, BasketData>(b => b.Id);
    }
}
