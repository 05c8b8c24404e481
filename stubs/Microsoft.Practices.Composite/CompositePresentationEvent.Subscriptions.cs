// Stand-in for the composite framework's subscription options (no registry serves it): every subscriber runs
// on the publisher's thread and is held by a strong reference; a filter lets through the payloads it accepts.
using System;
using Microsoft.Practices.Composite.Events;

namespace Microsoft.Practices.Composite.Presentation.Events
{
    public enum ThreadOption
    {
        PublisherThread
    }

    public partial class CompositePresentationEvent<TPayload>
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter = null)
        {
            return Subscribe(filter == null ? action : payload => { if (filter(payload)) action(payload); });
        }
    }
}
