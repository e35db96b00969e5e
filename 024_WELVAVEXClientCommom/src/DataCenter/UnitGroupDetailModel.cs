// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class UnitGroupDetailModel
    {
        public UnitGroupDetailModel(object result) { }
        public dynamic asset_acco_no { get; set; }
        public double discount_coeffi { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic Index { get; set; }
        public dynamic pd_no { get; set; }
        public double weight_ratio { get; set; }
    }
}
