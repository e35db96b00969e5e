using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.PubSubEvents;

namespace WELVAVEX.Client.Commom
{
    /// <summary>
    /// The one event aggregator that every screen publishes to and subscribes on.
    /// </summary>
    public partial class EventAggregatorHelper
    {
        public static IEventAggregator EventAggregator { get; } = new Microsoft.Practices.Prism.PubSubEvents.EventAggregator();
    }
}
