/*
 * Holds settable values: ExchNo, No and StockAcco are dynamic, HedgeType is an int, and two fields
 * are strings.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class HoldCode
    {
        public string BusiLimitStr { get; set; }
        public dynamic ExchNo { get; set; }
        public int HedgeType { get; set; }
        public string Status { get; set; }
        public dynamic No { get; set; }
        public dynamic StockAcco { get; set; }
    }
}
