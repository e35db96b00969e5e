// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.PubSubAggregator
{
    public partial class DataChangedHelper
    {
        public static global::Microsoft.Practices.Prism.PubSubEvents.SubscriptionToken Subscribe<T>(global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData filterNone, object updateCommandData) { return default; }
        public static void Unsubscribe<T>(object commandSubsriToken) { }
    }
}
