/*
 * Holds one value, the exchange number (exch_no) of a record.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public partial class HKLimitModel
    {
        public int exch_no { get; set; }
    }
}
