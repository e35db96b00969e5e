/*
 * Holds one int field, apply_pay_date, which is 0 until set.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class FuncpubL_1_35Model
    {
        public int apply_pay_date { get; set; }
    }
}
