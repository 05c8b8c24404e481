/*
 * Exception for an unavailable data source. It sits under SubscriptionsDataSourceException, which
 * sits under SubscriptionsManagerException, so a catch for either ancestor also catches it, and
 * its constructors only forward their arguments.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions
{
    /// <summary>
    /// Signifies that an error has occured due to unavailable data source
    /// </summary>
    public class SubscriptionsDataSourceUnavailableException : SubscriptionsDataSourceException
    {
        public SubscriptionsDataSourceUnavailableException()
        {
        }

        public SubscriptionsDataSourceUnavailableException(string message)
            : base(message)
        {
        }

        public SubscriptionsDataSourceUnavailableException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor; it forwards info and context up the chain so every base level
        /// restores its state.
        /// </summary>
        protected SubscriptionsDataSourceUnavailableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
