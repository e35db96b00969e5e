// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class RadGridView
    {
        public object Columns { get; set; }
        public global::Telerik.Windows.Data.DataItemCollection Items { get; set; }
        public void CalculateAggregates() { }
        public void UnselectAll() { }
    }
}
