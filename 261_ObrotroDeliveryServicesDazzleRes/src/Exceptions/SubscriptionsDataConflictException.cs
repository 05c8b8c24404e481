/*
 * Exception for data conflicts in the subscription manager layer. It derives from
 * SubscriptionsManagerException, so a catch on that base type also catches it, and every
 * constructor just forwards to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions
{
    /// <summary>
    /// Signifies that an error has occured due to data conflict
    /// </summary>
    public class SubscriptionsDataConflictException : SubscriptionsManagerException
    {
        public SubscriptionsDataConflictException()
        {
        }

        public SubscriptionsDataConflictException(string message)
            : base(message)
        {
        }

        public SubscriptionsDataConflictException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor: it must forward info and context so the base exception state
        /// is restored when an instance is deserialized.
        /// </summary>
        protected SubscriptionsDataConflictException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
