/*
 * Holds one record of account, exchange group, exchange and stock code with long and short current
 * quantities; all six members are dynamic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class FunctdsecuL_6_122Model
    {
        public dynamic asset_acco_no { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic long_curr_qty { get; set; }
        public dynamic short_curr_qty { get; set; }
        public dynamic stock_code { get; set; }
    }
}
