// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.PubSubAggregator
{
    public partial class DataChangedEventArgs<T>
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.CommandData> Datas { get; set; }
    }
}
