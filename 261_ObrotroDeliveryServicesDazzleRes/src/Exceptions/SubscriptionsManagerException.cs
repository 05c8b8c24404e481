/*
 * Base exception for the subscription manager layer, with the data conflict and data source
 * exceptions deriving from it. SubscriptionConflictReasonException does not derive from it, so it
 * is not caught here.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions
{
    /// <summary>
    /// Superclass for all other exceptions arising in the Subscription manager layer
    /// </summary>
    public class SubscriptionsManagerException : Exception
    {
        public SubscriptionsManagerException()
        {
        }

        public SubscriptionsManagerException(string message)
            : base(message)
        {
        }

        public SubscriptionsManagerException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor that hands info and context to Exception so that its state is
        /// restored on deserialization.
        /// </summary>
        protected SubscriptionsManagerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
