// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom
{
    public partial class RadTreeListView
    {
        public object Items { get; set; }
        public void CalculateAggregates() { }
    }
}
