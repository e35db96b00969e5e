/*
 * Carries a bond code's exchange and stock fields; all four are dynamic, so their types are only
 * checked at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class SelectBondCodeForCommandArg
    {
        public dynamic Exchange_name { get; set; }
        public dynamic Exchange_no { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockName { get; set; }
    }
}
