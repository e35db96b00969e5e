// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.PubSubAggregator
{
    public partial class DocumentCommandOutputInfoViewModel
    {
        public void DoQuery() { }
        public void SetFilterItems(global::Telerik.Windows.Data.DataItemCollection collection) { }
        public void SetRadGridView(object docCommandOutputView, string arg1) { }
        public void UnInit() { }
    }
}
