// Stand-in for the composite framework's payload event (no registry serves it): subscribers
// are kept in order and each Publish calls them on the publisher's thread; a subscription's token
// unsubscribes it.
using System;
using System.Collections.Generic;
using Microsoft.Practices.Composite.Events;

namespace Microsoft.Practices.Composite.Presentation.Events
{
    public partial class CompositePresentationEvent<TPayload> : EventBase
    {
        private readonly List<Action<TPayload>> subscribers = new List<Action<TPayload>>();
        private readonly Dictionary<SubscriptionToken, Action<TPayload>> tokens = new Dictionary<SubscriptionToken, Action<TPayload>>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            var token = new SubscriptionToken();
            lock (subscribers)
            {
                subscribers.Add(action);
                tokens[token] = action;
            }
            return token;
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (subscribers)
            {
                Action<TPayload> action;
                if (token != null && tokens.TryGetValue(token, out action))
                {
                    tokens.Remove(token);
                    subscribers.Remove(action);
                }
            }
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (subscribers)
            {
                subscribers.Remove(subscriber);
            }
        }

        public void Publish(TPayload payload)
        {
            Action<TPayload>[] current;
            lock (subscribers)
            {
                current = subscribers.ToArray();
            }
            foreach (var action in current)
            {
                action(payload);
            }
        }
    }
}

namespace Microsoft.Practices.Composite.Events
{
    /// <summary>Identifies one subscription to an event.</summary>
    public class SubscriptionToken
    {
    }
}
