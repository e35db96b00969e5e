/*
 * Carries the keys of the double-clicked summed position row (product, exchange group, asset
 * account, contract) with its hedge flag, long/short type and closable volume.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class DoubleClickTradeSumPositionCommandArgs
    {
        public dynamic Asset_account_No { get; set; }
        public double CanCloseVolume { get; set; }
        public dynamic ContractCodeNo { get; set; }
        public dynamic Exch_group_No { get; set; }
        public dynamic HedgeFlag { get; set; }
        public int LngshtType { get; set; }
        public dynamic Product_No { get; set; }
    }
}
