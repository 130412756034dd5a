// Stand-in for Prism's event aggregator (Microsoft.Practices.Prism.Events): one event instance per type,
// subscriptions with thread option and filter (held strongly), publish, unsubscribe by token or by action.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Microsoft.Practices.Prism.Events
{
    public enum ThreadOption { PublisherThread, UIThread }

    public class SubscriptionToken
    {
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        // The UI thread's context, taken when the aggregator is made; UIThread subscribers run on it.
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var e))
                    _events[typeof(TEventType)] = e = new TEventType { SynchronizationContext = _syncContext };
                return (TEventType)e;
            }
        }
    }

    public abstract class EventBase
    {
        internal class Subscription
        {
            public SubscriptionToken Token;
            public Delegate Action;
            public Delegate Filter;
            public ThreadOption Option;
        }

        internal readonly List<Subscription> Subscriptions = new List<Subscription>();

        internal SynchronizationContext SynchronizationContext { get; set; }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (Subscriptions) Subscriptions.RemoveAll(s => s.Token == token);
        }
    }

    public class CompositePresentationEvent<TPayload> : Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<TPayload>
    {
    }
}

namespace Microsoft.Practices.Prism.PubSubEvents
{
    using Microsoft.Practices.Prism.Events;

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread, false, null);
        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive, null);

        /// <summary>
        /// keepSubscriberReferenceAlive is ignored and every subscriber is held strongly; Prism
        /// holds a subscriber only weakly when that is false.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var s = new Subscription
            {
                Token = new SubscriptionToken(),
                Action = action,
                Filter = filter,
                Option = threadOption
            };
            lock (Subscriptions) Subscriptions.Add(s);
            return s.Token;
        }

        public virtual void Publish(TPayload payload)
        {
            List<Subscription> live;
            lock (Subscriptions) live = Subscriptions.ToList();
            foreach (var s in live)
            {
                var action = (Action<TPayload>)s.Action;
                var filter = (Predicate<TPayload>)s.Filter;
                if (filter != null && !filter(payload)) continue;
                var context = SynchronizationContext;
                // UIThread subscribers run inline when no context was captured or when already on
                // it; Prism posts them to the context.
                if (s.Option == ThreadOption.UIThread && context != null && context != System.Threading.SynchronizationContext.Current)
                    context.Post(_ => action(payload), null);
                else
                    action(payload);
            }
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (Subscriptions) Subscriptions.RemoveAll(s => Equals(s.Action, subscriber));
        }
    }
}
