/*
 * Carries asset account, exchange group and product numbers, each dynamic, checked only at run
 * time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Converter
{
    public partial class SelectCommandAccountEventArgs
    {
        public dynamic AssetAccoNo { get; set; }
        public dynamic Exch_group_No { get; set; }
        public dynamic Product_No { get; set; }
    }
}
