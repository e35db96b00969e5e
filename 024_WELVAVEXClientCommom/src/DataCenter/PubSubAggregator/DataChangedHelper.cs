using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom;

namespace WELVAVEX.Client.DataCenter.PubSubAggregator
{
    /// <summary>
    /// The data-change events of the screens: one Prism PubSubEvent per record type on
    /// EventAggregatorHelper.EventAggregator. Subscribers are called on the publishing thread (the
    /// screens move the work to WorkDispatcher and the UI Dispatcher themselves) and are held
    /// until they unsubscribe with their token.
    /// </summary>
    public partial class DataChangedHelper
    {
        private static readonly Dictionary<SubscriptionToken, EventBase> subscriptions = new Dictionary<SubscriptionToken, EventBase>();

        public static SubscriptionToken Subscribe<T>(FilterData filter, Action<DataChangedEventArgs<T>> action)
        {
            var changed = EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<DataChangedEventArgs<T>>>();
            SubscriptionToken token = changed.Subscribe(action, ThreadOption.PublisherThread, true,
                args => args != null && (args.FilterType == FilterData.None || args.FilterType == filter));
            lock (subscriptions)
            {
                subscriptions[token] = changed;
            }
            return token;
        }

        public static void Unsubscribe<T>(SubscriptionToken token)
        {
            Unsubscribe(token);
        }

        /// <summary>Ends the subscription that Subscribe gave this token for, whatever its record type.</summary>
        public static void Unsubscribe(SubscriptionToken token)
        {
            if (token == null)
            {
                return;
            }
            EventBase changed;
            lock (subscriptions)
            {
                if (!subscriptions.TryGetValue(token, out changed))
                {
                    return;
                }
                subscriptions.Remove(token);
            }
            changed.Unsubscribe(token);
        }

        /// <summary>
        /// Publishes the changed records to the subscribers of T; an empty batch is not sent.
        /// </summary>
        public static void Publish<T>(List<T> datas, FilterData filter = FilterData.None)
        {
            if (datas == null || datas.Count == 0)
            {
                return;
            }
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<DataChangedEventArgs<T>>>()
                .Publish(new DataChangedEventArgs<T>(datas, filter));
        }
    }
}
