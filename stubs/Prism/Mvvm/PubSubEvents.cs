// Stand-in for Prism 5 (Microsoft.Practices.Prism.PubSubEvents, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Hands out one event object per event type. The SynchronizationContext current when the
    /// aggregator is made (the UI thread's) is the one that UIThread subscribers are called on.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (this.events)
            {
                EventBase existing;
                if (!this.events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType();
                    existing.SynchronizationContext = this.synchronizationContext;
                    this.events.Add(typeof(TEventType), existing);
                }
                return (TEventType)existing;
            }
        }
    }

    public enum ThreadOption
    {
        /// <summary>The subscriber is called on the thread that publishes.</summary>
        PublisherThread,
        /// <summary>The subscriber is called on the aggregator's SynchronizationContext.</summary>
        UIThread,
        /// <summary>The subscriber is called on a thread-pool thread.</summary>
        BackgroundThread
    }

    /// <summary>
    /// Names one subscription, for Unsubscribe and Contains.
    /// </summary>
    public sealed class SubscriptionToken
    {
    }

    /// <summary>
    /// The subscriptions of one event, guarded by a lock; dead ones (whose subscriber was
    /// collected) are dropped when the event is published.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        internal SynchronizationContext SynchronizationContext { get; set; }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (this.subscriptions)
            {
                this.subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        public bool Contains(SubscriptionToken token)
        {
            lock (this.subscriptions)
            {
                return this.subscriptions.Exists(s => s.Token == token);
            }
        }

        internal SubscriptionToken Add(Subscription subscription)
        {
            if (subscription.ThreadOption == ThreadOption.UIThread && this.SynchronizationContext == null)
            {
                throw new InvalidOperationException("A UIThread subscription needs an EventAggregator made on the UI thread.");
            }
            lock (this.subscriptions)
            {
                this.subscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        internal Subscription Find(Delegate action)
        {
            lock (this.subscriptions)
            {
                return this.subscriptions.Find(s => action.Equals(s.Action.Target));
            }
        }

        /// <summary>
        /// Calls every live subscriber whose filter accepts the payload, on the thread its
        /// ThreadOption asks for. The filter runs on the publishing thread.
        /// </summary>
        internal void PublishToSubscribers<TPayload>(TPayload payload)
        {
            var calls = new List<KeyValuePair<Subscription, Action<TPayload>>>();
            lock (this.subscriptions)
            {
                for (int i = this.subscriptions.Count - 1; i >= 0; i--)
                {
                    Subscription s = this.subscriptions[i];
                    var action = (Action<TPayload>)s.Action.Target;
                    Delegate filter = s.Filter?.Target;
                    if (action == null || (s.Filter != null && filter == null))
                    {
                        this.subscriptions.RemoveAt(i);
                    }
                    else if (filter == null || ((Predicate<TPayload>)filter)(payload))
                    {
                        calls.Insert(0, new KeyValuePair<Subscription, Action<TPayload>>(s, action));
                    }
                }
            }
            foreach (var call in calls)
            {
                Action<TPayload> action = call.Value;
                switch (call.Key.ThreadOption)
                {
                    case ThreadOption.UIThread:
                        this.SynchronizationContext.Post(o => action(payload), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => action(payload));
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// An event with a payload of type TPayload.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        /// <summary>
        /// Subscribes on the publisher thread, holding the subscriber weakly.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread, false, null);
        }

        /// <summary>
        /// Subscribes; unless keepSubscriberReferenceAlive, the action and the filter hold their
        /// targets weakly, so a subscriber that is collected drops out. Only payloads that the
        /// filter (if any) accepts reach the action.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var subscription = new Subscription(
                new DelegateReference(action, keepSubscriberReferenceAlive),
                filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive),
                threadOption);
            return this.Add(subscription);
        }

        public void Publish(TPayload payload)
        {
            this.PublishToSubscribers(payload);
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            Subscription subscription = this.Find(subscriber);
            if (subscription != null)
            {
                this.Unsubscribe(subscription.Token);
            }
        }

        public bool Contains(Action<TPayload> subscriber)
        {
            return this.Find(subscriber) != null;
        }
    }

    internal sealed class Subscription
    {
        public Subscription(DelegateReference action, DelegateReference filter, ThreadOption threadOption)
        {
            this.Action = action;
            this.Filter = filter;
            this.ThreadOption = threadOption;
        }

        public SubscriptionToken Token { get; } = new SubscriptionToken();

        public DelegateReference Action { get; }

        public DelegateReference Filter { get; }

        public ThreadOption ThreadOption { get; }
    }

    /// <summary>
    /// A delegate held strongly, or through a weak reference to its target (a static method has
    /// none and is held strongly). Target is null once the target was collected.
    /// </summary>
    internal sealed class DelegateReference
    {
        private readonly Delegate strong;
        private readonly WeakReference weakTarget;
        private readonly MethodInfo method;
        private readonly Type delegateType;

        public DelegateReference(Delegate target, bool keepAlive)
        {
            if (keepAlive || target.Target == null)
            {
                this.strong = target;
            }
            else
            {
                this.weakTarget = new WeakReference(target.Target);
                this.method = target.Method;
                this.delegateType = target.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                if (this.strong != null)
                {
                    return this.strong;
                }
                object target = this.weakTarget.Target;
                return target == null ? null : this.method.CreateDelegate(this.delegateType, target);
            }
        }
    }
}
