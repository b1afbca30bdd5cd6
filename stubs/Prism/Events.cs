// Stand-in for Prism.Events (Prism 7.x): EventAggregator, PubSubEvent<T> and ThreadOption, written from the app's calls.
// Subscribers are held with strong references whatever keepSubscriberReferenceAlive says (Prism holds them weakly when it
// is false): a subscription lasts until it is unsubscribed.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Prism.Events
{
    public enum ThreadOption
    {
        /// <summary>The subscriber runs on the publishing thread.</summary>
        PublisherThread,
        /// <summary>The subscriber runs through Device.BeginInvokeOnMainThread.</summary>
        UIThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Hands out one instance of each event type.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType();
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public void Subscribe(Action<TPayload> action)
        {
            Subscribe(action, ThreadOption.PublisherThread, false, null);
        }

        public void Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            Subscribe(action, threadOption, false, null);
        }

        public void Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive, null);
        }

        public void Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add(new Subscription { Action = action, ThreadOption = threadOption, Filter = filter });
            }
        }

        /// <summary>
        /// Removes the subscriptions of this action (a method of the same target).
        /// </summary>
        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Action == subscriber);
            }
        }

        /// <summary>
        /// Runs, in subscription order, every subscriber whose filter (tested on the publishing thread) accepts the payload.
        /// </summary>
        public void Publish(TPayload payload)
        {
            Subscription[] subscriptions;
            lock (_subscriptions)
            {
                subscriptions = _subscriptions.ToArray();
            }
            foreach (var subscription in subscriptions.Where(s => s.Filter == null || s.Filter(payload)))
            {
                var action = subscription.Action;
                if (subscription.ThreadOption == ThreadOption.UIThread)
                {
                    Device.BeginInvokeOnMainThread(() => action(payload));
                }
                else
                {
                    action(payload);
                }
            }
        }

        private sealed class Subscription
        {
            public Action<TPayload> Action;
            public ThreadOption ThreadOption;
            public Predicate<TPayload> Filter;
        }
    }
}
