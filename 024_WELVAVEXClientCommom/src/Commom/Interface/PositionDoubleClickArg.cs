/*
 * Carries a position's product, group, account, code and quantity to the handler of a double
 * click.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class PositionDoubleClickArg
    {
        public dynamic Asset_account_No { get; set; }
        /// <summary>
        /// Nullable, so null means no quantity was given, which is different from zero.
        /// </summary>
        public double? Available_qty { get; set; }
        public dynamic Exch_group_No { get; set; }
        public dynamic Product_No { get; set; }
        public string StockCode { get; set; }
        public dynamic VMType { get; set; }
    }
}
