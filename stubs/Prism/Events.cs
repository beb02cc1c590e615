// Stand-in for Prism's event aggregator (not the real library): one shared event object per
// event type, whose Publish calls every subscriber.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, object> _events = new Dictionary<Type, object>();

        public TEvent GetEvent<TEvent>() where TEvent : new()
        {
            if (!_events.TryGetValue(typeof(TEvent), out object found))
            {
                found = new TEvent();
                _events.Add(typeof(TEvent), found);
            }
            return (TEvent)found;
        }
    }

    public class PubSubEvent<TPayload>
    {
        private readonly List<Action<TPayload>> _subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            // The action is held by a strong reference and cannot be unsubscribed, whereas Prism
            // holds a weak reference by default and returns a token for unsubscribing.
            _subscribers.Add(action);
        }

        public void Publish(TPayload payload)
        {
            foreach (Action<TPayload> action in _subscribers.ToArray())
                action(payload);
        }
    }
}
